using System;
using System.Collections.Generic;
using System.ComponentModel;
using log4net;
using Valrolor.DriveManager.ViewModel;
using Valrolor.IO.CANopen;
using Valrolor.Parser;

namespace Valrolor.DriveManager.Model
{
    /// <summary>
    /// One axis of a drive: its object dictionary, the SDO handler of its node and what the
    /// program learns about it (software version from the "mansfwver" object, kind of axis, the
    /// view models open on it). 004 keeps its own DriveAxis (BootLoaderEtherCAT.Model) built the
    /// same way; each program builds one.
    /// </summary>
    public class DriveAxis : INotifyPropertyChanged
    {
        public enum AxisType
        {
            SINGLE,
            MASTER,
            SLAVE_TROUGH_MASTER,
            GRID_TROUGH_MASTER
        }

        private static int axisCount;
        private readonly ObjectDictionary od;
        private readonly ObjectDictionary masterOD;
        private readonly SDOhandler sdoHandler;
        private readonly CommunicationNode parentNode;
        private readonly LinkedList<BasicObject> basicObjectList;
        private readonly string axisCounter;
        private string axisName = string.Empty;

        public DriveAxis(ObjectDictionary od_arg, LinkedList<BasicObject> basicObjectList) : this(od_arg, basicObjectList, null, null, null) { }

        public DriveAxis(ObjectDictionary od_arg, LinkedList<BasicObject> basicObjectList, SDOhandler handler, ObjectDictionary masterOD, CommunicationNode parent)
        {
            IsDisabled = false;
            axisCounter = Convert.ToString(axisCount = axisCount + 1);
            od = od_arg;
            sdoHandler = handler;
            this.basicObjectList = basicObjectList;
            this.masterOD = masterOD;
            parentNode = parent;
            RelatedVMList = new List<AbstractViewModel>();
            LogAxis = LogManager.GetLogger("Axis " + axisCounter);
            ODEntry version = od == null ? null : od.findObject("mansfwver");
            SWVersion = version == null ? new SoftwareVersion() : new SoftwareVersion((string)version.getValue());
        }

        public bool IsDisabled { get; set; }
        public AxisType Type { get; set; }
        public DriveVersionEnum DriveVersion { get; set; }
        public SoftwareVersion SWVersion { get; set; }
        public DriveAxisSize AxisCurrentSize { get; set; }
        public ILog LogAxis { get; private set; }
        public List<AbstractViewModel> RelatedVMList { get; private set; }

        public SDOhandler Handler
        {
            get { return sdoHandler; }
        }

        public CommunicationNode ParentNode
        {
            get { return parentNode; }
        }

        public ObjectDictionary OD
        {
            get { return od; }
        }

        public ObjectDictionary MasterOD
        {
            get { return masterOD; }
        }

        public LinkedList<BasicObject> BasicOL
        {
            get { return basicObjectList; }
        }

        public string AxisName
        {
            get { return axisName; }
            set { axisName = value; OnPropertyChanged("AxisName"); }
        }

        public string AxisCounter
        {
            get { return axisCounter; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
