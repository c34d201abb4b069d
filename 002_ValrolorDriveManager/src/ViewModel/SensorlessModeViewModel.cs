/*
 * Backs the sensorless start-up screen. Each public property mirrors one object of the drive's
 * parameter table, linked by AddProperty in the constructor, and most setters store the value,
 * notify the view and write it back through UpdateObjectDictionary. The status word arrives in
 * DriveStatus and is split there into a drive state and a sensorless status. Those two values,
 * together with WorkingMode, decide whether Enable or Disable can run. Both commands act only by
 * writing FunctionType and Offset. A nested function-generator view model and its view are built
 * in the constructor and are refreshed and reloaded together with this one.
 */
namespace Valrolor.DriveManager.ViewModel
{
    using Valrolor.DriveManager.Model;
    using Valrolor.DriveManager.ViewModel.FunctionGenerator;
    using System;

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    internal class SensorlessModeViewModel : AbstractViewModel
    {
        /// <summary>
        /// Keeps bits 12 and 13 of the status word as the drive state; both bits set at once is
        /// reported as ERROR.
        /// </summary>
        private const UInt16 FSM_MASK = 0x3000;
        /// <summary>
        /// Picks bits 10 and 13, which DriveStatus packs into a two-bit sensorless status, so bit
        /// 13 is read by both masks.
        /// </summary>
        private const UInt16 SS_MASK = 0x2400;

        private DriveStatusEnum driveState;
        private SensorlessStatusStatusEnum sensorlessStatus;
        private AbstractViewModel activeViewModel;
        private Control activeItem;
        private Single acceleration;
        private Int32 velocity;
        private Int32 offset;
        /// <summary>
        /// The low nibble of Locmod holds the working mode.
        /// </summary>
        private const Int32 LOCMOD_MASK = 0x0F;
        /// <summary>
        /// Bit 4 of Locmod is the one bit kept when WorkingMode rewrites the mode.
        /// </summary>
        private const Int32 VOLTAGE_ENABLE_MASK = 0x010;
        private Boolean isGenEnable = true;
        private WorkingModeEnum workingMode;
        private SByte locmod;
        private ICommand enableCommand;
        private FunctionTypeEnum functionType = FunctionTypeEnum.FUNCTION_ND;
        private UInt32 ssCurrent;
        private UInt32 sfCurrent;
        private Single minReliableFrequency;
        private ICommand disableCommand;

        public DriveStatusEnum DriveStatus
        {
            get
            {
                return this.driveState;
            }

            set
            {
                // Keeps only the state bits; for example, status 0x1400 gives 0x1000 as the state.
                this.driveState = (DriveStatusEnum)((UInt16)value & FSM_MASK);
                // The combination 0x3000 has no state of its own here and is mapped to ERROR.
                if ((UInt16)this.driveState == FSM_MASK)
                {
                    this.driveState = DriveStatusEnum.ERROR;
                }

                // Shifting by 10 moves bit 10 to bit 0 and bit 13 to bit 3, and the next line
                // moves bit 3 down to bit 1. For example, 0x2400 gives 0b1001, which becomes 3;
                // 0x0400 gives 1; 0x2000 gives 2.
                UInt16 statusSrl = (UInt16)(((UInt16)value & SS_MASK) >> 10);
                this.sensorlessStatus = (SensorlessStatusStatusEnum)(((statusSrl & 0b0001) | ((statusSrl & 0b1000) >> 2)));

                // Both properties are announced because one status word sets both. Nothing is
                // written back, so the status only flows in from the drive.
                this.OnPropertyChanged("SensorlessStatus");
                this.OnPropertyChanged("DriveStatus");
            }
        }

        public SensorlessStatusStatusEnum SensorlessStatus
        {
            get
            {
                return this.sensorlessStatus;
            }

            set
            {
                this.sensorlessStatus = value;
                this.OnPropertyChanged("SensorlessStatus");
            }
        }

        public Boolean IsLocalMode
        {
            get
            {
                // Local_SC counts as local here, but both commands below require WorkingMode to be
                // exactly Local.
                return this.WorkingMode == WorkingModeEnum.Local || this.WorkingMode == WorkingModeEnum.Local_SC;
            }
        }

        public AbstractViewModel ActiveViewModel
        {
            get
            {
                return this.activeViewModel;
            }

            set
            {
                this.activeViewModel = value;
            }
        }

        public Control ActiveItem
        {
            get
            {
                return this.activeItem;
            }

            set
            {
                this.activeItem = value;
                this.OnPropertyChanged("ActiveItem");
            }
        }

        /// <summary>
        /// Linked to acc_softStart only when the drive's table has that object; Velocity is linked
        /// to ssTargetVelocity in the same way.
        /// </summary>
        public Single Acceleration
        {
            get
            {
                return this.acceleration;
            }

            set
            {
                this.acceleration = value;
                this.OnPropertyChanged("Acceleration");
                this.UpdateObjectDictionary("Acceleration", this.acceleration);
            }
        }

        public Int32 Velocity
        {
            get
            {
                return this.velocity;
            }

            set
            {
                this.velocity = value;
                this.OnPropertyChanged("Velocity");
                this.UpdateObjectDictionary("Velocity", this.velocity);
            }
        }

        public Boolean IsGenEnable
        {
            get
            {
                return this.isGenEnable;
            }

            set
            {
                this.isGenEnable = value;
                this.OnPropertyChanged("IsGenEnable");
            }
        }

        public Int32 Offset
        {
            get
            {
                return this.offset;
            }

            set
            {
                this.offset = value;
                this.UpdateObjectDictionary("Offset", this.offset);

                this.OnPropertyChanged("Offset");
            }
        }

        public WorkingModeEnum WorkingMode
        {
            get
            {
                return this.workingMode;
            }

            set
            {
                this.workingMode = value;

                // Only while writeEnabled is set is the choice turned into a Locmod write; otherwise
                // only the local field changes and nothing reaches the drive. The sum keeps bit 4
                // and clears every other bit, not just the low nibble. For example, locmod 0x13
                // with mode 2 gives 0x10 + 2 = 0x12.
                if (this.writeEnabled)
                {
                    // Clean the Lower nibble of the current Locmod
                    // Set the lower nibble with the combobox selection
                    this.Locmod = (SByte)(((Int32)this.locmod & SensorlessModeViewModel.VOLTAGE_ENABLE_MASK) + (Int32)this.workingMode);
                }

                this.OnPropertyChanged("WorkingMode");
            }
        }

        public SByte Locmod
        {
            get
            {
                return this.locmod;
            }

            set
            {
                this.locmod = value;
                // After the write, the mode is taken from the low nibble (0x12 gives mode 2). The
                // field is set directly, so the WorkingMode setter, and with it a second Locmod
                // write, is not triggered.
                this.UpdateObjectDictionary("Locmod", value);

                // interpreto i miei bit
                this.workingMode = (WorkingModeEnum)((Int32)this.locmod & SensorlessModeViewModel.LOCMOD_MASK);

                // comunico che ci sono nuovi valori
                this.OnPropertyChanged("WorkingMode");
                // IsLocalMode is announced only from here, so its bindings update whenever Locmod
                // changes, including through WorkingMode while writeEnabled is set.
                this.OnPropertyChanged("IsLocalMode");
            }
        }

        public ICommand EnableCommand
        {
            get
            {
                // Created on first access, so every binding gets the same command instance.
                if (this.enableCommand == null)
                {
                    this.enableCommand = new DelegateCommand(this.EnableCommandExecuted,
                                                             this.EnableCommandCanExecute);
                }
                return this.enableCommand;
            }
        }

        private Boolean EnableCommandCanExecute()
        {
            // With IsGenPecos the sensorless status decides; otherwise the drive state decides.
            // Both branches also need a connection and Local mode. Enable is offered while the
            // sensorless status is anything but OK, or while the drive is DISABLED or in ERROR.
            if (this.IsGenPecos)
            {
                return this.connectionManager.IsConnected && this.WorkingMode == WorkingModeEnum.Local
                                                          && this.SensorlessStatus != SensorlessStatusStatusEnum.OK;
            }
            else
            {
                return this.connectionManager.IsConnected && this.WorkingMode == WorkingModeEnum.Local
                                                          && (this.DriveStatus == DriveStatusEnum.INIT
                                                              || this.DriveStatus == DriveStatusEnum.ERROR);
            }
        }

        private void EnableCommandExecuted()
        {
            // Writes go out in this order: FunctionType FUNCTION_OFF, then a zero Offset if one is
            // set, then Offset equal to Velocity. Each setter sends its value to the drive at
            // once.
            this.FunctionType = FunctionTypeEnum.FUNCTION_OFF;
            // A non-zero Offset is first written as 0, so the drive receives a zero offset before
            // the new one.
            if (this.Offset != 0)
            {
                this.Offset = 0;
            }
            this.Offset = this.Velocity;
            // Makes WPF query every CanExecute again right away, so Enable and Disable swap
            // availability without waiting for the next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        public FunctionTypeEnum FunctionType
        {
            get
            {
                return this.functionType;
            }

            set
            {
                this.functionType = value;
                this.UpdateObjectDictionary("FunctionType", this.functionType);
                this.OnPropertyChanged("FunctionType");
            }
        }

        public UInt32 SsCurrent
        {
            get
            {
                return this.ssCurrent;
            }

            set
            {
                this.ssCurrent = value;
                this.UpdateObjectDictionary("SsCurrent", value);
                this.OnPropertyChanged("SsCurrent");
            }
        }

        public UInt32 SfCurrent
        {
            get
            {
                return this.sfCurrent;
            }

            set
            {
                this.sfCurrent = value;
                this.UpdateObjectDictionary("SfCurrent", value);
                this.OnPropertyChanged("SfCurrent");
            }
        }

        public Single MinReliableFrequency
        {
            get
            {
                return this.minReliableFrequency;
            }

            set
            {
                this.minReliableFrequency = value;
                this.UpdateObjectDictionary("MinReliableFrequency", value);
                this.OnPropertyChanged("MinReliableFrequency");
            }
        }

        public Boolean IsMinReliableFrequencyAvailable
        {
            get
            {
                // A null result from findObject means the connected drive's table lacks the
                // object, and the property is false; the two properties below check the same way.
                return this.Axis.OD.findObject("omegaThresholdLo") != null;
            }
        }

        public Boolean IsStopCurrentAvailable
        {
            get
            {
                return this.Axis.OD.findObject("sf_dc_current") != null;
            }
        }

        public Boolean IsStartCurrentAvailable
        {
            get
            {
                return this.Axis.OD.findObject("ss_current") != null;
            }
        }

        public Boolean IsSensorlessStatusAvailable
        {
            get
            {
                // True only for firmware major version 6 that also passes IsWindGenVersion.
                return this.Axis.SWVersion.MajorVersion == 6 && this.IsWindGenVersion;
            }
        }

        public ICommand DisableCommand
        {
            get
            {
                if (this.disableCommand == null)
                {
                    this.disableCommand = new DelegateCommand(
                        this.DisableCommandExecuted,
                        this.DisableCommandCanExecute);
                }
                return this.disableCommand;
            }
        }

        private Boolean DisableCommandCanExecute()
        {
            // Mirrors EnableCommandCanExecute: Disable needs the sensorless status or the drive
            // state to be OK. Enable needs it to be something else, so at most one of the two
            // commands is available at a time.
            if (this.IsGenPecos)
            {
                return this.connectionManager.IsConnected && this.WorkingMode == WorkingModeEnum.Local
                                                          && this.SensorlessStatus == SensorlessStatusStatusEnum.OK;
            }
            else
            {
                return this.connectionManager.IsConnected && this.WorkingMode == WorkingModeEnum.Local
                                                          && this.DriveStatus == DriveStatusEnum.OK;
            }
        }

        private void DisableCommandExecuted()
        {
            // Only the offset is zeroed; FunctionType stays at the value Enable wrote.
            this.Offset = 0;
            CommandManager.InvalidateRequerySuggested();
        }

        // costruttore
        public SensorlessModeViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = "Sensorless Mode";
            // These six links are made on every drive. The three below are made only if the object
            // exists, so on firmware without them those properties keep their defaults.
            this.AddProperty("FunctionType", "fcntyp");
            this.AddProperty("Offset", "fcnofs");
            this.AddProperty("Locmod", "locmod");
            this.AddProperty("DriveStatus", "statusWord");
            this.AddProperty("SsCurrent", "ss_current");
            this.AddProperty("SfCurrent", "sf_dc_current");

            if (this.ObjectExists("acc_softStart"))
            {
                this.AddProperty("Acceleration", "acc_softStart");
            }

            if (this.ObjectExists("ssTargetVelocity"))
            {
                this.AddProperty("Velocity", "ssTargetVelocity");
            }

            if (this.ObjectExists("omegaThresholdLo"))
            {
                this.AddProperty("MinReliableFrequency", "omegaThresholdLo");
            }

            // The function generator gets its own view model over the same axis. It is bound as
            // the view's DataContext and loaded before the view is exposed.
            View.SpeedFunctionGenerator vw = new View.SpeedFunctionGenerator();
            this.ActiveViewModel = new FunctionGeneratorViewModel(this.Axis);

            vw.DataContext = this.ActiveViewModel;
            this.ActiveViewModel.RefreshContent();

            // Assigned last, once the view has its data, and announced so the host can show it.
            this.ActiveItem = vw;
        }

        public override void RefreshContent()
        {
            // The base refreshes first, then the nested view model, so both screens reflect the
            // drive.
            base.RefreshContent();
            if (this.ActiveViewModel != null)
            {
                this.ActiveViewModel.RefreshContent();
            }
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();
            if (this.ActiveViewModel != null)
            {
                this.ActiveViewModel.ReloadViewSync();
            }
        }
    }
}
