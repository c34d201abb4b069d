/*
 * Represents one drive axis on a CANopen communication node and classifies its firmware from the
 * object dictionary. The constructor stores the dictionary, SDO handler and basic object list,
 * then IdentifyConfiguration reads the firmware string to fill SWVersion, DriveVersion and
 * IsSlave. Each fully constructed axis takes the next value of a counter shared by all instances.
 * AxisName raises PropertyChanged so that bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Valrolor.IO.CANopen;
using Valrolor.Parser;

namespace BootLoaderEtherCAT.Model
{
    public class DriveAxis : INotifyPropertyChanged
    {
        public bool IsSlave { get; set; }
        public bool IsDisabled { get; set; }
        /// <summary>
        /// Shared by all instances. Each full constructor increments it, so the first axis gets
        /// counter "1" and the second "2".
        /// </summary>
        private static int axisCount;
        private ObjectDictionary od;
        private ObjectDictionary masterOD;
        private SDOhandler sdoHandler;
        private SoftwareVersion softwareVersion;
        private CommunicationNode parentNode;
        private LinkedList<BasicObject> basicObjectList;

        public SoftwareVersion SWVersion
        {
            get { return this.softwareVersion; }
            set { this.softwareVersion = value; }
        } 
     
        public SDOhandler Handler
        {
            get { return this.sdoHandler; }
        }

        private string axisName = string.Empty;

        /// <summary>
        /// Leaves every reference field null, including AxisCounter, and skips configuration
        /// detection.
        /// </summary>
        public DriveAxis() { }   

        /* Standard constructor for Drive Axis class. Need Od, SDO handler, and reference to master OD to initialize*/
        public DriveAxis(ObjectDictionary od_arg, LinkedList<BasicObject> basicObjectList, SDOhandler handler, ObjectDictionary masterOD, CommunicationNode parent)
        {
            this.IsDisabled = false;
            // The increment happens inside the argument, so the stored string is the new count
            // rather than the old one.
            this.axisCounter = System.Convert.ToString(axisCount = axisCount + 1);
            this.od = od_arg;
            this.sdoHandler = handler;
            this.basicObjectList = basicObjectList;
            // Runs only after od is assigned, because detection reads the dictionary; moving it
            // above that assignment would dereference null.
            this.IdentifyConfiguration();
            this.masterOD = masterOD;
            this.parentNode = parent;

        }

        public DriveVersionEnum DriveVersion { get; set; }

        public ProtocolConfigurationEnum DriveComm { get; set; }

        /*Finds version of application and configuration number */
        private void IdentifyConfiguration()
        {
            /* setting default values */
            this.softwareVersion = new SoftwareVersion();

            /* If OD is not null check its value and save in two variables */
            if (this.od.findObject("mansfwver") != null)
            {
                string tmpStr = (string)this.od.findObject("mansfwver").getValue();

                // Every later Contains test relies on the text being lowercase.
                tmpStr = tmpStr.ToLower();

                // Takes the first dotted number triple in the string. For example,
                // "ds2020_ecat_1.12.3rc" yields "1.12.3", parsed into 1, 12 and 3. Without a match
                // the version stays 0.0.0, and a part above 65535 makes UInt16.Parse throw
                // OverflowException.
                Regex versionRegex = new Regex("[0-9]+[.][0-9]+[.][0-9]+");
                string bestMatch = versionRegex.Match(tmpStr).Value;
                if (bestMatch.Length > 0)
                {
                    int firstDot = bestMatch.IndexOf('.');
                    int secondDot = bestMatch.IndexOf('.', firstDot + 1);

                    softwareVersion.MajorVersion = System.UInt16.Parse(bestMatch.Substring(0, firstDot));
                    softwareVersion.MinorVersion = System.UInt16.Parse(bestMatch.Substring(firstDot + 1, secondDot - firstDot - 1));
                    softwareVersion.Revision = System.UInt16.Parse(bestMatch.Substring(secondDot + 1));
                }

                // DriveVersion is assigned only when a family tag matches; otherwise it keeps its
                // enum default. For dw2020 strings the gen/mot test runs last, so it wins when
                // both kinds of tag appear.
                if (tmpStr.Contains("ds2020_") || tmpStr.Contains("dr2020_") || tmpStr.Contains("dm2020_") || tmpStr.Contains("di2020_"))
                    DriveVersion = DriveVersionEnum.STD;

                if (tmpStr.Contains("dw2020_"))
                {
                    if (tmpStr.Contains("grid") || tmpStr.Contains("afe"))
                        DriveVersion = DriveVersionEnum.WIND_GRID;
                }

                if (tmpStr.Contains("dw2020_"))
                {
                    if (tmpStr.Contains("gen") || tmpStr.Contains("mot"))
                        DriveVersion = DriveVersionEnum.WIND_GEN;
                }

                // Any "rc" anywhere in the lowercased string marks a release candidate.
                if (tmpStr.Contains("rc"))
                    softwareVersion.ReleaseCandidate = true;

                // Any matching branch below overwrites POWER_SUPPLY, so it survives only when none
                // of them match.
                if (tmpStr.Contains("psu"))
                    softwareVersion.Configuration = SoftwareConfiguration.POWER_SUPPLY;

                // The first matching tag in this chain decides Configuration and returns. Within a
                // family "can" is tested before "ecat", and with neither the protocol is NONE.
                if (tmpStr.Contains("ds2020_"))
                {
                    if (tmpStr.Contains("can"))
                    {
                        softwareVersion.Configuration = SoftwareConfiguration.DS2020;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.CAN;
                    }
                    else if (tmpStr.Contains("ecat"))
                    {
                        softwareVersion.Configuration = SoftwareConfiguration.DS2020;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                    }
                    else {
                        softwareVersion.Configuration = SoftwareConfiguration.DS2020;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.NONE;
                    }

                    this.IsSlave = false;
                    return;
                }
                else if (tmpStr.Contains("dr2020_"))
                {
                    if (tmpStr.Contains("can"))
                    {
                        softwareVersion.Configuration = SoftwareConfiguration.DR2020;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.CAN;
                    }
                    else if (tmpStr.Contains("ecat"))
                    {
                        softwareVersion.Configuration = SoftwareConfiguration.DR2020;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                    }
                    else {
                        softwareVersion.Configuration = SoftwareConfiguration.DR2020;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.NONE;
                    }

                    this.IsSlave = false;
                    return;
                }
                else if (tmpStr.Contains("di2020_"))
                {
                    if (tmpStr.Contains("can"))
                    {
                        softwareVersion.Configuration = SoftwareConfiguration.DI2020;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.CAN;
                    }
                    else if (tmpStr.Contains("ecat"))
                    {
                        softwareVersion.Configuration = SoftwareConfiguration.DI2020;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                    }
                    else {
                        softwareVersion.Configuration = SoftwareConfiguration.DI2020;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.NONE;
                    }

                    this.IsSlave = false;
                    return;
                }
                else if (tmpStr.Contains("sa"))
                {
                    if (tmpStr.Contains("can"))
                    {
                        softwareVersion.Configuration = SoftwareConfiguration.CAN_SINGLE_AXIS;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.CAN;
                    }
                    else
                    {
                        softwareVersion.Configuration = SoftwareConfiguration.ECAT_SINGLE_AXIS;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                    }

                    this.IsSlave = false;
                    return;

                }
                else if (tmpStr.Contains("dam"))
                {
                    if (tmpStr.Contains("can"))
                    {
                        softwareVersion.Configuration = SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.CAN;
                    }
                    else
                    {
                        softwareVersion.Configuration = SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                    }
                    this.IsSlave = false;
                    return;
                }
                else if (tmpStr.Contains("das"))
                {
                    if (tmpStr.Contains("can"))
                    {
                        softwareVersion.Configuration = SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.CAN;
                    }
                    else
                    {
                        softwareVersion.Configuration = SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE;
                        softwareVersion.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                    }

                    // Only the double-axis slave branch marks the axis as a slave. If no branch
                    // matches, IsSlave keeps its default of false.
                    this.IsSlave = true;

                    return;
                }
            }
            else
            {
                // Without the firmware object, the axis is treated as a slave of unknown
                // configuration.
                softwareVersion.Configuration = SoftwareConfiguration.UNKNOWN;
                this.IsSlave = true;
            }
        }

        /*Getter methods */
        public CommunicationNode ParentNode
        {
            get { return this.parentNode; }
        }

        public ObjectDictionary OD
        {
            get { return this.od; }
        }

        public LinkedList<BasicObject> BasicOL
        {
            get {return this.basicObjectList;}
        }

        public string AxisName
        {
            get { return this.axisName; }
            set { axisName = value; OnPropertyChanged("AxisName"); }
        }

        /// <summary>
        /// Fixed at construction from the shared counter.
        /// </summary>
        private readonly string axisCounter;
        
        public string AxisCounter
        {    
            get {  return this.axisCounter;}
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            // The null test avoids invoking the event when no handler is subscribed.
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
