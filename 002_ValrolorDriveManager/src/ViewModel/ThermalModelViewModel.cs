/*
 * Derives a thermal model for the axis's motor and lets the user save it to a file, load it from
 * one, or download it to the drive. Four inputs feed the calculation: RTH, Bulk, DeltaThetaMax and
 * Cooling. Calculate also reads three values back from the drive. Each input setter runs Calculate
 * after InputNotEmpty, and Calculate overwrites Rth1, Rth2, Cth1, Cth2 and Pfen, whose setters
 * notify their bindings. Each command starts one of three BackgroundWorkers. Each worker's DoWork
 * leaves a text, title and icon in shared fields, and its completion handler shows them in a
 * dialog and clears them. Each command's can-execute check is false while any worker is busy, so
 * only one run fills those fields at a time.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Windows.Input;

using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.Model;
using Valrolor.IO.CANopen;
using System.IO;
using Forms = System.Windows.Forms;
using System.Xml;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;


namespace Valrolor.DriveManager.ViewModel
{
    class ThermalModelViewModel : AbstractViewModel
    {
        /// <summary>
        /// The handler on this axis does every SDO transfer: the uploads in Calculate and the
        /// downloads in bwWriteParams_DoWork.
        /// </summary>
        private DriveAxis axis;
        private IAxisDataService axisDataService;

        /// <summary>
        /// Result of the last worker run. Each DoWork sets MessageType, Message and Title together.
        /// Each completion handler shows a dialog only when both texts are non-empty, and then
        /// resets the texts.
        /// </summary>
        private MessageBoxImage MessageType;         //what kind of image represent the kind event
        private string Message        = string.Empty;//Message to write on the pop up
        private string Title          = string.Empty;//Title to write on the pop up

        /// <summary>
        /// Set from the file dialog on the UI thread before the worker starts, because the worker
        /// takes the path from these fields and not from an argument.
        /// </summary>
        private string FileToOpen     = string.Empty;//name of the file opened 
        private string FileToSave     = string.Empty;//name of the file saved  

        private BackgroundWorker bwReadFromCfgFile = new BackgroundWorker();//background worker responsible to read data from a configuration Files
        private BackgroundWorker bwWriteToCfgFile  = new BackgroundWorker();//background worker responsible to write configuration files
        private BackgroundWorker bwWriteParams     = new BackgroundWorker();// background worker responsible to write all data from edit box to the drive

        /// <summary>
        /// rth, deltaThetaMax, bulk and cooling are the model inputs. rth1, rth2, cth1, cth2 and
        /// pfen are the outputs that Calculate overwrites and that the file and drive paths carry.
        /// </summary>
        private float    rth;
        private float    rth1;
        private float    rth2;
        private float    cth1;
        private float    cth2;
        private float    pfen;
        /// <summary>
        /// Starts at 105 until the user changes it; it is the numerator of the first Pfen term.
        /// </summary>
        private short    deltaThetaMax = 105;
        private short    bulk;
        
        private TypeCoolingEnum cooling;

        private DelegateCommand importFromFileCommand;
        private DelegateCommand exportToFileCommand;
        private DelegateCommand writeParametersCommand;

        /// <summary>
        /// Multipliers in Calculate: Coeff_Cu scales the bulk share into Cth1, and Coeff_Fe scales
        /// Bulk / 1.5 into Cth2.
        /// </summary>
        private const short Coeff_Cu = 398;// copper coefficient
        private const short Coeff_Fe = 496;// iron coefficient


        /// <summary>
        /// Points the resolved axis data service at this axis before the properties are registered.
        /// It then wires each worker to its own DoWork and completion handler once; the same
        /// workers are reused for every later run.
        /// </summary>
        public ThermalModelViewModel(DriveAxis axis)
        {
            this.axis = axis;
            axisDataService = ServiceLocator.Resolve<IAxisDataService>();
            axisDataService.Axis = axis;

            // Each pair links a property name to an object-dictionary entry name. The entry names
            // are the ones Calculate and bwWriteParams_DoWork look up with findObject.
            AddProperty("RatedSpeed",       "motorRatedSpeed");            
            AddProperty("MotorResistance",  "motorResistance");            
            AddProperty("RatedCurrent",     "motorRatedCurrent");           
            AddProperty("Rth1",             "Res_th[0]");                  
            AddProperty("Cth1",             "Cap_th[0]");                  
            AddProperty("Rth2",             "Res_th[1]");                  
            AddProperty("Cth2",             "Cap_th[1]");                  
            AddProperty("Pfen",             "Pfen");                       
                                                                          
            bwReadFromCfgFile.DoWork               += bwReadFromCfgFile_DoWork;
            bwReadFromCfgFile.RunWorkerCompleted   += bwReadFromCfgFile_RunWorkerCompleted;

            bwWriteToCfgFile.DoWork                += bwWriteToCfgFile_DoWork;
            bwWriteToCfgFile.RunWorkerCompleted    += bwWriteToCfgFile_RunWorkerCompleted;

            bwWriteParams.DoWork                   += bwWriteParams_DoWork;
            bwWriteParams.RunWorkerCompleted       += bwWriteParams_RunWorkerCompleted;
           
        }
       
        /// <summary>
        /// Runs after DoWork returns, so the fields it set are final here. The dialog is owned by
        /// the main window. Clearing the texts means a later run that sets none of them shows no
        /// dialog.
        /// </summary>
        private void bwReadFromCfgFile_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Message != string.Empty && Title != string.Empty)
            {
                MessageBox.Show(Application.Current.MainWindow, Message, Title, MessageBoxButton.OK, MessageType);
                Message = Title = string.Empty;
            }

        }

        /// <summary>
        /// Same show-and-clear step as the read handler, for the result of the export.
        /// </summary>
        private void bwWriteToCfgFile_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Message != string.Empty && Title != string.Empty)
            {
                MessageBox.Show(Application.Current.MainWindow, Message, Title, MessageBoxButton.OK, MessageType);
                Message = Title = string.Empty;
            }
        }

        /// <summary>
        /// Same show-and-clear step, for the result of the drive download.
        /// </summary>
        private void bwWriteParams_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Message != string.Empty && Title != string.Empty)
            {
                MessageBox.Show(Application.Current.MainWindow, Message, Title, MessageBoxButton.OK, MessageType);
                Message = Title = string.Empty;
            }
        }

        /// <summary>
        /// Downloads the five outputs in the order Rth1, Rth2, Cth1, Cth2, Pfen, using the property
        /// values as they are when the worker runs, not when the command fired.
        /// </summary>
        private void bwWriteParams_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ODEntry Entry_Rth1 = axis.OD.findObject("Res_th[0]");
                ODEntry Entry_Rth2 = axis.OD.findObject("Res_th[1]");                                        
                ODEntry Entry_Cth1 = axis.OD.findObject("Cap_th[0]");
                ODEntry Entry_Cth2 = axis.OD.findObject("Cap_th[1]");
                ODEntry Entry_PFen = axis.OD.findObject("Pfen");  
                

                // An IOException from any download skips the ones after it. Those before it have
                // already been sent, and the error texts replace the success texts.
                axis.Handler.SDODownload(Entry_Rth1, Rth1);
                axis.Handler.SDODownload(Entry_Rth2, Rth2);
                axis.Handler.SDODownload(Entry_Cth1, Cth1);
                axis.Handler.SDODownload(Entry_Cth2, Cth2);
                axis.Handler.SDODownload(Entry_PFen, Pfen);                

                // Reached only when all five downloads return without an exception.
                Message = UIStrings.DlgShowParametersStoredText;
                Title = UIStrings.DlgShowInformationTitle;
                MessageType = MessageBoxImage.Information;
            }
            catch (IOException)
            {
                Message = UIStrings.DlgShowParametersNotStoredText;
                Title = UIStrings.DlgError;
                MessageType = MessageBoxImage.Hand;
            }
        }

        /// <summary>
        /// Builds a document with a declaration and a ThermalModelConfiguration root holding five
        /// elements, each carrying its number in a Value attribute, and saves it to FileToSave.
        /// </summary>
        private void bwWriteToCfgFile_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlNode docNode = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                doc.AppendChild(docNode);

                //Creating document with its root
                XmlElement Root = doc.CreateElement("ThermalModelConfiguration");
                doc.AppendChild(Root);

                //Creating 1st node in root
                XmlElement Rth1 = doc.CreateElement("Rth1");
                XmlAttribute Attrib_Rth1 = doc.CreateAttribute("Value");
                // Convert.ToString formats the float with the current culture's separators, and
                // the import parses with Convert.ToSingle under the current culture as well.
                Attrib_Rth1.Value = Convert.ToString(this.Rth1);
                Rth1.Attributes.Append(Attrib_Rth1);

                //Creating 2nd node in root
                XmlElement Rth2 = doc.CreateElement("Rth2");
                XmlAttribute Attrib_Rth2 = doc.CreateAttribute("Value");
                Attrib_Rth2.Value = Convert.ToString(this.Rth2);
                Rth2.Attributes.Append(Attrib_Rth2);

                //Creating 3rd node in root
                XmlElement Cth1 = doc.CreateElement("Cth1");
                XmlAttribute Attrib_Cth1 = doc.CreateAttribute("Value");
                Attrib_Cth1.Value = Convert.ToString(this.Cth1);
                Cth1.Attributes.Append(Attrib_Cth1);

                //Creating 4th node in root
                XmlElement Cth2 = doc.CreateElement("Cth2");
                XmlAttribute Attrib_Cth2 = doc.CreateAttribute("Value");
                Attrib_Cth2.Value = Convert.ToString(this.Cth2);
                Cth2.Attributes.Append(Attrib_Cth2);

                //Creating 5th node in root
                XmlElement Pfen = doc.CreateElement("Pfen");
                XmlAttribute Attrib_PFen = doc.CreateAttribute("Value");
                Attrib_PFen.Value = Convert.ToString(this.Pfen);
                Pfen.Attributes.Append(Attrib_PFen);                     

                // The append order fixes the child positions 0 to 4 as Rth1, Rth2, Cth1, Cth2,
                // Pfen. bwReadFromCfgFile_DoWork reads them by index, not by name, so reordering
                // here changes what a later import assigns.
                doc.SelectSingleNode("//ThermalModelConfiguration")
                   .AppendChild(Rth1);
                doc.SelectSingleNode("//ThermalModelConfiguration")
                   .AppendChild(Rth2);
                doc.SelectSingleNode("//ThermalModelConfiguration")
                   .AppendChild(Cth1);
                doc.SelectSingleNode("//ThermalModelConfiguration")
                   .AppendChild(Cth2);
                doc.SelectSingleNode("//ThermalModelConfiguration")
                   .AppendChild(Pfen);               

                // Save replaces any existing file at that path. An exception raised here
                // switches to the not-exported texts.
                doc.Save(FileToSave);

                Message = UIStrings.DlgShowFileExportedSuccesfully;
                Title = UIStrings.DlgShowInformationTitle;
                MessageType = MessageBoxImage.Information;
            }
            catch (Exception)
            {
                Message = UIStrings.DlgShowFileNotExported;
                Title = UIStrings.DlgError;
                MessageType = MessageBoxImage.Hand;
            }
        }

        /// <summary>
        /// Loads FileToOpen and copies the Value attributes of the first five children of the first
        /// ThermalModelConfiguration element into the outputs.
        /// </summary>
        private void bwReadFromCfgFile_DoWork(object sender, DoWorkEventArgs e)
        {

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(FileToOpen);
                XmlNodeList XNode = doc.SelectNodes("//ThermalModelConfiguration");
                // Children are taken by position, so the element order in the file decides which
                // output gets which number. Assigning through the properties notifies the
                // bindings. Calculate is not run, so the loaded values stay as read.
                float newRth1 = Convert.ToSingle(XNode[0].ChildNodes[0].Attributes["Value"].Value);
                float newRth2 = Convert.ToSingle(XNode[0].ChildNodes[1].Attributes["Value"].Value);
                float newCth1 = Convert.ToSingle(XNode[0].ChildNodes[2].Attributes["Value"].Value);
                float newCth2 = Convert.ToSingle(XNode[0].ChildNodes[3].Attributes["Value"].Value);
                float newPfen = Convert.ToSingle(XNode[0].ChildNodes[4].Attributes["Value"].Value);
                Rth1 = newRth1;
                Rth2 = newRth2;
                Cth1 = newCth1;
                Cth2 = newCth2;
                Pfen = newPfen;


                Message = UIStrings.DlgShowFileLoaded;
                Title = UIStrings.DlgShowInformationTitle;
                MessageType = MessageBoxImage.Information;
            }
            catch (Exception)
            {
                Message = UIStrings.DlgShowFileNotLoaded;
                Title = UIStrings.DlgError;
                MessageType = MessageBoxImage.Hand;
            }
        }       

        /// <summary>
        /// Starts from true and clears it if any of the five outputs converts to null or empty
        /// text. A float converts to text such as "0" even when it is zero, so an output never set
        /// still counts as present.
        /// </summary>
        private Boolean OutPutNotEmpty()
        {
            Boolean isNotEmpty = true;

            if (string.IsNullOrEmpty(Convert.ToString(Rth1)))
                isNotEmpty = false;            

            if (string.IsNullOrEmpty(Convert.ToString(Rth2)))
                isNotEmpty = false;
            
            if (string.IsNullOrEmpty(Convert.ToString(Cth1)))
                isNotEmpty = false;
            
            if (string.IsNullOrEmpty(Convert.ToString(Cth2)))
                isNotEmpty = false;
            
            if (string.IsNullOrEmpty(Convert.ToString(Pfen)))
                isNotEmpty = false;                       
           

            return isNotEmpty;
        }

        /// <summary>
        /// Same test over RTH, Bulk and DeltaThetaMax; Cooling is not checked. Short and float
        /// values always convert to non-empty text, so each setter that calls this goes on to
        /// Calculate.
        /// </summary>
        private Boolean InputNotEmpty()
        {
            Boolean isNotEmpty = true;

            if (string.IsNullOrEmpty(Convert.ToString(RTH)))
                isNotEmpty = false;

            if (string.IsNullOrEmpty(Convert.ToString(Bulk)))
                isNotEmpty = false;

            if (string.IsNullOrEmpty(Convert.ToString(DeltaThetaMax)))
                isNotEmpty = false;

            if (string.IsNullOrEmpty(Convert.ToString(RTH)))
                isNotEmpty = false;

            return isNotEmpty;
        }
        /// <summary>
        /// Total thermal resistance input. Setting it recalculates, so Rth1, Rth2, Cth1, Cth2 and
        /// Pfen all change together whenever the three drive entries exist.
        /// </summary>
        public float RTH
        {
            get
            {
                return rth;
            }

            set
            {
                rth = value;
                OnPropertyChanged("RTH");
                if( InputNotEmpty() == true)
                {
                    Calculate();
                }

            }
        }
        /// <summary>
        /// The output setters only store and notify, without recalculating. A value that was typed
        /// in, loaded from a file or computed is exported or downloaded as it stands.
        /// </summary>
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
        /// Used only in the Pfen term, yet a change reruns the whole Calculate, so every output is
        /// rewritten.
        /// </summary>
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
                if (InputNotEmpty() == true)
                {
                    Calculate();
                }
            }
        }
        /// <summary>
        /// Feeds both capacities. For example, Bulk 20 under AIR gives a bulk share of 2.0, so Cth1
        /// = 2.0 × 398 = 796 and Cth2 = 20 / 1.5 × 496 ≈ 6613.3.
        /// </summary>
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
                if (InputNotEmpty() == true)
                {
                    Calculate();
                }
            }
        }
        /// <summary>
        /// Only AIR takes the one-fifth split in Calculate; every other enum value takes the 1 /
        /// 1.2 branch.
        /// </summary>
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
                if (InputNotEmpty() == true)
                {
                    Calculate();
                }
            }
        }

        /// <summary>
        /// Uploads rated speed, winding resistance and rated current from the drive. It then splits
        /// RTH into Rth1 and Rth2, derives both capacities from Bulk, and derives Pfen from
        /// DeltaThetaMax, RTH and the copper term at rated current. If any of the three entries is
        /// missing from the object dictionary, nothing is changed. The uploads run on the thread of
        /// whichever setter called it.
        /// </summary>
        private void Calculate()
        {
            float RTh_bulk = 0;
            float RTh_Cu = 0;
            uint NominalCurrentValue = 0;              //In mA
            ODEntry EntryRatedSpeed = axis.OD.findObject("motorRatedSpeed");
            ODEntry EntryMotorResistance = axis.OD.findObject("motorResistance");
            ODEntry EntryNominalCurrentValue = axis.OD.findObject("motorRatedCurrent");

            if (EntryRatedSpeed != null && EntryMotorResistance != null && EntryNominalCurrentValue != null)
            {
                axis.Handler.SDOUpload(EntryRatedSpeed);
                float rpm = (float)EntryRatedSpeed.getValue();

                axis.Handler.SDOUpload(EntryMotorResistance);
                RTh_Cu = (float)EntryMotorResistance.getValue();

                axis.Handler.SDOUpload(EntryNominalCurrentValue);
                NominalCurrentValue = (uint)EntryNominalCurrentValue.getValue();

                // AIR example with RTH 0.5: Rth1 = 0.1 and Rth2 = 0.4 before the multiply below.
                // Other cooling with RTH 0.6: Rth1 = 0.5 and Rth2 ≈ 0.1.
                if(Cooling == TypeCoolingEnum.Air)
                {
                    RTh_bulk = Bulk * 0.1f;
                    Rth1 = (RTH / 5);
                    Rth2 = RTH - (RTH / 5); 
                }
                else
                {
                    RTh_bulk = Bulk * 0.09f;
                    Rth1 = (RTH / 1.2f);
                    Rth2 = RTH - (RTH / 1.2f);
                }

                // Rth2 was already computed from the untripled value, so this multiply affects
                // Rth1 only. In the AIR example Rth1 becomes 0.3 and Rth2 stays 0.4.
                Rth1 = Rth1 * 3;
                Cth1 = (float)(RTh_bulk * Coeff_Cu);
                Cth2 = (float)((Bulk / 1.5) * Coeff_Fe);
                // Milliamps become amps with the fraction kept: 3500 mA becomes 3.5.
                double temp_NominalCurrentValue = NominalCurrentValue / 1000.0;
                // With DeltaThetaMax 105, RTH 0.5, resistance 2 and 3 A: 105 / 0.5 = 210, minus
                // 1.5 × 2 × 9 × 1.4046 = 37.92, giving Pfen ≈ 172.08. The first division is done
                // in float, so RTH 0 gives an infinite term rather than an exception.
                Pfen = (float)((DeltaThetaMax / RTH) - (1.5 * RTh_Cu *( Math.Pow(temp_NominalCurrentValue, 2)) * 1.4046));
            }
        }

        /// <summary>
        /// Created on first read and then reused, so every binding gets the same command instance.
        /// </summary>
        public ICommand ImportFromFileCommand
        {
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
        /// False while any worker runs. Starting a BackgroundWorker that is still busy throws, and
        /// all three workers write the same message fields.
        /// </summary>
        private Boolean ImportFromFileCommandCanExecute()
        {
            return !(bwWriteParams.IsBusy || bwReadFromCfgFile.IsBusy || bwWriteToCfgFile.IsBusy);
        }
        /// <summary>
        /// Opens a Windows Forms dialog limited to .tmm files; a cancelled dialog or an empty name
        /// starts nothing.
        /// </summary>
        private void ImportFromFileCommandExecuted()
        {
            Forms.OpenFileDialog openFileDlg = new Forms.OpenFileDialog();

            openFileDlg.Filter = "tmm Files (*.tmm)|*.tmm";
            if (openFileDlg.ShowDialog() == Forms.DialogResult.OK &&
                openFileDlg.FileName != string.Empty)
            {
                FileToOpen = openFileDlg.FileName;

                bwReadFromCfgFile.RunWorkerAsync();
            }
        }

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
        /// Adds the OutPutNotEmpty test to the same busy check.
        /// </summary>
        private Boolean ExportToFileCommandCanExecute()
        {
            return OutPutNotEmpty() && !(bwWriteParams.IsBusy || bwReadFromCfgFile.IsBusy || bwWriteToCfgFile.IsBusy);
        }
        /// <summary>
        /// With AddExtension and DefaultExt set, a name typed without an extension is saved with
        /// .tmm appended.
        /// </summary>
        private void ExportToFileCommandExecuted()
        {
            Forms.SaveFileDialog saveFileDlg = new Forms.SaveFileDialog();

            saveFileDlg.Filter = "tmm Files (*.tmm)|*.tmm";
            saveFileDlg.DefaultExt = "tmm";
            saveFileDlg.AddExtension = true;
            if (saveFileDlg.ShowDialog() == Forms.DialogResult.OK &&
                saveFileDlg.FileName != string.Empty)
            {
                FileToSave = saveFileDlg.FileName;

                bwWriteToCfgFile.RunWorkerAsync();
            }
        }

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
        private Boolean WriteParametersCommandCanExecute()
        {
            return OutPutNotEmpty() && !(bwWriteParams.IsBusy || bwReadFromCfgFile.IsBusy || bwWriteToCfgFile.IsBusy);
           
        }
        /// <summary>
        /// Starts the download without a confirmation step; the worker reads the output properties
        /// only once it runs.
        /// </summary>
        private void WriteParametersCommandExecuted()
        {
           bwWriteParams.RunWorkerAsync();
        }
    }
}
