/*
 * Presents a power supply's general information and runs the fault reset for it. The constructor
 * links each property to a named object dictionary entry through AddProperty, and adds the serial
 * number only when the dictionary has SER_NUM. The setters of the writable properties pass new
 * values to UpdateObjectDictionary and raise change notifications. The CAN bit rate is held twice,
 * as a raw code and as a BitRateEnum for display, and the two setters keep each other in step. The
 * reset command re-synchronizes the status, asks for confirmation, writes 1 to the reset entry and
 * waits in a modal dialog until it reads 0, then reports the result and broadcasts ResetDone.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Input;
using log4net;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.ViewModel.Utilities;
using System.Windows;
using Valrolor.DriveManager.View;
using Xceed.Wpf.Toolkit;
using Valrolor.IO.Ethernet;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// ViewModel of the InfoPowerSupply view.
    /// This view shows general information about a Psu.
    /// </summary>
    internal class InfoPowerSupplyViewModel : AbstractViewModel
    {
        #region Declarations

        /// <summary>
        /// Wrapped drive axis.
        /// </summary>
        private DriveAxis axis;
        /// <summary>
        /// Firmware version.
        /// </summary>
        private string firmwareVersion;
        /// <summary>
        /// CAN node Id.
        /// </summary>
        private UInt16 ode_CanNodeId;
        /// <summary>
        /// CAN bitrate in the form of bit rate code: 
        /// 1 = 20 kbps
        /// 2 = 50 kbps
        /// 3 = 125 kbps
        /// 4 = 250 kbps
        /// 5 = 500 kbps
        /// 7 = 1000 kbps.
        /// </summary>
        private UInt16 ode_CanBitrate;
        /// <summary>
        /// CAN bitrate to display.
        /// </summary>
        private BitRateEnum ode_CanBitrateDisplay;
        /// <summary>
        /// Psu reset faults command.
        /// </summary>
        private UInt16 psuResetFaults;
        /// <summary>
        /// Set to true in the constructor only when the object dictionary holds SER_NUM. Otherwise
        /// it stays false and Sn is never linked to an entry.
        /// </summary>
        private Boolean isSNAvailable;
        private UInt16 sn;
        private PsuStatusEnum psuStatus;
        /// <summary>
        /// Work run by the wait dialog during a fault reset. It is assigned together with the
        /// command in the DeletePsuFaultsCommand getter, so it is null until that getter has been
        /// read.
        /// </summary>
        private WaitDialogMethod deletePsuFaultsDevice;
        private DelegateCommand deletePsuFaultsCommand;
        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets the firmware version.
        /// </summary>
        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set
            {
                // Removes every NUL character and lower-cases the rest, so "V1.2\0\0" is stored as
                // "v1.2".
                firmwareVersion = value.Replace("\0", string.Empty).ToLower();
                OnPropertyChanged("FirmwareVersion");
            }
        }

        /// <summary>
        /// Gets and sets the CAN node Id.
        /// </summary>
        public UInt16 Ode_CanNodeId
        {
            get { return ode_CanNodeId; }
            set
            {
                ode_CanNodeId = value;
                UpdateObjectDictionary("Ode_CanNodeId", ode_CanNodeId);
                OnPropertyChanged("Ode_CanNodeId");
            }
        }

        /// <summary>
        /// Gets and sets the CAN bitrate.
        /// </summary>
        public UInt16 Ode_CanBitrate
        {
            get { return ode_CanBitrate; }
            set
            {
                ode_CanBitrate = value;
                // Maps the raw code to its display value, so code 4 gives kbps_250. Codes other
                // than 1–5 and 7, such as 0 or 6, match no case and leave Ode_CanBitrateDisplay
                // unchanged.
                switch (ode_CanBitrate)
                {
                    case 1:
                        Ode_CanBitrateDisplay = BitRateEnum.kbps_20;
                        break;
                    case 2:
                        Ode_CanBitrateDisplay = BitRateEnum.kbps_50;
                        break;
                    case 3:
                        Ode_CanBitrateDisplay = BitRateEnum.kbps_125;
                        break;
                    case 4:
                        Ode_CanBitrateDisplay = BitRateEnum.kbps_250;
                        break;
                    case 5:
                        Ode_CanBitrateDisplay = BitRateEnum.kbps_500;
                        break;
                    case 7:
                        Ode_CanBitrateDisplay = BitRateEnum.kbps_1000;
                        break;
                }
                // Runs after the display value has been updated, so both properties already agree
                // when the new code is passed on.
                UpdateObjectDictionary("Ode_CanBitrate", ode_CanBitrate);
                OnPropertyChanged("Ode_CanBitrate");
            }
        }

        /// <summary>
        /// Gets and sets the CAN bitrate to display.
        /// </summary>
        public BitRateEnum Ode_CanBitrateDisplay
        {
            get { return ode_CanBitrateDisplay; }
            set
            {
                ode_CanBitrateDisplay = value;
                // The cast reads the enum's numeric value as the bit rate code. The comparison
                // stops the two setters from calling each other again. When Ode_CanBitrate sets
                // this property, the values already match and nothing more happens. When the
                // display is changed first, the raw code is updated through its own setter, which
                // also passes it on.
                if (Ode_CanBitrate != (UInt16)(this.ode_CanBitrateDisplay))
                {
                    Ode_CanBitrate = (UInt16)(this.ode_CanBitrateDisplay);
                }
                OnPropertyChanged("Ode_CanBitrateDisplay");
            }
        }

        public UInt16 PsuResetFaults
        {
            get { return psuResetFaults; }
            set
            {
                psuResetFaults = value;
                // Passes the value on every set, including a repeated one. The reset delegate
                // relies on this when it writes 1.
                UpdateObjectDictionary("PsuResetFaults", value);
                OnPropertyChanged("PsuResetFaults");
            }
        }
        public Boolean IsSNAvailable
        {
            get
            {
                return isSNAvailable;
            }
            set
            {
                isSNAvailable = value;
                OnPropertyChanged("IsSNAvailable");
            }
        }
        
        private MWDriveResources Res = new MWDriveResources();
        private SoftwareVersion ResetPsuFaultsVersionMinVersion = new SoftwareVersion(1,0,1);
        #endregion

        #region Constructors

        /// <summary>
        /// Base constructor of the class.
        /// </summary>
        /// <param name="axis">Wrapped drive axis</param>
        public InfoPowerSupplyViewModel(DriveAxis axis)
            : base(axis)
        {
            this.axis = axis;
            this.ViewModelName = "General Info";
            
            // Each call links a property name to an object dictionary entry. The same property
            // names are used by the setters' UpdateObjectDictionary calls and by the UpdateSync
            // calls in the reset command.
            AddProperty("FirmwareVersion", "mansfwver");
            AddProperty("Ode_CanNodeId", "ODE_CANnodeID");
            AddProperty("Ode_CanBitrate", "ODE_CANbitRate");

            AddProperty("PsuStatus", "PSU_STATUS");

            AddProperty("PsuResetFaults", "CAN_RESET_FAULT");

            // SER_NUM is optional. The serial number is linked and shown only when the dictionary
            // contains that entry.
            if (Axis.OD.findObject("SER_NUM") != null)
            {
                AddProperty("Sn", "SER_NUM");
                IsSNAvailable = true;
            }
        }
        public UInt16 Sn
        {
            get
            {
                return this.sn;
            }
            set
            {
                // Only a changed value is passed on and announced. Writing the same serial number
                // again does nothing.
                if (this.sn != value)
                {
                    this.sn = value;
                    UpdateObjectDictionary("Sn", value);
                    OnPropertyChanged("Sn");
                }
            }
        }

        public PsuStatusEnum PsuStatus
        {
            get
            {
                return psuStatus;
            }
            set
            {
                psuStatus = value;
                OnPropertyChanged("PsuStatus");
            }
        }

        #endregion
        public ICommand DeletePsuFaultsCommand
        {
            get
            {
                // The command and the reset work are created once, on first access, and reused
                // afterwards.
                if (this.deletePsuFaultsCommand == null)
                {
                    this.deletePsuFaultsDevice = delegate
                    {
                        // Writes 1 to the reset entry, then keeps calling UpdateSync on it while
                        // the property is nonzero. The delegate returns true only once the value
                        // reads 0, and false if the connection drops or the wait runs out.
                        this.PsuResetFaults = 1;
                        Stopwatch resetWatch = Stopwatch.StartNew();
                        while (this.PsuResetFaults != 0)
                        {
                            if (!connectionManager.IsConnected || resetWatch.ElapsedMilliseconds > 30000)
                            {
                                return false;
                            }
                            Thread.Sleep(100);
                            this.UpdateSync("PsuResetFaults");
                        }
                        return true;
                    };

                    this.deletePsuFaultsCommand = new DelegateCommand(this.DeletePsuFaultsCommandExecuted, this.DeletePsuFaultsCommandCanExecute);
                }
                return this.deletePsuFaultsCommand;
            }
        }

        private Boolean DeletePsuFaultsCommandCanExecute()
        {
            // Enabled only while connected and when the axis software version is at least 1.0.1. A
            // device reporting 1.0.0 leaves the command disabled.
            return connectionManager.IsConnected && Axis.SWVersion >= ResetPsuFaultsVersionMinVersion;
        }

        private void DeletePsuFaultsCommandExecuted()
        {
            // Calls UpdateSync on PsuStatus first, so the check below uses a freshly synchronized
            // value rather than the last one polled.
            UpdateSync("PsuStatus");
            if (PsuStatus == PsuStatusEnum.FAULT)
            {
                if (Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowDeletePsuFaultsText, Res.GetDlgShowDeletePsuFaultsTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    // The wait dialog runs deletePsuFaultsDevice. BeginAsync is called before
                    // ShowDialog, so the work is already running while the modal dialog blocks
                    // this method. Result is read only after the dialog has closed.
                    WaitDialogViewModel viewModel = new WaitDialogViewModel(DialogTypeEnum.DeletePsuFaults);
                    viewModel.Method = this.deletePsuFaultsDevice;
                    this.messageBroker.NotifyColleagues("ResettingDevice");
                    Log.Info(Res.GetLabelLogInfoResettingPsuFaults);
                    viewModel.BeginAsync();
                    this.dialogService.ShowDialog<WaitDialog>(this, viewModel);
                    if (viewModel.Result)
                    {
                        Log.Info(Res.GetLabelLogInfoPsuFaultsResetted);
                        Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowPsuFaultsResettedText, Res.GetDlgShowPsuFaultsResettedTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Res.GetDlgShowErrorPsuFaultsResettingText, Res.GetDlgShowErrorPsuFaultsResettingTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
        
                    // ResetDone is sent after either outcome. Over an Ethernet connection the
                    // axis's parent node is passed with it; otherwise the axis itself is.
                    if (this.connectionManager.Connection is EthernetConnection)
                    {
                        this.messageBroker.NotifyColleagues("ResetDone", Axis.ParentNode);
                    }
                    else
                    {
                        this.messageBroker.NotifyColleagues("ResetDone", axis);
                    }
                }
            }
            else
            {
                // Any status other than FAULT ends here with an error box, and nothing is written
                // to the reset entry.
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowInvalidPsuStatusText, UIStrings.DlgShowInvalidPsuStatusTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
