/*
 * Derives motor thermal-model parameters (Rth1, Rth2, Cth1, Cth2 and Pfen) for one drive axis, and
 * moves them between the view, a .tmm XML file and the drive. Setting any of the inputs RTH, Bulk,
 * DeltaThetaMax or Cooling reruns Calculate once InputNotEmpty passes. Calculate reads three motor
 * values from the drive by SDO upload and overwrites the five output properties. Import, export
 * and download to the drive each run on their own BackgroundWorker. Each worker's DoWork fills the
 * shared Message, Title and MessageType fields, and the matching RunWorkerCompleted handler shows
 * them in a message box and then clears them. Every CanExecute returns false while any of the
 * three workers is busy, so two workers never write those fields at the same time.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using Valrolor.DriveManager;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;
using Valrolor.IO.CANopen;
using System.Xml;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// This class is the ViewModel declaration for the Thermal Model View. 
    /// </summary>
    internal class ThermalModelViewModel : AbstractViewModel
    {
        /// <summary>
        /// Kept for object dictionary lookups (OD.findObject) and SDO transfers (Handler) in
        /// Calculate and bwWriteParams_DoWork.
        /// </summary>
        private DriveAxis axis;
        private IAxisDataService axisDataService;
        /// <summary>
        /// Set from the file dialog just before the matching worker starts, and read by that
        /// worker's DoWork.
        /// </summary>
        private string FileToOpen = string.Empty;
        private string FileToSave = string.Empty;
        /// <summary>
        /// Each worker gets its handlers once, in the constructor, and is started only by its own
        /// command.
        /// </summary>
        private BackgroundWorker bwReadFromCfgFile = new BackgroundWorker();
        private BackgroundWorker bwWriteToCfgFile = new BackgroundWorker();
        private BackgroundWorker bwWriteParams = new BackgroundWorker();
        /// <summary>
        /// Icon for the next message box; its DoWork sets it together with Message and Title.
        /// </summary>
        private MessageBoxImage MessageType;
        /// <summary>
        /// Used in Calculate as Cth1 = c * 398, where c is Bulk scaled by the cooling factor.
        /// </summary>
        private const Int16 Coeff_Cu = 398;//Specific Heat of Copper: 398 [Ws/kgC]
        /// <summary>
        /// Used in Calculate as Cth2 = Bulk / 1.5 * 496.
        /// </summary>
        private const Int16 Coeff_Fe = 496;//Specific Heat of Iron: 496 [Ws/kgC]

        /// <summary>
        /// An empty Message or Title means there is nothing to report; the completion handlers show
        /// a box only when both are non-empty.
        /// </summary>
        private string Message = string.Empty;
        private string Title = string.Empty;
        #region Constructor

        /// <summary>
        /// Constructor
        /// Initializes all properties.
        /// </summary>
        /// <param name="axis">The selected axis</param>
        public ThermalModelViewModel(DriveAxis axis)
            : base()
        {
            this.axis = axis;

            // The data service is resolved through the service locator and given this axis.
            this.axisDataService = ServiceLocator.Resolve<IAxisDataService>();
            this.axisDataService.Axis = axis;

            // Pairs each view property with an object dictionary name; the Res_th, Cap_th and Pfen
            // names here match the entries bwWriteParams_DoWork downloads.
            this.AddProperty("RatedSpeed", "motorRatedSpeed");
            this.AddProperty("MotorResistance", "motorResistance");
            this.AddProperty("RatedCurrent", "motorRatedCurrent");
            this.AddProperty("Rth1", "Res_th[0]");
            this.AddProperty("Cth1", "Cap_th[0]");
            this.AddProperty("Rth2", "Res_th[1]");
            this.AddProperty("Cth2", "Cap_th[1]");
            this.AddProperty("Pfen", "Pfen");


            // Calling RunWorkerAsync on a BackgroundWorker that is still busy throws
            // InvalidOperationException; the IsBusy checks in the CanExecute methods keep that
            // from happening.
            bwReadFromCfgFile.DoWork += new DoWorkEventHandler(bwReadFromCfgFile_DoWork);
            bwReadFromCfgFile.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwReadFromCfgFile_RunWorkerCompleted);
            bwWriteToCfgFile.DoWork += new DoWorkEventHandler(bwWriteToCfgFile_DoWork);
            bwWriteToCfgFile.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwWriteToCfgFile_RunWorkerCompleted);
            bwWriteParams.DoWork += new DoWorkEventHandler(bwWriteParams_DoWork);
            bwWriteParams.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwWriteParams_RunWorkerCompleted);
        }
        #endregion
        #region Backgroundworker

        private void bwReadFromCfgFile_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Error is set only by an exception that DoWork did not catch, such as a malformed
            // file or a missing Value attribute. IOException is handled inside DoWork and does not
            // reach here.
            if (e.Error != null)
            {
                Message = Valrolor.DriveManager.Resources.UIStrings.DlgShowFileNotLoaded;
                Title = Valrolor.DriveManager.Resources.UIStrings.DlgError;
                MessageType = MessageBoxImage.Hand;
            }
            // Clearing both fields afterwards keeps the next completion from showing this text a
            // second time.
            if (this.Message != string.Empty && this.Title != string.Empty)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Message, Title, MessageBoxButton.OK, MessageType);
                this.Message = this.Title = string.Empty;
            }
        }

        private void bwWriteToCfgFile_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Same pattern as the import handler: any uncaught exception from the export replaces
            // the message with the not-exported error.
            if (e.Error != null)
            {
                Message = Valrolor.DriveManager.Resources.UIStrings.DlgShowFileNotExported;
                Title = Valrolor.DriveManager.Resources.UIStrings.DlgError;
                MessageType = MessageBoxImage.Hand;
            }
            if (this.Message != string.Empty && this.Title != string.Empty)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Message, Title, MessageBoxButton.OK, MessageType);
                this.Message = this.Title = string.Empty;
            }
        }
        private void bwWriteParams_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Unlike the two file handlers, this one does not look at e.Error, so it shows only
            // what DoWork stored.
            if (this.Message != string.Empty && this.Title != string.Empty)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, Message, Title, MessageBoxButton.OK, MessageType);
                this.Message = this.Title = string.Empty;
            }
        }

        private void bwWriteParams_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // All five entries are looked up by name before any download starts. The downloads
                // then run in the order Rth1, Rth2, Cth1, Cth2, Pfen.
                ODEntry Rthone = this.axis.OD.findObject("Res_th[0]");
                ODEntry Rthtwo = this.axis.OD.findObject("Res_th[1]");
                ODEntry Cthone = this.axis.OD.findObject("Cap_th[0]");
                ODEntry Cthtwo = this.axis.OD.findObject("Cap_th[1]");
                ODEntry pfen = this.axis.OD.findObject("Pfen");
                // Downloads are not undone: if an IOException stops a later one, the values
                // already sent stay on the drive.
                this.axis.Handler.SDODownload(Rthone, this.Rth1);
                this.axis.Handler.SDODownload(Rthtwo, this.Rth2);
                this.axis.Handler.SDODownload(Cthone, this.Cth1);
                this.axis.Handler.SDODownload(Cthtwo, this.Cth2);
                this.axis.Handler.SDODownload(pfen, this.Pfen);
                Message = Valrolor.DriveManager.Resources.UIStrings.DlgShowParametersStoredText;
                Title = Valrolor.DriveManager.Resources.UIStrings.DlgShowInformationTitle;
                MessageType = MessageBoxImage.Asterisk;
            }
            catch (IOException)
            {
                Message = Valrolor.DriveManager.Resources.UIStrings.DlgShowParametersNotStoredText;
                Title = Valrolor.DriveManager.Resources.UIStrings.DlgError;
                MessageType = MessageBoxImage.Hand;
            }
        }

        private void bwWriteToCfgFile_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Builds <ThermalModelConfiguration> with five children, each holding its number
                // in a Value attribute.
                XmlDocument doc = new XmlDocument();
                XmlNode docNode = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                doc.AppendChild(docNode);
                XmlElement root = doc.CreateElement("ThermalModelConfiguration");
                doc.AppendChild(root);

                XmlElement Rtha = doc.CreateElement("Rth1");
                XmlAttribute attRa = doc.CreateAttribute("Value");
                // Convert.ToString formats with the current culture, and the reader parses with
                // Convert.ToSingle in the same culture.
                attRa.Value = Convert.ToString(Rth1);
                Rtha.Attributes.Append(attRa);

                XmlElement Rthb = doc.CreateElement("Rth2");
                XmlAttribute attRb = doc.CreateAttribute("Value");
                attRb.Value = Convert.ToString(Rth2);
                Rthb.Attributes.Append(attRb);

                XmlElement Ctha = doc.CreateElement("Cth1");
                XmlAttribute attCa = doc.CreateAttribute("Value");
                attCa.Value = Convert.ToString(Cth1);
                Ctha.Attributes.Append(attCa);

                XmlElement Cthb = doc.CreateElement("Cth2");
                XmlAttribute attCb = doc.CreateAttribute("Value");
                attCb.Value = Convert.ToString(Cth2);
                Cthb.Attributes.Append(attCb);

                XmlElement Pfena = doc.CreateElement("Pfen");
                XmlAttribute attPfen = doc.CreateAttribute("Value");
                attPfen.Value = Convert.ToString(Pfen);
                Pfena.Attributes.Append(attPfen);

                // The XPath finds the root appended above, so the children are added in the order
                // Rth1, Rth2, Cth1, Cth2, Pfen. bwReadFromCfgFile_DoWork depends on that order
                // because it reads the children by position.
                doc.SelectSingleNode("//ThermalModelConfiguration").AppendChild(Rtha);
                doc.SelectSingleNode("//ThermalModelConfiguration").AppendChild(Rthb);
                doc.SelectSingleNode("//ThermalModelConfiguration").AppendChild(Ctha);
                doc.SelectSingleNode("//ThermalModelConfiguration").AppendChild(Cthb);
                doc.SelectSingleNode("//ThermalModelConfiguration").AppendChild(Pfena);

                // XmlDocument.Save overwrites an existing file at that path.
                doc.Save(FileToSave);
                Message = Valrolor.DriveManager.Resources.UIStrings.DlgShowFileExportedSuccesfully;
                Title = Valrolor.DriveManager.Resources.UIStrings.DlgShowInformationTitle;
                MessageType = MessageBoxImage.Asterisk;
            }
            catch (IOException)
            {
                Message = Valrolor.DriveManager.Resources.UIStrings.DlgShowFileNotExported;
                Title = Valrolor.DriveManager.Resources.UIStrings.DlgError;
                MessageType = MessageBoxImage.Hand;
            }
        }

        private void bwReadFromCfgFile_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources such as a referenced DTD are not fetched
                // while loading.
                doc.XmlResolver = null;
                doc.Load(this.FileToOpen);

                // Only the first matching node is used. Its children are read by index, not by
                // element name, so the file must list Rth1, Rth2, Cth1, Cth2, Pfen in exactly that
                // order.
                XmlNodeList modelNode = doc.SelectNodes("//ThermalModelConfiguration");
                // Each assignment goes through the property setter and raises PropertyChanged.
                // These outputs do not call Calculate, so imported values are not recalculated.
                Rth1 = Convert.ToSingle(modelNode[0].ChildNodes[0].Attributes["Value"].Value);
                Rth2 = Convert.ToSingle(modelNode[0].ChildNodes[1].Attributes["Value"].Value);
                Cth1 = Convert.ToSingle(modelNode[0].ChildNodes[2].Attributes["Value"].Value);
                Cth2 = Convert.ToSingle(modelNode[0].ChildNodes[3].Attributes["Value"].Value);
                Pfen = Convert.ToSingle(modelNode[0].ChildNodes[4].Attributes["Value"].Value);

                Message = Valrolor.DriveManager.Resources.UIStrings.DlgShowFileLoaded;
                Title = Valrolor.DriveManager.Resources.UIStrings.DlgShowInformationTitle;
                MessageType = MessageBoxImage.Asterisk;
            }
            catch (IOException)
            {
                // Only IOException is caught here; parse or missing-node errors leave through
                // e.Error and are reported by the completion handler.
                Message = Valrolor.DriveManager.Resources.UIStrings.DlgShowFileNotLoaded;
                Title = Valrolor.DriveManager.Resources.UIStrings.DlgError;
                MessageType = MessageBoxImage.Hand;
            }
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Returns false if the string form of any of the five outputs is null or empty. Export and
        /// write-to-drive use it as part of their CanExecute.
        /// </summary>
        private bool OutPutNotEmpty()
        {
            bool Result = true;
            if (String.IsNullOrEmpty(Convert.ToString(Rth1)))
            {
                Result = false;
            }
            if (String.IsNullOrEmpty(Convert.ToString(Rth2)))
            {
                Result = false;
            }
            if (String.IsNullOrEmpty(Convert.ToString(Cth1)))
            {
                Result = false;
            }
            if (String.IsNullOrEmpty(Convert.ToString(Cth2)))
            {
                Result = false;
            }
            if (String.IsNullOrEmpty(Convert.ToString(Pfen)))
            {
                Result = false;
            }

            return Result;
        }

        /// <summary>
        /// Gate for recalculation: every input setter calls Calculate only when this returns true.
        /// Cooling is not part of the check.
        /// </summary>
        private bool InputNotEmpty()
        {
            bool Result = true;
            if (String.IsNullOrEmpty(Convert.ToString(RTH)))
            {
                Result = false;
            }
            if (String.IsNullOrEmpty(Convert.ToString(Bulk)))
            {
                Result = false;
            }
            if (String.IsNullOrEmpty(Convert.ToString(DeltaThetaMax)))
            {
                Result = false;
            }
            if (String.IsNullOrEmpty(Convert.ToString(RTH)))
            {
                Result = false;
            }
            return Result;
        }
        #endregion
        #region Properties


        /// <summary>
        /// Total thermal resistance that Calculate splits into Rth1 and Rth2. It starts at 0, and
        /// the divisions by RTH in Calculate are float divisions, so 0 gives infinity or NaN rather
        /// than an exception.
        /// </summary>
        private float rth = 0;
        public float RTH
        {
            get
            {
                return rth;
            }
            set
            {
                // The field is updated and PropertyChanged is raised before recalculating, so
                // Calculate sees the new value.
                rth = value;
                OnPropertyChanged("RTH");
                if (InputNotEmpty())
                {
                    this.Calculate();
                }
            }
        }
        private float rth1;
        public float Rth1
        {
            get
            {
                return rth1;
            }
            set
            {
                rth1 = value;
                OnPropertyChanged("Rth1");
            }
        }
        private float rth2;
        public float Rth2
        {
            get
            {
                return rth2;
            }
            set
            {
                rth2 = value;
                OnPropertyChanged("Rth2");
            }
        }
        private float cth1;
        public float Cth1
        {
            get
            {
                return cth1;
            }
            set
            {
                cth1 = value;
                OnPropertyChanged("Cth1");
            }
        }
        private float cth2;
        public float Cth2
        {
            get
            {
                return cth2;
            }
            set
            {
                cth2 = value;
                OnPropertyChanged("Cth2");
            }
        }

        private float pfen;
        public float Pfen
        {
            get
            {
                return pfen;
            }
            set
            {
                pfen = value;
                OnPropertyChanged("Pfen");
            }
        }
        /// <summary>
        /// Default of 105, which Calculate divides by RTH to get the first term of Pfen.
        /// </summary>
        private short deltaThetaMax = 105;
        public short DeltaThetaMax
        {
            get
            {
                return deltaThetaMax;
            }
            set
            {
                deltaThetaMax = value;
                OnPropertyChanged("DeltaThetaMax");
                if (InputNotEmpty())
                {
                    this.Calculate();
                }
            }
        }
        /// <summary>
        /// Scales both capacitances in Calculate; the default of 0 gives Cth1 = Cth2 = 0.
        /// </summary>
        private short bulk = 0;
        public short Bulk
        {
            get
            {
                return bulk;
            }
            set
            {
                bulk = value;
                OnPropertyChanged("Bulk");
                if (InputNotEmpty())
                {
                    this.Calculate();
                }
            }
        }
        /// <summary>
        /// Chooses the split in Calculate: ID_Standard uses factors 0.1 and RTH/5, and every other
        /// value uses 0.09 and RTH/1.2.
        /// </summary>
        private TypeCoolingEnum cooling;
        public TypeCoolingEnum Cooling
        {
            get
            {
                return cooling;
            }
            set
            {
                cooling = value;
                OnPropertyChanged("Cooling");
                if (InputNotEmpty())
                {
                    this.Calculate();
                }
            }
        }

        
        /// <summary>
        /// Example with RTH 0.5, Bulk 10, ID_Standard cooling: c = 1.0, Rth1 = 0.1 * 3 = 0.3, Rth2
        /// = 0.4, Cth1 = 398, Cth2 = 10 / 1.5 * 496 ≈ 3306.7. Rth2 is taken from the untripled
        /// RTH/5, so Rth1 + Rth2 is not RTH after the tripling.
        /// </summary>
        private void Calculate()
        {
            float c = 0;
            float rs = 0;
            uint In;
            ODEntry RatedSpeed = this.axis.OD.findObject("motorRatedSpeed");
            ODEntry MotorRs = this.axis.OD.findObject("motorResistance");
            ODEntry RatedCurrent = this.axis.OD.findObject("motorRatedCurrent");
            // If any of the three entries is missing from the object dictionary, the outputs keep
            // their previous values and nothing is reported.
            if (RatedSpeed != null && MotorRs != null && RatedCurrent != null)
            {
                // Each upload refreshes the entry from the drive before getValue. The casts expect
                // the value boxed as Single or UInt32; any other boxed type throws
                // InvalidCastException.
                axis.Handler.SDOUpload(RatedSpeed);
                Single nn = (Single)RatedSpeed.getValue();
                
                axis.Handler.SDOUpload(MotorRs);
                rs = (Single)MotorRs.getValue();
                
                axis.Handler.SDOUpload(RatedCurrent);
                
                In = (UInt32)RatedCurrent.getValue();

                if (Cooling == TypeCoolingEnum.ID_Standard)
                {
                    c = Bulk * 0.1f;
                    Rth1 = (float)(RTH / 5);
                    Rth2 = (float)(RTH - RTH / 5);
                }
                else
                {
                    // Other cooling: with RTH 0.5 and Bulk 10, c = 0.9, Rth1 = 0.5 / 1.2 ≈ 0.4167
                    // (1.25 after tripling), Rth2 ≈ 0.0833, Cth1 = 358.2.
                    c = Bulk * 0.09f;
                    Rth1 = (float)(RTH / 1.2f);
                    Rth2 = (float)(RTH - RTH / 1.2f);
                }
                Rth1 = (float)(Rth1 * 3);
                Cth1 = (float)c * Coeff_Cu;
                Cth2 = (float)((double)Bulk / 1.5 * Coeff_Fe);
                // Example: In = 3000 gives i = 3.0. With rs = 2, DeltaThetaMax = 105 and RTH =
                // 0.5, Pfen = 210 - 1.5 * 2 * 9 * 1.4046 ≈ 172.08.
                double i = In / 1000.0;
                Pfen = (float)(DeltaThetaMax / RTH - 1.5 * rs * Math.Pow(i, 2) * 1.4046);
            }
            
        }
        #endregion
        #region Command

        /// <summary>
        /// The single instance of the import from file command
        /// </summary>
        private DelegateCommand importFromFileCommand;

        /// <summary>
        /// Gets the command to import from CfgFile
        /// </summary>
        public ICommand ImportFromFileCommand
        {
            // The command is created on first access and then reused, so the view always binds to
            // the same instance.
            get
            {
                if (importFromFileCommand == null)
                {
                    importFromFileCommand = new DelegateCommand(ImportFromFileCommandExecuted, ImportFromFileCommandCanExecute);
                }
                return importFromFileCommand;
            }
        }


        /// <summary>
        /// Method to check whether the import from file command should be executable or not.
        /// </summary>
        /// <returns>True if the command is executable otherwise false</returns>
        private bool ImportFromFileCommandCanExecute()
        {
            // Import does not require OutPutNotEmpty, because importing is what fills the outputs.
            return !bwWriteParams.IsBusy && !this.bwReadFromCfgFile.IsBusy && !this.bwWriteToCfgFile.IsBusy;
        }

        /// <summary>
        /// Method to execute when the user wants to import the parameters from cfgfile.
        /// </summary>
        private void ImportFromFileCommandExecuted()
        {
            
            // Uses the WinForms file dialog and offers only .tmm files.
            System.Windows.Forms.OpenFileDialog myDialog = new System.Windows.Forms.OpenFileDialog();
            myDialog.Filter = "tmm Files (*.tmm)|*.tmm";
            if (myDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (myDialog.FileName != string.Empty)
                {
                    // The path must be stored before RunWorkerAsync, because DoWork reads it from
                    // the field on the worker thread.
                    FileToOpen = myDialog.FileName;
                    this.bwReadFromCfgFile.RunWorkerAsync();
                }
            }
        }
        /// <summary>
        /// The single instance of the export to file command
        /// </summary>
        private DelegateCommand exportToFileCommand;
        /// <summary>
        /// Gets the export to file command
        /// </summary>
        public ICommand ExportToFileCommand
        {
            get
            {
                if (exportToFileCommand == null)
                {
                    exportToFileCommand = new DelegateCommand(ExportToFileCommandExecuted, ExportToFileCommandCanExecute);
                }
                return exportToFileCommand;
            }
        }

        /// <summary>
        /// Method to check whether the export to file command should be executable or not.
        /// </summary>
        /// <returns>True if the command is executable otherwise false</returns>
        private bool ExportToFileCommandCanExecute()
        {
            // Export needs the outputs filled and no worker running.
            return OutPutNotEmpty() && !bwWriteParams.IsBusy && !this.bwReadFromCfgFile.IsBusy && !this.bwWriteToCfgFile.IsBusy;
        }

        /// <summary>
        /// Method to execute when the user wants to export the parameters to cfgfile.
        /// </summary>
        private void ExportToFileCommandExecuted()
        {
            System.Windows.Forms.SaveFileDialog myDialog = new System.Windows.Forms.SaveFileDialog();
            myDialog.Filter = "tmm Files (*.tmm)|*.tmm";
            myDialog.DefaultExt = "tmm";
            // With AddExtension and DefaultExt, a file name typed without an extension gets .tmm
            // added.
            myDialog.AddExtension = true;

            if (myDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (myDialog.FileName != string.Empty)
                {
                    FileToSave = myDialog.FileName;
                    this.bwWriteToCfgFile.RunWorkerAsync();
                }
            }
        }
        /// <summary>
        /// The single instance of the write parameters command
        /// </summary>
        private DelegateCommand writeParametersCommand;
        /// <summary>
        /// Gets the write parameters command
        /// </summary>
        public ICommand WriteParametersCommand
        {
            get
            {
                if (writeParametersCommand == null)
                {
                    writeParametersCommand = new DelegateCommand(WriteParametersCommandExecuted, WriteParametersCommandCanExecute);
                }
                return writeParametersCommand;
            }
        }

        /// <summary>
        /// Method to check whether the write parameters command should be executable or not.
        /// </summary>
        /// <returns>True if the command is executable otherwise false</returns>
        private bool WriteParametersCommandCanExecute()
        {
            // Writing to the drive has the same condition as export: outputs filled and all three
            // workers idle.
            return OutPutNotEmpty() && !bwWriteParams.IsBusy && !this.bwReadFromCfgFile.IsBusy && !this.bwWriteToCfgFile.IsBusy;
        }

        /// <summary>
        /// Method to execute when the user wants to write the parameters to the drive.
        /// </summary>
        private void WriteParametersCommandExecuted()
        {
            // The five SDO downloads run on the worker thread; the result is shown by
            // bwWriteParams_RunWorkerCompleted.
            bwWriteParams.RunWorkerAsync();
 
        }
        #endregion
    }
}
