/*
 * Shows and edits the general information of a power-supply axis, and runs the command that clears
 * its faults. The constructor pairs each property with an object-dictionary entry name through
 * AddProperty. The serial number is added only when the dictionary has SER_NUM. Editable setters
 * store the value, pass it to UpdateObjectDictionary under the property name and raise
 * PropertyChanged, while the bitrate code and its enum display keep each other in step. The reset
 * command reads PSU_STATUS first and asks for confirmation. It then runs a polling method inside a
 * wait dialog and reports the outcome to the user and through the message broker.
 */
using System;
using System.Diagnostics;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.Utilities;
using Valrolor.IO.Ethernet;
using Valrolor.UI.Terminal.Model;
using Xceed.Wpf.Toolkit;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;


namespace Valrolor.DriveManager.ViewModel
{
    class InfoPowerSupplyViewModel : AbstractViewModel
    {
        /// <summary>
        /// Source of the log lines and the dialog titles and texts used by the reset command.
        /// </summary>
        private MWDriveResources Res = new MWDriveResources();
        /// <summary>
        /// Lowest axis software version for which DeletePsuFaultsCommandCanExecute enables the
        /// reset command.
        /// </summary>
        private SoftwareVersion ResetPsuFaultsVersionMinVersion = new SoftwareVersion(1, 0, 1);

        private String firmwareVersion;
        private UInt16 ode_CanNodeId;
        private UInt16 ode_CanBitrate;
        private BitRateEnum ode_CanBitrateDisplay;
        UInt16 psuResetFaults;
        Boolean isSNAvailable;
        /// <summary>
        /// Kept apart from the base Axis property; it is the ResetDone payload when the connection
        /// is not Ethernet.
        /// </summary>
        DriveAxis axis;

        public InfoPowerSupplyViewModel(DriveAxis axis)
            : base(axis)
        {
            this.axis = axis;

            ViewModelName = "General Info";

            AddProperty("FirmwareVersion", "mansfwver");
            AddProperty("Ode_CanNodeId", "ODE_CANnodeID");
            AddProperty("Ode_CanBitrate", "ODE_CANbitRate");
            AddProperty("PsuStatus", "PSU_STATUS");
            AddProperty("PsuResetFaults", "CAN_RESET_FAULT");

            // Sn is registered only when the dictionary has SER_NUM, and IsSNAvailable tells the
            // view whether a serial number can be shown at all.
            if (Axis.OD.findObject("SER_NUM") != null)
            {
                AddProperty("Sn", "SER_NUM");
                IsSNAvailable = true;
            }
        }

        #region Properties

        #region Info variables made accessible

        public String FirmwareVersion
        {
            get { return firmwareVersion; }

            set
            {
                // Removes every NUL character and lowercases the rest, so "V1.2\0\0" becomes
                // "v1.2"; a null value throws here.
                firmwareVersion = value.Replace("\0", string.Empty).ToLower();
                OnPropertyChanged("FirmwareVersion");
            }
        }

        public UInt16 Ode_CanNodeId
        {
            get { return ode_CanNodeId; }

            set
            {
                ode_CanNodeId = value;

                // Writes on every assignment, including one that repeats the current value.
                UpdateObjectDictionary("Ode_CanNodeId", ode_CanNodeId);

                OnPropertyChanged("Ode_CanNodeId");
            }
        }

        public UInt16 Ode_CanBitrate
        {
            get { return ode_CanBitrate; }

            set
            {
                ode_CanBitrate = value;

                // Turns the bitrate code into the display enum, for example 5 gives kbps_500 and 7
                // gives kbps_1000; a code with no case (0, 6, or above 7) leaves the display as it
                // was and triggers no write-back.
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

                UpdateObjectDictionary("Ode_CanBitrate", ode_CanBitrate);

                OnPropertyChanged("Ode_CanBitrate");
            }
        }

        public BitRateEnum Ode_CanBitrateDisplay
        {
            get { return ode_CanBitrateDisplay; }
            set
            {
                ode_CanBitrateDisplay = value;

                // Writes the enum's numeric value back through Ode_CanBitrate when it differs, so
                // the two setters call each other until the numbers agree.
                if (Ode_CanBitrate != (UInt16)ode_CanBitrateDisplay)
                {
                    Ode_CanBitrate = (UInt16)ode_CanBitrateDisplay;
                }

                OnPropertyChanged("Ode_CanBitrateDisplay");
            }
        }

        public UInt16 PsuResetFaults
        {
            get { return psuResetFaults; }
            set
            {
                // Has no change check, unlike Sn, so assigning 1 always sends the request again;
                // the reset loop depends on this.
                psuResetFaults = value;

                UpdateObjectDictionary("PsuResetFaults", value);

                OnPropertyChanged("PsuResetFaults");
            }
        }

        public bool IsSNAvailable
        {
            get { return isSNAvailable; }
            set
            {
                isSNAvailable = value;

                OnPropertyChanged("IsSNAvailable");
            }
        }

        #endregion
        #region Other (exceptional) variables

        private UInt16 sn;
        public UInt16 Sn
        {
            get { return sn; }

            set
            {
                // Skips the dictionary write and the notification when the serial number has not
                // changed.
                if (sn != value)
                {
                    sn = value;

                    UpdateObjectDictionary("Sn", value);

                    OnPropertyChanged("Sn");
                }
            }
        }

        private PsuStatusEnum psuStatus;
        public PsuStatusEnum PsuStatus
        {
            get { return psuStatus; }

            set
            {
                // Display and decision only: nothing is written back, and
                // DeletePsuFaultsCommandExecuted reads the field right after UpdateSync refreshes
                // it.
                psuStatus = value;

                OnPropertyChanged("PsuStatus");
            }
        }

        #endregion
        
        #endregion

        #region Reset Psu Faults command

        /// <summary>
        /// Assigned in the DeletePsuFaultsCommand getter together with the command, so it is
        /// already set by the time DeletePsuFaultsCommandExecuted hands it to the wait dialog.
        /// </summary>
        private WaitDialogMethod deletePsuFaultsDevice;

        DelegateCommand deletePsuFaultsCommand;
        public System.Windows.Input.ICommand DeletePsuFaultsCommand
        {
            get
            {
                if (deletePsuFaultsCommand == null)
                {
                    // Requests the reset by writing 1, then calls UpdateSync until PsuResetFaults
                    // reads back 0, with no pause between polls. It returns false as soon as the
                    // connection drops or 30000 ms (30 s) have passed, and true once the value is
                    // 0.
                    deletePsuFaultsDevice = ()=>
                    {
                        PsuResetFaults = 1;
                        Stopwatch resetWatch = Stopwatch.StartNew();
                        while (PsuResetFaults != 0)
                        {
                            if (!connectionManager.IsConnected || resetWatch.ElapsedMilliseconds > 30000)
                                return false;
                            UpdateSync("PsuResetFaults");
                        }
                        return true;
                    };
                    deletePsuFaultsCommand = new DelegateCommand(DeletePsuFaultsCommandExecuted, DeletePsuFaultsCommandCanExecute);
                }
                return deletePsuFaultsCommand;
            }
        }

        /// <summary>
        /// Enabled only while connected and while the axis software version is at least 1.0.1.
        /// </summary>
        private bool DeletePsuFaultsCommandCanExecute()
        {
            if (connectionManager.IsConnected && Axis.SWVersion >= ResetPsuFaultsVersionMinVersion)
                return true;
            else
                return false;
        }

        private void DeletePsuFaultsCommandExecuted()
        {
            // Refreshes the status before the check, so the decision uses the device's current
            // value and not the last cached one.
            UpdateSync("PsuStatus");
            if(psuStatus == PsuStatusEnum.FAULT)
            {

                if (MessageBox.Show(System.Windows.Application.Current.MainWindow, Res.GetDlgShowDeletePsuFaultsText, Res.GetDlgShowDeletePsuFaultsTitle,
                    System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.Yes)
                {
                    WaitDialogViewModel deletePsuFaultsWaitDialog = new WaitDialogViewModel(DialogTypeEnum.DeletePsuFaults);
                    deletePsuFaultsWaitDialog.Method = deletePsuFaultsDevice;

                    // Other colleagues hear about the reset before the wait dialog starts the
                    // polling method.
                    messageBroker.NotifyColleagues("ResettingDevice");

                    Log.Info(Res.GetLabelLogInfoResettingPsuFaults);

                    // The method is started before ShowDialog, and Result is read only after
                    // ShowDialog returns.
                    deletePsuFaultsWaitDialog.BeginAsync();

                    dialogService.ShowDialog<WaitDialog>(this, deletePsuFaultsWaitDialog);

                    if (deletePsuFaultsWaitDialog.Result)
                    {
                        Log.Info(Res.GetLabelLogInfoPsuFaultsResetted);
                        MessageBox.Show(System.Windows.Application.Current.MainWindow, Res.GetDlgShowPsuFaultsResettedText, Res.GetDlgShowPsuFaultsResettedTitle,
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    }
                    else
                        MessageBox.Show(System.Windows.Application.Current.MainWindow, Res.GetDlgShowErrorPsuFaultsResettingText, Res.GetDlgShowErrorPsuFaultsResettingTitle,
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

                    // ResetDone goes out after both success and failure. Over Ethernet the payload
                    // is the axis's parent node; otherwise it is this axis.
                    if (connectionManager.Connection is EthernetConnection)
                        messageBroker.NotifyColleagues("ResetDone", Axis.ParentNode);
                    else
                        messageBroker.NotifyColleagues("ResetDone", this.axis);
                }
            }
            else
                MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowInvalidPsuStatusText, UIStrings.DlgShowInvalidPsuStatusTitle,
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        #endregion
    }
}
