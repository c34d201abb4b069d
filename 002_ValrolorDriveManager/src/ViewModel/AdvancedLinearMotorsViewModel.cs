/*
 * Shows and edits the position parameters of a linear motor axis and gates the identification
 * wizard on homing having completed. The constructor binds the axis data service to this axis,
 * registers each bound property against its object-dictionary name, then reads the ten position
 * values from the drive once over CANopen SDO. The command later re-reads the homing flag from the
 * drive and opens the identification dialog only when that flag is 1; otherwise it shows a
 * warning.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;
using Valrolor.IO.CANopen;
using System.Windows.Input;
using System.Windows;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.ViewModel.WizardIdentification;
using XceedMessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Valrolor.DriveManager.ViewModel
{
    internal class AdvancedLinearMotorsViewModel : AbstractViewModel
    {
        /// <summary>
        /// Axis whose object dictionary and SDO handler supply every value here; it is also handed
        /// to the identification dialog view model.
        /// </summary>
        private DriveAxis axis;
        /// <summary>
        /// Set in the constructor; its Axis is pointed at this axis so that ReadUpdated in the
        /// command reads from the same drive.
        /// </summary>
        private IAxisDataService axisDataService;
        /// <summary>
        /// Cached copies of drive values, filled once in the constructor; the matching setters only
        /// store and notify, so nothing in this class writes them back to the drive.
        /// </summary>
        private float pp1;
        private float pp2;
        private float pp3;
        private float pp4;
        private float pp1n;
        private float pp2n;
        private float pp3n;
        private float pp4n;
        private float posBase;
        private float posBasen;
        /// <summary>
        /// Last homing flag read by the command; the value 1 lets the identification dialog open
        /// and any other value shows the warning instead.
        /// </summary>
        private ushort homingDone;
        /// <summary>
        /// Created on first access of EnableIdentificationCommand and reused afterwards.
        /// </summary>
        private DelegateCommand enableIdentificationCommand;

        public AdvancedLinearMotorsViewModel(DriveAxis axis)
        {
            this.axis = axis;
            // The Axis assignment must come before any ReadUpdated call, or the command would read
            // from whatever axis the service held before.
            axisDataService = ServiceLocator.Resolve<IAxisDataService>();
            axisDataService.Axis = axis;

            // Each call pairs a view-model property name with an object-dictionary name;
            // HomingDone is paired with lm_homing_done, the same name the command reads.
            AddProperty("PP1", "PP1");
            AddProperty("PP2", "PP2");
            AddProperty("PP3", "PP3");
            AddProperty("PP4", "PP4");
            AddProperty("PP1n", "PP1n");
            AddProperty("PP2n", "PP2n");
            AddProperty("PP3n", "PP3n");
            AddProperty("PP4n", "PP4n");
            AddProperty("PosBase", "PosBase");
            AddProperty("PosBasen", "PosBasen");
            AddProperty("HomingDone", "lm_homing_done");


            AddProperty("ControlLocal", "controlLocal");

            // Entries are looked up by name once; each one is then uploaded and read in the block
            // below.
            ODEntry entryPP1 = axis.OD.findObject("PP1");
            ODEntry entryP2 = axis.OD.findObject("PP2");
            ODEntry entryP3 = axis.OD.findObject("PP3");
            ODEntry entryP4 = axis.OD.findObject("PP4");
            ODEntry entry1n = axis.OD.findObject("PP1n");
            ODEntry entry2n = axis.OD.findObject("PP2n");
            ODEntry entry3n = axis.OD.findObject("PP3n");
            ODEntry entry4n = axis.OD.findObject("PP4n");
            ODEntry entryPosBase = axis.OD.findObject("PosBase");
            ODEntry entryPosBasen = axis.OD.findObject("PosBasen");

            // SDOUpload reads the object's current value from the drive over CANopen into the
            // entry, so the getValue that follows returns the drive's value; each pair must stay
            // in this order.
            axis.Handler.SDOUpload(entryPP1);
            PP1 = (float)entryPP1.getValue();
            axis.Handler.SDOUpload(entryP2);
            PP2 = (float)entryP2.getValue();
            axis.Handler.SDOUpload(entryP3);
            PP3 = (float)entryP3.getValue();
            axis.Handler.SDOUpload(entryP4);
            PP4 = (float)entryP4.getValue();
            axis.Handler.SDOUpload(entry1n);
            PP1n = (float)entry1n.getValue();
            axis.Handler.SDOUpload(entry2n);
            PP2n = (float)entry2n.getValue();
            axis.Handler.SDOUpload(entry3n);
            PP3n = (float)entry3n.getValue();
            axis.Handler.SDOUpload(entry4n);
            PP4n = (float)entry4n.getValue();
            axis.Handler.SDOUpload(entryPosBase);
            PosBase = (float)entryPosBase.getValue();
            axis.Handler.SDOUpload(entryPosBasen);
            PosBasen = (float)entryPosBasen.getValue();
        }

        /// <summary>
        /// Assigning through the property rather than the field raises PropertyChanged, so values
        /// set in the constructor reach any existing binding.
        /// </summary>
        public float PP1
        {
            get { return pp1; }
            set
            {
                pp1 = value;
                this.OnPropertyChanged("PP1");
            }
        }
        public float PP2
        {
            get { return pp2; }
            set
            {

                pp2 = value;
                this.OnPropertyChanged("PP2");
            }
        }
        public float PP3
        {
            get { return pp3; }
            set
            {

                pp3 = value;
                this.OnPropertyChanged("PP3");
            }
        }
        public float PP4
        {
            get { return pp4; }
            set
            {

                pp4 = value;
                this.OnPropertyChanged("PP4");
            }
        }

        public float PP1n
        {
            get { return pp1n; }
            set
            {

                pp1n = value;
                this.OnPropertyChanged("PP1n");
            }
        }
        public float PP2n
        {
            get { return pp2n; }
            set
            {

                pp2n = value;
                this.OnPropertyChanged("PP2n");
            }
        }
        public float PP3n
        {
            get { return pp3n; }
            set
            {

                pp3n = value;
                this.OnPropertyChanged("PP3n");
            }
        }
        public float PP4n
        {
            get { return pp4n; }
            set
            {

                pp4n = value;
                this.OnPropertyChanged("PP4n");
            }
        }
        public float PosBase
        {
            get { return posBase; }
            set
            {

                posBase = value;
                this.OnPropertyChanged("PosBase");
            }
        }
        public float PosBasen
        {
            get { return posBasen; }
            set
            {

                posBasen = value;
                this.OnPropertyChanged("PosBasen");
            }
        }
        public ushort HomingDone
        {
            get { return homingDone; }
            set
            {
                homingDone = value;
                this.OnPropertyChanged("HomingDone");
            }
        }

        public ICommand EnableIdentificationCommand
        {
            get
            {
                // Lazy creation keeps the same command instance for every binding that reads this
                // property.
                if(enableIdentificationCommand == null)
                {
                    enableIdentificationCommand = new DelegateCommand(
                        EnableIdentificationCommandExecuted,
                        EnableIdentificationCommandCanExecute
                        );
                }
                return enableIdentificationCommand;
            }

        }

        /// <summary>
        /// Always enabled; homing is checked only when the command runs.
        /// </summary>
        private bool EnableIdentificationCommandCanExecute()
        {
            return true;
        }

        private void EnableIdentificationCommandExecuted()
        {
            // The flag is read fresh from the drive on each run instead of using the cached field,
            // so homing finished after this view opened is seen.
            HomingDone = (ushort)axisDataService.ReadUpdated("lm_homing_done");
            // Only exactly 1 passes: for example 0 or 2 leads to the warning branch.
            if (HomingDone == 1)
            {
                // A new dialog view model is built on every run, so the wizard starts from the
                // current axis state each time.
                IdentificationFunctionViewModel dialogViewModel = new IdentificationFunctionViewModel(axis);
                dialogService.ShowDialog<View.WizardIdentification.IdentificationFunctionWindow>(this, dialogViewModel);
            }
            else
            {
                // Warning box owned by the main window; nothing is changed on the drive in this
                // branch.
                XceedMessageBox.Show(Application.Current.MainWindow, UIStrings.DlgNeedHomingToContinueText, UIStrings.dlgInformation, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }




    }
}
