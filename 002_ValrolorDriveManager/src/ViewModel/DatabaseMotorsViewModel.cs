/*
 * Builds the motor database browser from DBMotors.xml in the Version folder beside the executing
 * assembly. The constructor reads every Motor element once and keeps one placeholder motor per
 * distinct Family for the family list. Selecting a family rereads the file and rebuilds ListMotors
 * from every motor of that family, fully parsed. Selecting a motor turns its fields into named,
 * described Parameter rows for display, and clearing the selection empties those rows. OKCommand
 * is enabled only while a motor is selected.
 */
using log4net;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml;
using Xceed.Wpf.Toolkit;
using System.Windows.Input;
using File = System.IO.File;

namespace Valrolor.DriveManager.ViewModel
{
    class DatabaseMotorsViewModel : AbstractViewModel
    {
        /// <summary>
        /// One motor per distinct family, in order of first appearance, with only Family filled in.
        /// </summary>
        private List<motor> listFamily;
        /// <summary>
        /// Motors of the selected family, replaced as a whole on every family change.
        /// </summary>
        private List<motor> listMotors;
        private List<Parameter> listParameters;
        private motor familySelected;
        private motor motorSelected;

        private string filePath;

        private DelegateCommand okCommand;

        /// <summary>
        /// The directory and the file are checked separately, so each gets its own warning text;
        /// both dialogs are owned by the main window.
        /// </summary>
        public DatabaseMotorsViewModel()
        {
            listFamily = new List<motor>();
            var assemblyFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string directoryPath = assemblyFolder + Path.DirectorySeparatorChar + "Version";
            string databasePath = directoryPath + Path.DirectorySeparatorChar + "DBMotors.xml";

            if (!Directory.Exists(directoryPath))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowDBDirNotFoundText,UIStrings.DlgShowDBDirNotFoundTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (!File.Exists(databasePath))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowDBNotFoundText, UIStrings.DlgShowDBNotFoundTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(databasePath);
            XmlNodeList nodeList = doc.SelectNodes("//MotorList/Motor");
            foreach (XmlNode node in nodeList)
            {
                string Family = ((XmlElement)node).GetAttribute("Family");
                motor fm = new motor();
                fm.Family = Family;
                bool alreadyListed = false;

                // Deduplicates by exact, case-sensitive family string, using a linear scan of the
                // families kept so far. Example: Motor elements with families A, B, A, C give the
                // list A, B, C.
                foreach (motor f in listFamily)
                {
                    if (f.Family == Family)
                        alreadyListed = true;
                }

                if (!alreadyListed)
                    listFamily.Add(fm);
            }
        }

        /// <summary>
        /// Expects a non-null family. It rereads the file on each call, so edits to DBMotors.xml
        /// show up on the next family selection. It builds a new list instead of clearing the old
        /// one, so a holder of the previous list keeps it unchanged.
        /// </summary>
        private void CreateUpdatedMotorList(motor motor)
        {
            listMotors = new List<motor>();
            
            var assemblyFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string directoryPath = assemblyFolder + Path.DirectorySeparatorChar + "Version";
            string databasePath = directoryPath + Path.DirectorySeparatorChar + "DBMotors.xml";

            if (!Directory.Exists(directoryPath))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow,UIStrings.DlgShowDBDirNotFoundText,UIStrings.DlgShowDBDirNotFoundTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                OnPropertyChanged("ListMotors");
                return;
            }

            if (!File.Exists(databasePath))
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow,UIStrings.DlgShowDBNotFoundText,UIStrings.DlgShowDBNotFoundTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                OnPropertyChanged("ListMotors");
                return;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(databasePath);

            foreach (XmlElement node in doc.SelectNodes("//MotorList/Motor"))
            {
                // Exact, case-sensitive string match against the chosen family's name.
                if (node.GetAttribute("Family") == motor.Family)
                {
                    string Family = node.GetAttribute("Family");
                    string Id = node.GetAttribute("Id");
                    // The integer fields are parsed with the current culture, while the float
                    // fields use the invariant culture. A float such as 0.35 therefore reads the
                    // same under a comma-decimal locale. A missing or non-numeric attribute throws
                    // FormatException and a value above 65535 throws OverflowException, so one bad
                    // motor in the family stops the whole list from being built.
                    ushort PoliMotor = (ushort)Convert.ToUInt16(node.GetAttribute("PoliMotor"));
                    float Inductance = float.Parse(node.GetAttribute("Inductance"), NumberStyles.Float, CultureInfo.InvariantCulture);
                    float Resistance = float.Parse(node.GetAttribute("Resistance"), NumberStyles.Float, CultureInfo.InvariantCulture);
                    float Current = float.Parse(node.GetAttribute("MaximumCurrent"), NumberStyles.Float, CultureInfo.InvariantCulture);
                    ushort VBus = ushort.Parse(node.GetAttribute("VBus"));
                    float ThermalResistance = float.Parse(node.GetAttribute("ThermalResistance"), NumberStyles.Float, CultureInfo.InvariantCulture);
                    ushort RatedSpeed = (ushort)Convert.ToUInt16(node.GetAttribute("RatedSpeed"));
                    ushort MaximumSpeed = (ushort)Convert.ToUInt16(node.GetAttribute("MaximumSpeed"));
                    float RatedCurrent = float.Parse(node.GetAttribute("RatedCurrent"), NumberStyles.Float, CultureInfo.InvariantCulture);
                    // The Pfe attribute is stored as IronPowerLoss, and Rth1, Cth1, Rth2 and Cth2
                    // become the two MotorThermal resistance and capacitance pairs.
                    float IronPowerLoss = float.Parse(node.GetAttribute("Pfe"), NumberStyles.Float, CultureInfo.InvariantCulture);
                    float Rth1 = float.Parse(node.GetAttribute("Rth1"), NumberStyles.Float, CultureInfo.InvariantCulture);
                    float Cth1 = float.Parse(node.GetAttribute("Cth1"), NumberStyles.Float, CultureInfo.InvariantCulture);
                    float Rth2 = float.Parse(node.GetAttribute("Rth2"), NumberStyles.Float, CultureInfo.InvariantCulture);
                    float Cth2 = float.Parse(node.GetAttribute("Cth2"), NumberStyles.Float, CultureInfo.InvariantCulture);
                    float Kt = float.Parse(node.GetAttribute("Kt"), NumberStyles.Float, CultureInfo.InvariantCulture);
                    // Brake times are parsed as signed 16-bit values, in the range -32768 to
                    // 32767.
                    var BrakeOpeningTime = short.Parse(node.GetAttribute("OpeningTime"));
                    var BrakeClosingTime = short.Parse(node.GetAttribute("ClosingTime"));

                    motor motorToAdd = new motor();
                    motorToAdd.Family = Family;
                    motorToAdd.Id = Id;
                    motorToAdd.Inductance = Inductance;
                    motorToAdd.PoliMotor = PoliMotor;
                    motorToAdd.Resistance = Resistance;
                    motorToAdd.MaximumCurrent = Current;
                    motorToAdd.VBus = VBus;
                    motorToAdd.ThermalResistance = ThermalResistance;
                    motorToAdd.MaximumSpeed = MaximumSpeed;
                    motorToAdd.RatedSpeed = RatedSpeed;
                    motorToAdd.RatedCurrent = RatedCurrent;
                    motorToAdd.IronPowerLoss = IronPowerLoss;
                    motorToAdd.MotorThermalResistance1 = Rth1;
                    motorToAdd.MotorThermalCapacitance1 = Cth1;
                    motorToAdd.MotorThermalResistance2 = Rth2;
                    motorToAdd.MotorThermalCapacitance2 = Cth2;
                    motorToAdd.Kt = Kt;
                    motorToAdd.BrakeOpeningTime = BrakeOpeningTime;
                    motorToAdd.BrakeClosingTime = BrakeClosingTime;


                    listMotors.Add(motorToAdd);

                }
            }

            // The field was assigned directly, bypassing the ListMotors setter, so the change is
            // raised here.
            OnPropertyChanged("ListMotors");
        }

        /// <summary>
        /// Builds a fresh list of 19 rows, each with a localized name, the motor's raw value and a
        /// description. The row order, not the parse order, sets the display order, which puts Kt
        /// and the brake times ahead of the thermal data. Assigning through ListParameters raises
        /// the change so the view rebinds.
        /// </summary>
        private void displayParameters(motor motor)
        {
            List<Parameter> listParam = new List<Parameter>();
            listParam.Add(new Parameter { Name = UIStrings.nameFamily, Value = motor.Family, Description = UIStrings.descrFamily });
            listParam.Add(new Parameter { Name = UIStrings.nameID, Value = motor.Id, Description = UIStrings.descrID });
            listParam.Add(new Parameter { Name = UIStrings.namePoliMotor, Value = motor.PoliMotor, Description = UIStrings.descrPoliMotor });
            listParam.Add(new Parameter { Name = UIStrings.nameInductance, Value = motor.Inductance, Description = UIStrings.descrInductance });
            listParam.Add(new Parameter { Name = UIStrings.nameResistance, Value = motor.Resistance, Description = UIStrings.descrResistance });
            listParam.Add(new Parameter { Name = UIStrings.nameMaximumCurrent, Value = motor.MaximumCurrent, Description = UIStrings.descrMaximumCurrent });
            listParam.Add(new Parameter { Name = UIStrings.nameVBus, Value = motor.VBus, Description = UIStrings.descrVBus });
            listParam.Add(new Parameter { Name = UIStrings.nameKt, Value = motor.Kt, Description = UIStrings.descrKt });
            listParam.Add(new Parameter { Name = UIStrings.nameBrakeOpeningTime, Value = motor.BrakeOpeningTime, Description = UIStrings.descrBrakeOpeningTime });
            listParam.Add(new Parameter { Name = UIStrings.nameBrakeClosingTime, Value = motor.BrakeClosingTime, Description = UIStrings.descrBrakeClosingTime }); 
            listParam.Add(new Parameter { Name = UIStrings.nameThermalResistance, Value = motor.ThermalResistance, Description = UIStrings.descrThermalResistance });
            listParam.Add(new Parameter { Name = UIStrings.nameMaximumSpeed, Value = motor.MaximumSpeed, Description = UIStrings.descrMaximumSpeed });
            listParam.Add(new Parameter { Name = UIStrings.nameRatedSpeed, Value = motor.RatedSpeed, Description = UIStrings.descrRatedSpeed });
            listParam.Add(new Parameter { Name = UIStrings.nameNominalCurrent, Value = motor.RatedCurrent, Description = UIStrings.descrNominalCurrent });
            listParam.Add(new Parameter { Name = UIStrings.nameIronPowerLoss, Value = motor.IronPowerLoss, Description = UIStrings.descrIronPowerLoss });
            listParam.Add(new Parameter { Name = UIStrings.nameMotorThermalResistance1, Value = motor.MotorThermalResistance1, Description = UIStrings.descrMotorThermalResistance1 });
            listParam.Add(new Parameter { Name = UIStrings.nameMotorThermalCapacitance1, Value = motor.MotorThermalCapacitance1, Description = UIStrings.descrMotorThermalcapacitance1 }); 
            listParam.Add(new Parameter { Name = UIStrings.nameMotorThermalResistance2, Value = motor.MotorThermalResistance2, Description = UIStrings.descrMotorThermalResistance2 });
            listParam.Add(new Parameter { Name = UIStrings.nameMotorThermalCapacitance2, Value = motor.MotorThermalCapacitance2, Description = UIStrings.descrMotorThermalcapacitance2 });
            
            ListParameters = listParam;
        }

        #region Binded Properties

        public List<motor>  ListFamily
        {
            get { return listFamily; }

            set
            {
                listFamily = value;
                OnPropertyChanged("ListFamily");
            }
        }

        public List<motor> ListMotors
        {
            get { return listMotors; }

            set
            {
                listMotors = value;
                OnPropertyChanged("ListMotors");
            }
        }

        public List<Parameter> ListParameters
        {
            get { return listParameters; }
            set
            {
                listParameters = value;
                OnPropertyChanged("ListParameters");
            }
        }

        /// <summary>
        /// Setting a family immediately rebuilds ListMotors; this setter leaves MotorSelected and
        /// its parameter rows as they were.
        /// </summary>
        public motor FamilySelected
        {
            get { return familySelected; }
            set
            {
                familySelected = value;
                CreateUpdatedMotorList(familySelected);
                OnPropertyChanged("FamilySelected");
            }
        }

        public motor MotorSelected
        {
            get { return motorSelected; }
            set
            {
                motorSelected = value;
                // A null selection clears the parameter rows instead of building them.
                if (motorSelected != null)
                {
                    displayParameters(motorSelected);
                }
                else
                {
                    ListParameters = null;
                }
                OnPropertyChanged("MotorSelected");
            }
        }

        public string FilePath
        {
            get { return filePath; }
            set
            {
               filePath = value;
               OnPropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards, with OKCanExecute as its enable check.
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                    okCommand = new DelegateCommand(OKExecuted, OKCanExecute);
                return okCommand;
            }
        }

        private bool OKCanExecute()
        {
            // OK is enabled only while a motor is selected.
            if (motorSelected == null)
            {
                return false;
            }
            return true;
        }

        private void OKExecuted()
        {
           
        }

        #endregion

    }
}
