/*
 * Builds and maintains the navigation tree for connected drives. On a background worker it unpacks
 * the chosen parameter package and parses its object dictionaries. It then assembles a
 * CommunicationNode holding one or more DriveAxis objects, picks a view configuration file, and
 * hands a closure to the UI dispatcher that creates the node, axis and view items. Each item made
 * by createItem carries its view model as Header and, unless it is the node item, a ShellContent
 * as DataContext; item_Selected uses these to switch the main window's view and to set the shared
 * static ActiveAxis and activeVM. The node remove, disconnect and reconnect commands reach the
 * node through ActiveNode, which is derived from ActiveAxis, so a selection must have set it
 * first. SetFileNames must be called before the worker runs, because worker_DoWork reads the
 * stored names and grid flag.
 */
using BootLoaderCAN.HexFile;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.View.Communication;
using Valrolor.DriveManager.ViewModel.Communication;
using Valrolor.DriveManager.ViewModel.Oscilloscope;
using Valrolor.DriveManager.ViewModel.Utilities;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.IO.Ethernet;
using Valrolor.Parser;
using Valrolor.UIControls.View;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Because loading a ProductBundle takes place on a background thead, no changes in the
    /// logical tree can be made and we have to delegate this action to the UI thread.
    /// </summary>
    public class TreeViewManager : WaitDialogViewModel
    {
        #region VARIABLES

        //Variables for checking that the uploaded parameters coresponds to the config in the 
        //hardware Or adding Extan Grid
        private string FileName;
        /// <summary>
        /// Bare file name, passed together with FileName to HashZipManager in worker_DoWork. Both
        /// SetFileNames overloads set it the same way.
        /// </summary>
        private string SafeFileName;
        /// <summary>
        /// When true, worker_DoWork parses an extra grid object dictionary into od3 and adds a
        /// third axis of type GRID_TROUGH_MASTER to the node. The single-argument SetFileNames
        /// clears it.
        /// </summary>
        private bool AddGridModule;

        //VARIABLE FOR CREATING THE LOCAL CONFIGURATION
        public static DriveAxis ActiveAxis;

        /// <summary>
        /// Static so that the static switchAccessLevel can reach it. Every construction overwrites
        /// it, so all instances use the window model passed to the latest TreeViewManager.
        /// </summary>
        private static MainWindowViewModel mainWindowViewModel;
        /// <summary>
        /// View model of the currently selected tree item, written only in item_Selected. Axis
        /// context menus take it as their DataContext when they load, and the disconnect and
        /// reconnect commands send their RefreshTreeView message through its messageBroker. It
        /// stays null until a view has been selected.
        /// </summary>
        private static AbstractViewModel activeVM;


        // Used to interact with the main view
        private TreeView TreeV;

        private delegate void AddContextMenuDelegate(TreeViewItem item);


        private delegate void AddNodeRemoveContextMenuDelegate(TreeViewItem item, AbstractViewModel viewModel);

        /// <summary>
        /// Signature of the closure built in worker_DoWork, which is run on the UI thread through
        /// _dispatcher.Invoke.
        /// </summary>
        private delegate void CreateTreeDelegate();

        private delegate void UpdateProgressDelegate();


        // Used to create an item in the tree view after uploading the configuration
        private Dispatcher _dispatcher;

        public static CommunicationNode EthernetActiveNode;
        public static TreeViewItem GlobalSelectedItem;



        /// <summary>
        /// Node ID used to build the CommunicationNode. It keeps this initial value unless
        /// worker_DoWork copies the main window's NodeID, which it does only for CAN, DT and
        /// USBETHERNET interfaces.
        /// </summary>
        private byte nodeID = 0x7F;

        /// <summary>
        /// Overwritten with the ID attribute of each View element as the closure in worker_DoWork
        /// walks the configuration, so after tree creation it holds the last ID processed.
        /// </summary>
        public string ViewReadFromCfg = string.Empty;
        /// <summary>
        /// Raw IsValidFor attribute of the View element being processed. An empty attribute is
        /// replaced with "0", and 0 makes a view apply to every axis of the node.
        /// </summary>
        public string IsValidFor = string.Empty;
        #endregion

        #region CONSTRUCTION
        /// <summary>
        /// Passes ConnectDrive as the wait dialog type to the base class; its background worker
        /// later calls worker_DoWork.
        /// </summary>
        public TreeViewManager(MainWindowViewModel mainWindowVM, TreeView treeView) : base(DialogTypeEnum.ConnectDrive)
        {
            mainWindowViewModel = mainWindowVM;
            TreeV = treeView;
            // Captures the dispatcher of the constructing thread. The manager must therefore be
            // created on the UI thread, because worker_DoWork relies on this dispatcher to run the
            // tree-building closure where WPF objects may be touched.
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Raises a change notification for bound views whenever worker_DoWork copies the main
        /// window's node ID into it.
        /// </summary>
        public byte NodeID
        {
            get { return nodeID; }
            set
            {
                nodeID = value;
                OnPropertyChanged("NodeID");
            }

        }

        /// <summary>
        /// Stores the full path in FileName and only its last segment in SafeFileName, and turns
        /// the grid option off. For pkg\drive.zip, FileName is pkg\drive.zip and SafeFileName is
        /// drive.zip.
        /// </summary>
        public void SetFileNames(string fileName)
        {
            FileName = fileName;
            SafeFileName = Path.GetFileName(fileName);
            AddGridModule = false;
        }

        /// <summary>
        /// Unlike the single-argument overload, this one stores only the directory part in
        /// FileName. For pkg\drive.zip, FileName becomes pkg and SafeFileName drive.zip.
        /// HashZipManager receives both in worker_DoWork, so the first argument differs between the
        /// two overloads.
        /// </summary>
        public void SetFileNames(string fileName, bool addGridModule)
        {
            FileName = Path.GetDirectoryName(fileName);
            SafeFileName = Path.GetFileName(fileName);
            AddGridModule = addGridModule;
        }
        #endregion

        #region POPUP ITEM
        /// <summary>
        /// Chooses the shared context menu resource by the kind of axis behind the item. Power
        /// supply axes are tested first, then IsGen4 axes; all others get the general parameter
        /// menu. The item must already carry a ShellContent whose View has an AbstractViewModel as
        /// DataContext, as createItem sets for every item except the node item. Otherwise one of
        /// the casts throws.
        /// </summary>
        private void AddContextMenu(TreeViewItem item)
        {
            var vm = (AbstractViewModel)((ShellContent)item.DataContext).View.DataContext;
            if (vm.Axis.IsPsu)
            {
                item.ContextMenu =
                    (ContextMenu)App.Current.Resources["customMenuParametersForPS"];
            }
            else if (vm.Axis.IsGen4)
            {
                item.ContextMenu =
                   (ContextMenu)App.Current.Resources["customMenuParametersForGen4"];
            }
            else
            {
                item.ContextMenu =
                    (ContextMenu)App.Current.Resources["customMenuParameters"];
            }
            // The handler binds the menu to activeVM at the moment it loads, so the menu acts on
            // whichever view model is selected then, not on a value captured here.
            item.ContextMenu.Loaded += ContextMenu_Loaded;
        }

        /// <summary>
        /// Necessary to set the datacontext of the popup menu. The reason is that the popup menu
        /// is not inside the visual tree and so it have no visibility to the active view model.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            ((ContextMenu)sender).DataContext = activeVM;
        }
        #endregion

        #region NODE REMOVE
        /// <summary>
        /// Parent node of ActiveAxis. ActiveAxis is set by item_Selected, so reading this before
        /// any axis view has been selected throws a NullReferenceException.
        /// </summary>
        public static CommunicationNode ActiveNode
        {
            get
            {
                return ActiveAxis.ParentNode;
            }
        }

        /// <summary>
        /// Attaches the node menu resource to a node item. On Loaded the menu takes this manager as
        /// DataContext, so bindings inside it resolve against NodeRemoveCommand,
        /// NodeDisconnectCommand and NodeReconnectCommand.
        /// </summary>
        private void AddNodeRemoveContextMenu(TreeViewItem item, AbstractViewModel viewModel)
        {
            item.ContextMenu =
                (ContextMenu)App.Current.Resources["NodeRemoveMenu"];
            item.ContextMenu.Loaded += RemoveContextMenu_Loaded;
        }

        /// <summary>
        /// Necessary to set the datacontext of the popup menu. The reason is that the popup menu
        /// is not inside the visual tree and so it have no visibility to the active view model.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            ((ContextMenu)sender).DataContext = this;
        }

        private DelegateCommand nodeRemoveCommand = null;
        /// <summary>
        /// Created on first access and cached, so every binding shares one DelegateCommand with its
        /// CanExecute test.
        /// </summary>
        public ICommand NodeRemoveCommand
        {
            get
            {
                if (nodeRemoveCommand == null)
                {
                    nodeRemoveCommand = new DelegateCommand(NodeRemoveCommandExecuted,
                                                 NodeRemoveCommandCanExecute);
                }
                return nodeRemoveCommand;
            }
        }

        /// <summary>
        /// when EvP firmware update is running, you should not be able to remove the node
        /// </summary>
        /// <returns></returns>
        private bool NodeRemoveCommandCanExecute()
        {
            // The busy state is read on every query, so removal becomes possible again after
            // bwUploadAll finishes, as soon as the command system queries CanExecute again.
            return !(mainWindowViewModel.bwUploadAll.IsBusy);
        }

        /// <summary>
        /// Removes the node whose item is selected. It tells the main window to drop ActiveNode and
        /// calls SetInactive on every view model under the node item. It then removes the item from
        /// the tree and drops the node from NodeList and, for USBETHERNET, its IP from EthIpList.
        /// The selected item must be the node item itself; NodeItem_MouseRightButtonDown selects it
        /// before its menu opens.
        /// </summary>
        private void NodeRemoveCommandExecuted()
        {
            // Casting throws if nothing is selected. The item is kept in a local because
            // TreeV.SelectedItem is no longer this item after it is removed below.
            TreeViewItem item = (TreeViewItem)TreeV.SelectedItem;

            //Remove the User Control from the activeVM list
            mainWindowViewModel.RemoveNode(ActiveNode);

            // Walks two levels: axis items and communication items directly under the node, then
            // the view items under each of them. Every ShellContent whose view has an
            // AbstractViewModel gets SetInactive, so no view of the removed node stays active.
            if (item.HasItems)
            {
                foreach (TreeViewItem tabItem in item.Items)
                {
                    //TABITEM PADRE
                    if (tabItem.DataContext is ShellContent)
                    {
                        ShellContent sc = (ShellContent)tabItem.DataContext;
                        if (sc.View != null && sc.View.DataContext is AbstractViewModel)
                        {
                            ((AbstractViewModel)sc.View.DataContext).SetInactive();
                        }
                    }

                    //TABITEM HIJOS
                    foreach (TreeViewItem childItem in tabItem.Items)
                    {

                        if (childItem.DataContext is ShellContent)
                        {
                            ShellContent sc = (ShellContent)childItem.DataContext;
                            if (sc.View != null && sc.View.DataContext is AbstractViewModel)
                            {
                                ((AbstractViewModel)sc.View.DataContext).SetInactive();
                            }
                        }


                    }
                }
            }


            //Remove the TreeViewItem
            TreeV.Items.Remove(TreeV.SelectedItem);

            // Read after the item has left the tree. The local reference still holds the node
            // item, whose Header is the NodeViewModel that createItem set.
            var nodeVM = (AbstractViewModel)item.Header;

            // A new CommunicationNode built from the header's NodeID is handed to List.Remove.
            // Which entry is removed therefore depends on how CommunicationNode defines equality.
            var c = new CommunicationNode(Convert.ToByte(nodeVM.NodeID));
            mainWindowViewModel.NodeList.Remove(c);
            if (mainWindowViewModel.SelectedInterface == InterfaceType.Ethernet_Interface)
            {
                // Any exception while removing the IP is swallowed, so a missing or unremovable
                // entry does not stop the rest of the removal.
                try
                {
                    //Modify the EthIpList, so the port number is removed from there
                    mainWindowViewModel.EthIpList.Remove(nodeVM.IP);
                }
                catch { }
            }

            var mwvm = mainWindowViewModel;
            // When the last node is gone, the connect placeholder item is put back and NodeList is
            // replaced with a new empty list, so the next connection starts with no leftover
            // nodes.
            if (TreeV.Items.Count == 0)
            {
                TreeV.Items.Add(mwvm.ConnectItem);
                mwvm.NodeList = new List<CommunicationNode>();
            }

            // Cleared even when other nodes remain. The next selection sets it again through
            // item_Selected.
            mwvm.ActiveItem = null;
        }
        #endregion

        #region NODE RECONNECT
          

        private DelegateCommand nodeReconnectCommand = null;
        public ICommand NodeReconnectCommand
        {
            get
            {
                if (nodeReconnectCommand == null)
                {
                    nodeReconnectCommand = new DelegateCommand(NodeReconnectCommandExecuted,
                                                               NodeReconnectCommandCanExecute);
                }
                return nodeReconnectCommand;
            }
        }

        /// <summary>
        /// Enabled only on an EthernetConnection, while bwUploadAll is idle and the active node is
        /// currently disabled. It reads ActiveNode, so the test needs ActiveAxis to have been set
        /// by a selection.
        /// </summary>
        private bool NodeReconnectCommandCanExecute()
        {
            var controller = ConnectionManager.getInstance().Connection;
            return controller is EthernetConnection && !mainWindowViewModel.bwUploadAll.IsBusy &&
                ActiveNode.IsNodeDisabled;
        }

        /// <summary>
        /// Clears the disabled flag on the node and on each of its axes, then broadcasts
        /// RefreshTreeView with true through the active view model's message broker. No connection
        /// call is made here; only the flags change.
        /// </summary>
        private void NodeReconnectCommandExecuted()
        {
            ActiveNode.IsNodeDisabled = false;

            // reset IsDisabled only for the axis that belong to the node
            foreach (var axis in ActiveNode)
            {
                axis.IsDisabled = false;
            }

            // activeVM must have been set by a prior selection. The true argument marks the
            // reconnect case; disconnect sends the same message with false.
            activeVM.messageBroker.NotifyColleagues("RefreshTreeView", true);
        }
        #endregion

        #region EOE DISCONNECT / RECONNECT
        private DelegateCommand nodeDisconnectCommand = null;
        public ICommand NodeDisconnectCommand
        {
            get
            {
                if (nodeDisconnectCommand == null)
                {
                    nodeDisconnectCommand = new DelegateCommand(NodeDisconnectCommandExecuted,
                                                                NodeDisconnectCommandCanExecute);
                }
                return nodeDisconnectCommand;
            }
        }

        private bool NodeDisconnectCommandCanExecute()
        {
            var controller = ConnectionManager.getInstance().Connection;
            // Mirror of the reconnect test. Both need an EthernetConnection and an idle
            // bwUploadAll, and they differ only in IsNodeDisabled, so at most one of the two
            // commands is enabled at a time.
            return controller is EthernetConnection && !mainWindowViewModel.bwUploadAll.IsBusy &&
                    !ActiveNode.IsNodeDisabled;
        }

        /// <summary>
        /// Marks the node and all its axes disabled first. Only then, if the node's Handler is an
        /// EoESDOGateway, it asks the Ethernet connection to disconnect that gateway. With any
        /// other handler type the flags are still set, but no connection call is made.
        /// </summary>
        private void NodeDisconnectCommandExecuted()
        {
            ActiveNode.IsNodeDisabled = true;            

            foreach(var axis in ActiveNode)
            {
                axis.IsDisabled = true;
            }

            // remove the periodic (no broadcast) catch from the specified node
            var controller = ConnectionManager.getInstance().Connection;
            if (controller is EthernetConnection &&  ActiveNode.Handler is EoESDOGateway)
            {
                (controller as EthernetConnection).Disconnect(ActiveNode.Handler as EoESDOGateway);  //SIMPLY DISCONNECT
            }

            // The false argument marks the disconnect case of the refresh message, which other
            // colleagues of the broker receive.
            activeVM.messageBroker.NotifyColleagues("RefreshTreeView", false);
        }
        #endregion

        /// <summary>
        /// Runs on the wait dialog's background worker. It unpacks the package and parses the main
        /// dictionaries: od1 always, od2 when a second one exists, od3 from a grid file when
        /// AddGridModule is set. It builds the node and its axes, chooses and loads the view
        /// configuration, then builds the tree on the UI thread through _dispatcher.Invoke. Only
        /// after that is the node registered with the main window. Nothing at all happens when
        /// FileName is empty.
        /// </summary>
        protected override void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.Sleep(500);
            if (this.FileName != string.Empty)
            {
                HexFileManager hfm = new HexFileManager();
                // Unpacks the package. It must run before UnArchivedPath, UnArchivedFileName and
                // UnArchivedCfgFileName are read below.
                hfm.HashZipManager(this.FileName, this.SafeFileName);
                XmlParser parser = new XmlParser();
                parser.parseOD(hfm.UnArchivedPath + hfm.UnArchivedFileName);
                // Both lists are taken here, before the same parser is reused for the grid
                // dictionary. The axes of od1 and od2 keep using basiclist.
                LinkedList<ObjectDictionary> odList = parser.getObjectDictionary();
                LinkedList<BasicObject> basiclist = parser.getBasicObjectList();

                LinkedList<ObjectDictionary> odListX;
                LinkedList<BasicObject> basiclistX = null;

                ConnectionManager conMana = ConnectionManager.getInstance();
                // LinkedList.First is null for an empty list, so a package with no parsed object
                // dictionary throws here.
                ObjectDictionary od1 = odList.First.Value;
                ObjectDictionary od2 = null;
                ObjectDictionary od3 = null;
                
                DriveAxis axis;
                CreateTreeDelegate CreateTree;

                // With two or more dictionaries, the one at index 1 becomes od2, the slave axis;
                // any dictionaries after it are not used. The grid version check reads the
                // mansfwver object of od2, not of od1.
                if (odList.Count > 1)
                {
                    od2 = odList.ElementAt(1);

                    //COMMISSIONING ROBOTS
                    string odSwVersion = (string)od2.findObject("mansfwver").getValue();
                    // Matches "gen" anywhere in the version string, or both "dw2020" and "mot".
                    // String.Contains compares ordinally, so the match is case-sensitive.
                    if (odSwVersion.Contains("gen") || ((odSwVersion.Contains("dw2020")) && (odSwVersion.Contains("mot"))) )
                    {
                        if (this.AddGridModule)
                        {
                            SoftwareVersion swv = new SoftwareVersion(odSwVersion);
                            SoftwareVersion compSwv = new SoftwareVersion(1, 0, 5); //Grid added to Gen4 from 1.0.5 OD
                            string path;
                            // Versions below 1.0.5 use the GridOD.xml file shipped in the Version
                            // folder beside the executable. Newer versions expect a grid file for
                            // their own revision inside the unpacked package.
                            if (swv < compSwv) //IF SW under 1.0.5 -> use "old" od combination
                            {
                                path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\Version\";
                                parser.parseOD(path + "GridOD.xml");
                            }
                            else
                            {
                                // The revision is padded to two digits. A revision of 7 gives
                                // GridOD_07.xml, and 12 gives GridOD_12.xml.
                                string ReviWithTwoDigits = swv.Revision.ToString("D2");
                                parser.parseOD(hfm.UnArchivedPath + "GridOD_" + ReviWithTwoDigits + ".xml");
                            }
                            // Only the first dictionary of the grid file becomes od3, and its
                            // object list is kept separately in basiclistX for the grid axis.
                            odListX = parser.getObjectDictionary();
                            basiclistX = parser.getBasicObjectList();
                            od3 = odListX.First.Value;
                        }
                    }
                    else
                    {
                        // The grid dictionary is loaded the same way here as in the branch above,
                        // so od3 is chosen the same way whichever branch runs.
                        if (this.AddGridModule)
                        {
                            SoftwareVersion swv = new SoftwareVersion(odSwVersion);
                            SoftwareVersion compSwv = new SoftwareVersion(1, 0, 5); //Grid added to Gen4 from 1.0.5 OD
                            string path;
                            if (swv < compSwv) //IF SW under 1.0.5 -> use "old" od combination
                            {
                                path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\Version\";
                                parser.parseOD(path + "GridOD.xml");
                            }
                            else
                            {
                                string ReviWithTwoDigits = swv.Revision.ToString("D2");
                                parser.parseOD(hfm.UnArchivedPath + "GridOD_" + ReviWithTwoDigits + ".xml");
                            }
                            odListX = parser.getObjectDictionary();
                            basiclistX = parser.getBasicObjectList();
                            od3 = odListX.First.Value;
                        }
                    }
                }

                else if (odList.Count == 1)
                {
                    // With a single dictionary there is no slave axis, and the grid version is
                    // taken from the only dictionary.
                    od2 = null;

                    //COMMISSIONING ROBOTS
                    string odSwVersion = (string)odList.ElementAt(0).findObject("mansfwver").getValue();
                    if (this.AddGridModule)
                    {
                        SoftwareVersion swv = new SoftwareVersion(odSwVersion);
                        SoftwareVersion compSwv = new SoftwareVersion(1, 0, 5); //Grid added to Gen4 from 1.0.5 OD
                        string path;
                        if (swv < compSwv) //IF SW under 1.0.5 -> use "old" od combination
                        {
                            path = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\Version\";
                            parser.parseOD(path + "GridOD.xml");
                        }
                        else
                        {
                            string ReviWithTwoDigits = swv.Revision.ToString("D2");                            
                            parser.parseOD(hfm.UnArchivedPath + "GridOD_" + ReviWithTwoDigits + ".xml");
                        }
                        odListX = parser.getObjectDictionary();
                        basiclistX = parser.getBasicObjectList();
                        od3 = odListX.First.Value;
                    }  
                }
                // Only these interface types take the node ID chosen in the main window. For any
                // other type NodeID keeps its earlier value, which starts as 0x7F.
                if ((conMana.Type == InterfaceType.IXXAT_Interface) || (conMana.Type == InterfaceType.DT) || (conMana.Type == InterfaceType.Ethernet_Interface))
                {
                    this.NodeID = mainWindowViewModel.NodeID;
                }

                CommunicationNode newNode;
                if (conMana.Type == InterfaceType.Ethernet_Interface)
                {
                    // Offline, the node is built from its ID alone. Online, EthIpList is indexed
                    // by the node ID, so it must hold an entry for that ID.
                    if (mainWindowViewModel.OffLineMode)
                    {
                        newNode = new CommunicationNode(NodeID);
                    }
                    else
                    {
                        string ip = mainWindowViewModel.EthIpList[NodeID];
                        newNode = new CommunicationNode(ip, NodeID);
                    }
                }
                else
                {
                    newNode = new CommunicationNode(NodeID);
                }

                // Display name of the node. For DT, CH and CAN it is the selected node text plus
                // the ID: with SelectedNode "Drive" and ID 5 it reads "Drive :: [ 5 ]".
                // USBETHERNET offline gives "Node 5 :: [5]", or "Nodo 5 :: [5]" when English is
                // not selected. Online it shows the node's IP in the brackets. Any other interface
                // uses SelectedNode alone.
                if ((conMana.Type == InterfaceType.DT) || (conMana.Type == InterfaceType.CH) || (conMana.Type == InterfaceType.IXXAT_Interface))
                {
                    newNode.NodeName = mainWindowViewModel.SelectedNode + " :: [ " + this.NodeID.ToString() + " ]";
                }
                else if (conMana.Type == InterfaceType.Ethernet_Interface)
                {
                    if (mainWindowViewModel.OffLineMode)
                    {
                        if (mainWindowViewModel.IsEnglishSelected)
                            newNode.NodeName = "Node " + NodeID.ToString() + " :: [" + NodeID.ToString() + "]";
                        else
                            newNode.NodeName = "Nodo " + NodeID.ToString() + " :: [" + NodeID.ToString() + "]";
                    }
                    else
                    {
                        if (mainWindowViewModel.IsEnglishSelected)
                            newNode.NodeName = "Node :: [" + mainWindowViewModel.EthIpList[NodeID] + "]";
                        else
                            newNode.NodeName = "Nodo :: [" + mainWindowViewModel.EthIpList[NodeID] + "]";
                    }
                }
                else
                {
                    newNode.NodeName = mainWindowViewModel.SelectedNode;
                }

                // Fallback for a null name. Only the last branch above can produce it, by copying
                // a null SelectedNode, because string concatenation never yields null.
                if (newNode.NodeName == null)
                {
                    if (mainWindowViewModel.IsEnglishSelected)
                    {
                        newNode.NodeName = "Node 0";
                    }
                    else
                    {
                        newNode.NodeName = "Nodo 0";
                    }
                }

                // The first axis is always the master. It receives od1 both as its own dictionary
                // and as the master reference, together with the node's Handler and the node
                // itself.
                axis = new DriveAxis(od1, basiclist, newNode.Handler, od1,newNode);
                axis.Type = DriveAxis.AxisType.MASTER;
                newNode.Add(axis);

                //SET THE MASTER SLAVE OF THE EQUAL DM_SINGLE
                if (od2 != null)
                {
                    // The slave axis is built from od2 but shares basiclist and uses od1 as its
                    // master reference. Its configuration follows the master: each double-axis or
                    // pump master configuration maps to its slave counterpart. For any other
                    // master configuration, axis2 keeps the value it got from od2. Version numbers
                    // are copied from the master.
                    DriveAxis axis2 = new DriveAxis(od2, basiclist, newNode.Handler, od1,newNode);
                    axis2.SWVersion.MajorVersion = axis.SWVersion.MajorVersion;
                    if (axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER)
                    {
                        axis2.SWVersion.Configuration = SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE;
                    }
                    else if (axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER)
                    {
                        axis2.SWVersion.Configuration = SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE;
                    }
                    else if(axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER)
                    {
                        axis2.SWVersion.Configuration = SoftwareConfiguration.PUMP_DM_SLAVE;
                    }
                    axis2.SWVersion.Revision = axis.SWVersion.Revision;
                    axis2.SWVersion.MajorVersion = axis.SWVersion.MajorVersion;
                    axis2.SWVersion.MinorVersion = axis.SWVersion.MinorVersion;
                    axis2.SWVersion.Revision = axis.SWVersion.Revision;
                    // Slaves are added after the master, so the slave sits at index 1 and is axis
                    // position 2 (j = 2) when the tree is built.
                    axis2.Type = DriveAxis.AxisType.SLAVE_TROUGH_MASTER;
                    newNode.Add(axis2);
                }
                //IN CASE OF ADD-GRID module
                if (od3 != null)
                {
                    // The grid axis is built from the grid dictionary and its own object list,
                    // with od3 as its own reference rather than od1. Only the two double-axis
                    // master configurations map it to GEN_DAM; otherwise it keeps the
                    // configuration parsed from od3.
                    DriveAxis axis3 = new DriveAxis(od3, basiclistX, newNode.Handler, od3,newNode);

                    axis3.SWVersion.MajorVersion = axis.SWVersion.MajorVersion;
                    if (axis.SWVersion.Configuration == SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER)
                    {
                        axis3.SWVersion.Configuration = SoftwareConfiguration.GEN_DAM;
                    }
                    else if (axis.SWVersion.Configuration == SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER)
                    {
                        axis3.SWVersion.Configuration = SoftwareConfiguration.GEN_DAM;
                    }
                    axis3.SWVersion.Revision = axis.SWVersion.Revision;
                    axis3.SWVersion.MajorVersion = axis.SWVersion.MajorVersion;
                    axis3.SWVersion.MinorVersion = axis.SWVersion.MinorVersion;
                    axis3.SWVersion.Revision = axis.SWVersion.Revision;

                    // Added after any slave. When both exist, the grid axis is third (j = 3), and
                    // IsValidFor="3" entries in the configuration target it.
                    axis3.Type = DriveAxis.AxisType.GRID_TROUGH_MASTER;
                    newNode.Add(axis3);
                }

                //IN CASE OF GEN4 Two Single Axes from Master using Add Twin functionality
                if (axis.IsGen4 && conMana.Type == InterfaceType.DYNALINK)
                {
                    // A second axis over the same od1 is built for the twin check. It is added
                    // only when CheckGen4_Axis returns non-zero, and then the axes at positions 0
                    // and 1 get Gen4_axisType 1 and 2.
                    DriveAxis axis2 = new DriveAxis(od1, basiclist, newNode.Handler, od1, newNode);
                    if (axis.CheckGen4_Axis(conMana,od1) != 0)
                    {
                        newNode.Add(axis2);
                        newNode[0].Gen4_axisType = 1;
                        newNode[1].Gen4_axisType = 2;
                    }
                }
                XmlDocument FileCfg = new XmlDocument();
                // A cfg file inside the unpacked package takes precedence. Otherwise a default
                // from the Version folder is chosen by looking at the master axis only, so the
                // slave and twin axes share the master's file.
                if (File.Exists(hfm.UnArchivedPath + hfm.UnArchivedCfgFileName))
                {
                    FileCfg.Load(hfm.UnArchivedPath + hfm.UnArchivedCfgFileName);
                }
                else
                {
                    //GET THE RIGHT CFG FILE
                    string FileCfgPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\Version\";
                    // The order of tests matters. DriveVersion is checked first, then the specific
                    // Configuration values, and only then the generic CAN and ECAT protocol tests,
                    // so a drive matching a specific configuration never reaches the generic
                    // files.
                    if (axis.DriveVersion == DriveVersionEnum.WIND_GRID)
                    {
                        // Major version 6 picks the LHD variant of the grid or gen default file;
                        // every other major version takes the plain file.
                        if (axis.SWVersion.MajorVersion == 6)
                        {
                            FileCfgPath = FileCfgPath + "DefaultGridLHD.cfg";
                        }
                        else
                        {
                            FileCfgPath = FileCfgPath + "DefaultWind.cfg";
                        }
                    }
                    else if (axis.DriveVersion == DriveVersionEnum.WIND_GEN)
                    {
                        if (axis.SWVersion.MajorVersion == 6)    //Only Gen or Plus
                        {
                            FileCfgPath = FileCfgPath + "DefaultGenLHD.cfg";
                        }
                        else
                        {
                            FileCfgPath = FileCfgPath + "DefaultGen.cfg";
                        }
                    }
                    else if (axis.SWVersion.Configuration == SoftwareConfiguration.DS2020)
                    {
                        if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.CAN)
                        {
                            // A JOB ALREADY CONTAINS THE PHRASE "aecanc" WHICH IS ALSO INCLUDED IN ALL CAN DS2020 FW VERSIONS
                            // AS A WORKAROUND, SMART MOTOR FW VERSIONS CONTAIN THE PHRASE "combican" WHICH IS NOT INCLUDED IN JOBS
                            if (((string)axis.OD.findObject("mansfwver").getValue()).Contains("combican"))
                            {
                                FileCfgPath = FileCfgPath + "DefaultSmartMotor.cfg";
                            }
                            else
                            {
                                FileCfgPath = FileCfgPath + "DefaultDS2020Can.cfg";
                            }
                        }
                        else if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                        {
                            FileCfgPath = FileCfgPath + "DefaultDS2020Ecat.cfg";
                        }
                        else
                        {
                            FileCfgPath = FileCfgPath + "DefaultDS2020.cfg";
                        }
                    }
                    else if (axis.SWVersion.Configuration == SoftwareConfiguration.DR2020)
                    {
                        if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.CAN)
                        {
                            // The same threshold applies to each protocol branch of this
                            // configuration: versions at or above 2.0.0 use the New file, all
                            // earlier ones the older file.
                            if(axis.SWVersion >= new SoftwareVersion(2,0,0))
                                FileCfgPath = FileCfgPath + "DefaultNewDR2020Can.cfg";
                            else
                                FileCfgPath = FileCfgPath + "DefaultDR2020Can.cfg";
                        }
                        else if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                        {
                            if (axis.SWVersion >= new SoftwareVersion(2, 0, 0))
                                FileCfgPath = FileCfgPath + "DefaultNewDR2020Ecat.cfg";
                            else
                                FileCfgPath = FileCfgPath + "DefaultDR2020Ecat.cfg";
                        }
                        else
                        {
                            if (axis.SWVersion >= new SoftwareVersion(2, 0, 0))
                                FileCfgPath = FileCfgPath + "DefaultNewDR2020.cfg";
                            else
                                FileCfgPath = FileCfgPath + "DefaultDR2020.cfg";
                        }
                    }
                    else if (axis.SWVersion.Configuration == SoftwareConfiguration.DI2020)
                    {
                        if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.CAN)
                        {
                            FileCfgPath = FileCfgPath + "DefaultDI2020Can.cfg";
                        }
                        else if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                        {
                            FileCfgPath = FileCfgPath + "DefaultDI2020Ecat.cfg";
                        }
                        else
                        {
                            FileCfgPath = FileCfgPath + "DefaultDI2020.cfg";
                        }
                    }
                    else if (axis.SWVersion.Configuration == SoftwareConfiguration.DE2020)
                    {
                        if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.CAN)
                        {
                            FileCfgPath = FileCfgPath + "DefaultDE2020Can.cfg";
                        }
                        else if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                        {
                            FileCfgPath = FileCfgPath + "DefaultDE2020Ecat.cfg";
                        }
                        else
                        {
                            FileCfgPath = FileCfgPath + "DefaultDE2020.cfg";
                        }
                    }
                    else if (axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SINGLE || axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_MASTER
                        || axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DM_SLAVE)
                    {
                        if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.CAN)
                        {
                            FileCfgPath = FileCfgPath + "DefaultDmPumpCan.cfg";
                        }
                        else if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                        {
                            FileCfgPath = FileCfgPath + "DefaultDmPumpEcat.cfg";
                        }
                    }
                    else if (axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS)
                    {
                        
                        if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.CAN)
                        {
                            FileCfgPath = FileCfgPath + "DefaultDsPumpCan.cfg";
                        }
                        else if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                        {
                            FileCfgPath = FileCfgPath + "DefaultDsPumpEcat.cfg";
                        }
                        else
                        {
                            FileCfgPath = FileCfgPath + "DefaultDsPump.cfg";
                        }
                    }
                    else if (axis.SWVersion.Configuration == SoftwareConfiguration.ELECTRO_MAGNET)
                    {
                        if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                        {
                            FileCfgPath = FileCfgPath + "DefaultElectroMagnet.cfg";
                        }
                    }
                    else if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.CAN)
                    {
                        // For the generic CAN case the dictionary contents decide: a
                        // softwarePositionLimit object selects the full DS402 file.
                        if (axis.OD.findObject("softwarePositionLimit") != null)
                            FileCfgPath = FileCfgPath + "DefaultCanFullDS402.cfg";
                        else
                            FileCfgPath = FileCfgPath + "DefaultCan.cfg";
                    }
                    else if (axis.SWVersion.ComConfiguration == ProtocolConfigurationEnum.ECAT)
                    {
                        // profiDriveJogVelocity1 is tested before softwarePositionLimit, so a
                        // dictionary holding both gets the ProfiDrive file.
                        if (axis.OD.findObject("profiDriveJogVelocity1") != null)
                            FileCfgPath = FileCfgPath + "DefaultProfiDriveEcat.cfg";
                        else if (axis.OD.findObject("softwarePositionLimit") != null)
                            FileCfgPath = FileCfgPath + "DefaultEcatFullDS402.cfg";
                        else
                            FileCfgPath = FileCfgPath + "DefaultEcat.cfg";
                    }
                    FileCfg.Load(FileCfgPath);
                }

                // XPath that selects View elements under ListView/TreeView anywhere in the
                // document. Their order in the file sets the order of the child items under each
                // axis.
                XmlNodeList TreeViewList = FileCfg.SelectNodes("//ListView/TreeView/View");
                // Monitor entries are selected separately. They do not become tree items; they set
                // each axis's monitor instead.
                XmlNodeList MonitorViewList = FileCfg.SelectNodes("//ListView/MonitorView/View");
                
                // Created on the worker thread, but attached to the tree only inside the
                // dispatcher closure.
                NodeViewModel nodeViewModel = new NodeViewModel(newNode);
                
                // Everything in this closure creates or changes WPF objects, so it runs
                // synchronously on the UI thread. It captures newNode, od2, FileCfg and both view
                // lists from the worker.
                CreateTree = delegate()
                    {
                        // The node item comes first, with the node menu and a NodeView. It gets no
                        // ShellContent, so when it is selected, item_Selected falls back to its
                        // first child.
                        TreeViewItem nodeItem = createItem(new NodeView(), nodeViewModel, null, "/Images/rs232_icon.png");
                        this.AddNodeRemoveContextMenu(nodeItem, nodeViewModel);
                        TreeV.Items.Add(nodeItem);
                        nodeItem.IsExpanded = true;

                        // j is the 1-based position of the axis and is matched against each View's
                        // IsValidFor. A value of 0, or a missing attribute, applies the view to
                        // every axis; any other value applies it only at that position. For
                        // example, IsValidFor="2" adds the view only under the second axis, which
                        // is the slave when od2 exists.
                        int j = 0;
                        foreach (DriveAxis axisX in newNode)
                        {
                            j++;
                            // Placeholder only. Every path below replaces axisItem with an item
                            // built by createItem.
                            TreeViewItem axisItem = new TreeViewItem();
                            string IDreadFromCfg = String.Empty;
                            string tempID = string.Empty;
                            bool writeView = false;
                            //ACCORDING TO THE PRODUCT, THE CONFIG FILE WILL HAVE SOME VIEW
                            XmlNodeList TreeViewNodeList = TreeViewList;
                            XmlNodeList MonitorViewNodeList = MonitorViewList;
                            TreeViewItem viewItem;
                            // A grid axis always uses its own default file, even when the package
                            // carries a cfg. FileCfg is reloaded with it and this axis's view
                            // lists are taken from it. DriveVersion is also set to WIND_GRID,
                            // which makes the MonitorView case below pick the wind monitor.
                            if (axisX.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
                            {
                                //GET THE RIGHT CFG FILE
                                string FileCfgPathX = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\Version\";
                                if (axisX.SWVersion.MajorVersion == 6)
                                {
                                    FileCfgPathX = FileCfgPathX + "DefaultGridLHD.cfg";
                                }
                                else
                                {
                                    FileCfgPathX = FileCfgPathX + "DefaultWind.cfg";
                                }
                                FileCfg.Load(FileCfgPathX);
                                TreeViewNodeList = FileCfg.SelectNodes("//ListView/TreeView/View");
                                MonitorViewNodeList = FileCfg.SelectNodes("//ListView/MonitorView/View");

                                axisX.DriveVersion = DriveVersionEnum.WIND_GRID;

                            }

                            // The first pass looks only for the info view. Among the matching View
                            // elements, the last one whose ID is one of the three info IDs wins.
                            // Without any of them, the plain InfoView is used.
                            foreach (XmlElement childnode in TreeViewNodeList)
                            {
                                IsValidFor = childnode.GetAttribute("IsValidFor");
                                if (IsValidFor == String.Empty)
                                {
                                    IsValidFor = "0";
                                }
                                // Convert.ToUInt32 throws on a non-numeric IsValidFor, and that
                                // ends tree creation inside the closure.
                                if (Convert.ToUInt32(IsValidFor) == j || Convert.ToUInt32(IsValidFor) == 0)
                                {
                                    tempID = childnode.GetAttribute("ID");
                                    if (tempID == "InfoWindView" || tempID == "InfoView" || tempID == "InfoPowerSupplyView")
                                    {
                                        writeView = true;
                                        IDreadFromCfg = tempID;
                                    }
                                }
                            }


                            #region INFO-VIEW
                            if (writeView)
                            {
                                switch (IDreadFromCfg)
                                {
                                    case "InfoView":
                                        axisItem = createItem(new Valrolor.DriveManager.View.InfoView(), new InfoViewModel(axisX), axisX, "/Images/icon_table.png");
                                        break;
                                    case "InfoWindView":
                                        axisItem = createItem(new Valrolor.DriveManager.View.InfoViewWind(), new InfoWindViewModel(axisX), axisX, "/Images/icon_table.png");
                                        break;
                                    case "InfoPowerSupplyView":
                                        axisItem = createItem(new Valrolor.DriveManager.View.InfoViewPowerSupply(), new InfoPowerSupplyViewModel(axisX), axisX, "/Images/icon_table.png");
                                        break;
                                }
                                // AddContextMenu reads IsPsu and IsGen4 through the ShellContent
                                // that createItem sets, so it has to run after createItem.
                                AddContextMenu(axisItem);
                            }
                            else
                            {
                                // CASE FOR READ EEPROM= FALSE IN WINDOW OR GRID AXIS
                                axisItem = createItem(new Valrolor.DriveManager.View.InfoView(), new InfoViewModel(axisX), axisX, "/Images/icon_table.png");
                                AddContextMenu(axisItem);
                            }
                            #endregion INFO-VIEW

                            axisItem.IsExpanded = true;


                            #region TITLE-VIEW
                            // WRITE THE CONTENT OF THE TREEVIEW BASED ON THE CFG FILE
                            foreach (XmlElement childnode in TreeViewNodeList)
                            {
                                this.ViewReadFromCfg = childnode.GetAttribute("ID");
                                IsValidFor = childnode.GetAttribute("IsValidFor");
                                if (IsValidFor == String.Empty)
                                {
                                    IsValidFor = "0";
                                }
                                if (Convert.ToUInt32(IsValidFor) == j || Convert.ToUInt32(IsValidFor) == 0)
                                {
                                    switch (this.ViewReadFromCfg)
                                    {
                                        case "SingleFeedbackView":
                                            SingleFeedbackView sfv = new SingleFeedbackView();
                                            SingleFeedbackViewModel sfvm = new SingleFeedbackViewModel(axisX);

                                            // The composite feedback view's sub-controls bind to
                                            // matching sub-models. They therefore get their
                                            // DataContext set explicitly here, besides the one
                                            // createItem sets on the whole view.
                                            sfv.ResolverX3.DataContext = sfvm.ResolverX3;
                                            sfv.Endat22.DataContext = sfvm.Endat22;
                                            sfv.EncoderStegman.DataContext = sfvm.EncoderStegmann;
                                            sfv.Endat01.DataContext = sfvm.Endat01;
                                            sfv.Sincoder5Vcc.DataContext = sfvm.Sincoder5Vcc;
                                            sfv.Sincoder8Vcc.DataContext = sfvm.Sincoder8Vcc;
                                            sfv.IncrementalEncoder.DataContext = sfvm.IncrementalEncoder;
                                            sfv.BissEncoder.DataContext = sfvm.BissEncoder;
                                            viewItem = createItem(sfv, sfvm, axisX, "/Images/transducer.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "FeedbackView":
                                            Valrolor.DriveManager.View.FeedbackView fv = new Valrolor.DriveManager.View.FeedbackView();
                                            Valrolor.DriveManager.ViewModel.FeedbackViewModel fvm = new Valrolor.DriveManager.ViewModel.FeedbackViewModel(axisX);
                                            fv.EncoderStegmanX2.DataContext = fvm.StegmannX2;
                                            fv.EncoderStegmanX1.DataContext = fvm.StegmannX1;
                                            fv.ResolverX3.DataContext = fvm.ResolverX3;
                                            fv.ResolverX1.DataContext = fvm.ResolverX1;
                                            fv.Endat22X1.DataContext = fvm.Endat22X1;
                                            fv.Endat22X2.DataContext = fvm.Endat22X2;
                                            fv.Endat01X2.DataContext = fvm.Endat01X2;
                                            fv.Sincoder5VccX2.DataContext = fvm.Sincoder5VccX2;
                                            fv.Sincoder5VccX1.DataContext = fvm.Sincoder5VccX1;
                                            fv.Sincoder8VccX2.DataContext = fvm.Sincoder8VccX2;
                                            fv.Sincoder8VccX1.DataContext = fvm.Sincoder8VccX1;
                                            fv.IncrementalEncoderX1.DataContext = fvm.IncrementalEncoder;
                                            fv.BissEncoder.DataContext = fvm.BissEncoder;
                                            viewItem = createItem(fv, fvm, axisX, "/Images/transducer.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "MotorParametersView":
                                            viewItem = createItem(new Valrolor.DriveManager.View.MotorView(), new Valrolor.DriveManager.ViewModel.MotorViewModel(axisX), axisX, "/Images/fastact_t_th.jpg");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "DEParametersView":
                                            viewItem = createItem(new Valrolor.DriveManager.View.DEParametersView(), new Valrolor.DriveManager.ViewModel.DEParametersViewModel(axisX), axisX, "/Images/fastact_t_th.jpg");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "GridParametersView":
                                            viewItem = createItem(new Valrolor.DriveManager.View.GridPecosParametersView(), new Valrolor.DriveManager.ViewModel.GridPecosParametersViewModel(axisX), axisX, "/Images/gridstar.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "VelocityLoopView":
                                            viewItem = createItem(new Valrolor.DriveManager.View.VelocityLoopView(), new Valrolor.DriveManager.ViewModel.VelocityLoopViewModel(axisX, mainWindowViewModel), axisX, "/Images/open-closed-loop.gif");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "PowerLoopView":
                                            viewItem = createItem(new Valrolor.DriveManager.View.PowerLoopView(), new Valrolor.DriveManager.ViewModel.PowerLoopViewModel(axisX), axisX, "/Images/open-closed-loop.gif");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "PositionLoopView":
                                            viewItem = createItem(new Valrolor.DriveManager.View.PositionLoopView(), new Valrolor.DriveManager.ViewModel.PositionLoopViewModel(axisX, mainWindowViewModel), axisX, "/Images/open-closed-loop.gif");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "PressureLoopView":
                                            viewItem = createItem(new Valrolor.DriveManager.View.PressureLoopView(), new Valrolor.DriveManager.ViewModel.PressureLoopViewModel(axisX), axisX, "/Images/open-closed-loop.gif");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "MotionTaskView":
                                            viewItem = createItem(new Valrolor.DriveManager.View.MotionTaskView(), new Valrolor.DriveManager.ViewModel.MotionTaskViewModel(axisX), axisX, "/Images/MotionTask.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "FaultDisplayView":
                                            // j - 1 turns the 1-based axis position into this
                                            // axis's 0-based index within newNode.
                                            viewItem = createItem(new Valrolor.DriveManager.View.FaultDisplayView(), new Valrolor.DriveManager.ViewModel.FaultDisplayViewModel(axisX, newNode, j - 1), axisX, "/Images/fault.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "ApplicationParametersView":
                                            viewItem =
                                                createItem(new Valrolor.DriveManager.View.ApplicationParametersView(),
                                                           new Valrolor.DriveManager.ViewModel.
                                                               ApplicationParametersViewModel(axisX), axisX,
                                                           "/Images/appPars.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "ApplicationParametersPumpView":
                                            // The pump variant of the view uses the same
                                            // ApplicationParametersViewModel as the standard
                                            // parameters view.
                                            viewItem =
                                                createItem(new Valrolor.DriveManager.View.ApplicationParametersPumpView(),
                                                           new Valrolor.DriveManager.ViewModel.
                                                               ApplicationParametersViewModel(axisX), axisX,
                                                           "/Images/appPars.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "ApplicationParametersDS402View":
                                            viewItem =
                                                createItem(new Valrolor.DriveManager.View.ApplicationParametersDS402View(),
                                                           new Valrolor.DriveManager.ViewModel.
                                                               ApplicationParametersDS402ViewModel(axisX), axisX,
                                                           "/Images/appPars.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "DigitalStandardIOView":
                                            viewItem = createItem(new Valrolor.DriveManager.View.DigitalIOView(), new Valrolor.DriveManager.ViewModel.DigitalIOViewModel(axisX), axisX, "/Images/io.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "DigitalStandardIODs2020View":
                                            viewItem = createItem(new Valrolor.DriveManager.View.DigitalIODs2020View(), new Valrolor.DriveManager.ViewModel.DigitalIODs2020ViewModel(axisX), axisX, "/Images/io.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "DigitalStandardIOGridView":
                                            viewItem = createItem(new Valrolor.DriveManager.View.DigitalIOGridView(), new Valrolor.DriveManager.ViewModel.DigitalIOGridViewModel(axisX), axisX, "/Images/io.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "DigitalStandardIOGenView":
                                            viewItem = createItem(new Valrolor.DriveManager.View.DigitalIOGenView(), new Valrolor.DriveManager.ViewModel.DigitalIOGenViewModel(axisX), axisX, "/Images/io.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "DigitalStandardDmPumpIOView":
                                            viewItem = createItem(new Valrolor.DriveManager.View.DigitalIODmPumpView(), new Valrolor.DriveManager.ViewModel.DigitalIOPumpViewModel(axisX), axisX, "/Images/io.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "DigitalStandardDsPumpIOView":
                                            viewItem = createItem(new Valrolor.DriveManager.View.DigitalIODsPumpView(), new Valrolor.DriveManager.ViewModel.DigitalIODsPumpViewModel(axisX), axisX, "/Images/io.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "DigitalIONewDR2020View":
                                            viewItem = createItem(new Valrolor.DriveManager.View.DigitalIONewDR2020View(), new Valrolor.DriveManager.ViewModel.DigitalIONewDR2020ViewModel(axisX), axisX, "/Images/io.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "OscilloscopeView":
                                            viewItem = createItem(new OscilloscopeView(), new OScopeViewModel(axisX), axisX, "/Images/scope.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        case "PowerSupplyView":
                                            viewItem = createItem(new PowerSupplyView(), new PowerSupplyViewModel(axisX), axisX, "/Images/scope.png");
                                            axisItem.Items.Add(viewItem);
                                            break;

                                        default:
                                            break;
                                    }
                                }
                            }
                            #endregion TITLE-VIEW

                            // The axis item is attached only after its info item and child views
                            // have been built.
                            nodeItem.Items.Add(axisItem);
                            // Selecting the axis item raises its Selected event, and item_Selected
                            // then makes it the main window's active item and sets ActiveAxis.
                            // Each axis does this in turn, so the last axis processed ends up
                            // selected.
                            axisItem.IsSelected = true;

                            //THIS MONITOR VIEW READ
                            if (MonitorViewNodeList.Count >= 1)
                            {
                                // Each matching entry replaces the axis's MonitorView and
                                // MonitorViewModel. When several entries match one axis, the last
                                // in file order is kept; with no match the axis's monitor is not
                                // set here.
                                foreach (XmlElement childnode in MonitorViewNodeList)
                                {
                                    string MonitorIDReadFromCfg = childnode.GetAttribute("ID");

                                    IsValidFor = childnode.GetAttribute("IsValidFor");
                                    if (IsValidFor == String.Empty)
                                    {
                                        IsValidFor = "0";
                                    }
                                    if (Convert.ToUInt32(IsValidFor) == j || Convert.ToUInt32(IsValidFor) == 0)
                                    {
                                        switch (MonitorIDReadFromCfg)
                                        {
                                            case "MonitorView":
                                                // For the generic MonitorView ID the concrete
                                                // monitor depends on DriveVersion. Grid drives get
                                                // the wind monitor. For gen drives, major version 6
                                                // keeps the standard monitor and all other versions
                                                // get the gen monitor.
                                                if (axisX.DriveVersion == DriveVersionEnum.WIND_GRID)
                                                {
                                                    axisX.MonitorView = new Valrolor.DriveManager.View.MonitorViewWind();
                                                    axisX.MonitorViewModel = new MonitorWindViewModel(axisX);
                                                }
                                                else if (axisX.DriveVersion == DriveVersionEnum.WIND_GEN)
                                                {
                                                    if (axisX.SWVersion.MajorVersion == 6)  //Gen_lhd
                                                    {
                                                        axisX.MonitorView = new Valrolor.DriveManager.View.MonitorView();
                                                        axisX.MonitorViewModel = new MonitorViewModel(axisX);
                                                    }
                                                    else
                                                    {
                                                        axisX.MonitorView = new Valrolor.DriveManager.View.MonitorViewGen();
                                                        axisX.MonitorViewModel = new MonitorGenViewModel(axisX);
                                                    }
                                                }
                                                else
                                                {
                                                    axisX.MonitorView = new Valrolor.DriveManager.View.MonitorView();
                                                    axisX.MonitorViewModel = new MonitorViewModel(axisX);
                                                }
                                                break;
                                            case "MonitorViewRT":
                                                axisX.MonitorView = new Valrolor.DriveManager.View.MonitorViewRT();
                                                axisX.MonitorViewModel = new MonitorRTViewModel(axisX);
                                                break;
                                            case "MonitorViewPsu":
                                                axisX.MonitorView = new Valrolor.DriveManager.View.MonitorViewPsu();
                                                axisX.MonitorViewModel = new MonitorPsuViewModel(axisX);
                                                break;
                                            case "MonitorViewPump":
                                                axisX.MonitorView = new Valrolor.DriveManager.View.MonitorViewPump();
                                                axisX.MonitorViewModel = new MonitorPumpViewModel(axisX);
                                                break;
                                            case "MonitorViewElectroMagnet":
                                                axisX.MonitorView = new Valrolor.DriveManager.View.MonitorViewElectroMagnet();
                                                axisX.MonitorViewModel = new MonitorElectroMagnetViewModel(axisX);
                                                break;
                                            case "MonitorViewDE2020":
                                                axisX.MonitorView = new Valrolor.DriveManager.View.MonitorDE2020View();
                                                axisX.MonitorViewModel = new MonitorDE2020ViewModel(axisX);
                                                break;
                                            case "MonitorViewProfiDrivePositionMode":
                                                axisX.MonitorView = new Valrolor.DriveManager.View.MonitorProfiDrivePositionModeView();
                                                axisX.MonitorViewModel = new MonitorProfiDrivePositionModeViewModel(axisX);
                                                break;

                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                        
                        // After all axes, communication items are added once per node, and only
                        // when the first axis is SINGLE or MASTER. This loop reads TreeViewList,
                        // the main configuration's list, never a grid axis's list.
                        if (newNode.Count != 0)
                        {
                            //FIND THE X1 AXIS
                            if (newNode[0].Type == DriveAxis.AxisType.SINGLE || newNode[0].Type == DriveAxis.AxisType.MASTER)
                            {
                                //WRITE THE COMMUNICATION VIEW
                                foreach (XmlElement childnode in TreeViewList)
                                {
                                    this.ViewReadFromCfg = childnode.GetAttribute("ID");

                                    #region COMMUNICATION-VIEW ECAT
                                    // Three EtherCAT layouts exist. A dictionary containing object
                                    // 0x1602, or the modbusnod object, gets the combined local CAN
                                    // view; the modbus case also binds the Modbus panel. All
                                    // others get the plain EtherCAT view. The two-axis models are
                                    // used when od2 exists.
                                    if (this.ViewReadFromCfg == "EtherCATView")
                                    {
                                        if (newNode[0].OD.findObject(0x1602) != null)  //For PC I/O use a specific communication view
                                        {

                                            EcatLocalCanView ethlocView = new EcatLocalCanView();
                                            EcatLocalCanViewModel ecatLocCanVM;
                                            if (od2 == null)
                                            {
                                                ecatLocCanVM = new EcatLocalCanViewModel(newNode[0]);
                                            }
                                            else
                                            {
                                                // If building the two-axis model throws, the
                                                // single-axis model for the first axis is used
                                                // instead, so an error on the second axis does not
                                                // stop tree creation.
                                                try
                                                {
                                                    ecatLocCanVM = new EcatLocalCanViewModel(newNode[0], newNode[1]);
                                                    
                                                }
                                                catch
                                                { 
                                                    ecatLocCanVM = new EcatLocalCanViewModel(newNode[0]);
                                                }
                                            }
                                            ethlocView.EthercatViewModel.DataContext = ecatLocCanVM.EthercatViewModel;
                                            ethlocView.LCanViewModel.DataContext = ecatLocCanVM.LCanViewModel;
                                            TreeViewItem item = createItem(ethlocView, ecatLocCanVM, null, "/Images/communication.png");
                                            nodeItem.Items.Add(item);

                                        }
                                        else if (newNode[0].OD.findObject("modbusnod") != null)
                                        {

                                            EcatLocalCanView ethlocView = new EcatLocalCanView();
                                            EcatLocalCanViewModel ecatLocCanVM;
                                            if (od2 == null)
                                            {
                                                ecatLocCanVM = new EcatLocalCanViewModel(newNode[0]);
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    ecatLocCanVM = new EcatLocalCanViewModel(newNode[0], newNode[1]);
                                                }
                                                catch
                                                { 
                                                    ecatLocCanVM = new EcatLocalCanViewModel(newNode[0]);
                                                }
                                            }
                                            ethlocView.EthercatViewModel.DataContext = ecatLocCanVM.EthercatViewModel;
                                            ethlocView.LCanViewModel.DataContext = ecatLocCanVM.LCanViewModel;
                                            ethlocView.ModbusViewModel.DataContext = ecatLocCanVM.ModbusViewModel;
                                            TreeViewItem item = createItem(ethlocView, ecatLocCanVM, null, "/Images/communication.png");
                                            nodeItem.Items.Add(item);

                                        }
                                        else
                                        {
                                            // Without od2 only the first axis is passed; with od2
                                            // both the master and the slave at index 1 are passed.
                                            EtherCATViewModel ecatVMX;
                                            if (od2 != null)
                                            {
                                                ecatVMX = new EtherCATViewModel(newNode[0], newNode[1]);
                                            }
                                            else
                                            {
                                                ecatVMX = new EtherCATViewModel(newNode[0]);
                                            }
                                            TreeViewItem item = createItem(new EtherCATView(), ecatVMX, null, "/Images/communication.png");
                                            nodeItem.Items.Add(item);
                                        }
                                    }
                                        #endregion
                                    #region COMMUNICATION-VIEW  CANBUS
                                    else if (this.ViewReadFromCfg == "CANbusView")
                                    {
                                        CANbusView canbusView = new CANbusView();
                                        CANbusViewModel canbusViewM;
                                        // The CAN view follows the same rule: two-axis model when
                                        // od2 exists, falling back to the first axis alone if that
                                        // constructor throws.
                                        if (od2 == null)
                                        {
                                            canbusViewM = new CANbusViewModel(newNode[0]);
                                        }
                                        else
                                        {
                                            try
                                            {
                                                canbusViewM = new CANbusViewModel(newNode[0], newNode[1]);

                                            }
                                            catch
                                            { 
                                                canbusViewM = new CANbusViewModel(newNode[0]);
                                            }
                                        }
                                        TreeViewItem item = createItem(new CANbusView(), canbusViewM, null, "/Images/communication.png");
                                        nodeItem.Items.Add(item);
                                    }
                                    #endregion

                                }
                            }
                        }
                    };

                // Invoke blocks the worker until the closure has finished. AddNode therefore runs
                // only after the items exist, and an exception inside the closure is rethrown on
                // this worker thread.
                _dispatcher.Invoke(CreateTree);
                mainWindowViewModel.AddNode(newNode);

                // The wait dialog's message is updated once the node has been registered.
                OperationMsgType = UIStrings.labelUploadingParameters;
            }
        }



        #region PRIVATE MEHTODS -- CREATE TREEVIEW ELEMENTS
        /// <summary>
        /// Builds a TreeViewItem whose Header is the view model, with an icon loaded from a
        /// relative path and a hidden, empty context menu that callers may replace. A view that is
        /// not a NodeView is wrapped in a ShellContent, which becomes the item's DataContext. A
        /// NodeView only gets its DataContext. With a null view, only the header, image and title
        /// are set and no handlers are attached.
        /// </summary>
        private TreeViewItem createItem(UserControl view, AbstractViewModel viewModel, DriveAxis axis, string imagePath)
        {
            TreeViewItem item = new TreeViewItem();
            item.ContextMenu = new ContextMenu();
            item.ContextMenu.Visibility = Visibility.Hidden;
            item.Header = viewModel;

            viewModel.Image = createImage(imagePath);

            // Known English ViewModelName values are mapped to localized UIStrings titles. Any
            // other name, such as one for a view not listed here, is shown unchanged as the title.
            switch (viewModel.ViewModelName)
            {
                case "Feedback":
                    viewModel.Title = UIStrings.treeViewFeedback;
                    break;
                case "Motor Parameters":
                    viewModel.Title = UIStrings.treeViewMotorParameters;
                    break;
                case "Pump Parameters":
                    viewModel.Title = UIStrings.treeViewPumpParameters;
                    break;
                case "Digital Standard I/O":
                    viewModel.Title = UIStrings.treeViewDigitalStandardIO;
                    break;
                case "Velocity Loop":
                    viewModel.Title = UIStrings.treeViewVelocityLoop;
                    break;
                case "Position Loop":
                    viewModel.Title = UIStrings.treeViewPositionLoop;
                    break;
                case "Pressure Loop":
                    viewModel.Title = UIStrings.treeViewPressureLoop;
                    break;
                case "Motion Task":
                    viewModel.Title = UIStrings.treeViewMotionTask;
                    break;
                case "Fault Display":
                    viewModel.Title = UIStrings.treeViewFaultDisplay;
                    break;
                case "Application Parameters":
                    viewModel.Title = UIStrings.treeViewApplicationParameters;
                    break;                    
                case "Digital Scope":
                    viewModel.Title = UIStrings.treeViewScope;
                    break;
                case "Communication":
                    viewModel.Title = UIStrings.treeViewCommunication;
                    break;
                default:
                    viewModel.Title = viewModel.ViewModelName;
                    break;
            }
            //FILL THE TREEVIEWITEM
            if (view != null)
            {
                // Every item built with a view gets item_Selected, including the node item, which
                // uses its first child's content.
                item.Selected += item_Selected;
               
                //-> Seleccion de right cick directa en el item del arbol
                
                //if it is not an instance of the Node Item
                if (!(view is NodeView))
                {
                    // Axis and view items select themselves on right-click, so their menu acts on
                    // the item under the mouse.
                    item.MouseRightButtonDown += item_MouseRightButtonDown;
                    view.DataContext = viewModel;
                    ShellContent sc = new ShellContent(view, axis);
                    sc.Title.DataContext = viewModel;
                    item.DataContext = sc;

                }
                else
                {
                    //SET THE DISABLE FUNCTION TO THE NODE ITEM
                    item.MouseRightButtonDown += NodeItem_MouseRightButtonDown;
                    view.DataContext = viewModel;
                }
            }
            return item;
        }

        /// <summary>
        /// Selects the node item on right-click, before its menu opens, so
        /// NodeRemoveCommandExecuted reads the right TreeV.SelectedItem. If the Header is not a
        /// NodeViewModel, nothing is done and the event keeps bubbling.
        /// </summary>
        private void NodeItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (((TreeViewItem)sender).Header is NodeViewModel)
            {
                if (e.RightButton == MouseButtonState.Pressed && sender is TreeViewItem)
                {
                    ((TreeViewItem)sender).IsSelected = true;
                }
                // Marking the event handled stops it at the node item.
                e.Handled = true;
            }
          

        }


        /// <summary>
        /// Selecting on right-button down lets item_Selected set ActiveAxis and activeVM for this
        /// item before its menu opens.
        /// </summary>
        private void item_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed && sender is TreeViewItem)
            {
                ((TreeViewItem)sender).IsSelected = true;
            }
         
            // Handled stops the event from bubbling to the parent axis or node item, whose own
            // right-click handlers would otherwise select the parent instead.
            e.Handled = true;
        }



        private void item_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.RightButton != MouseButtonState.Pressed && sender is TreeViewItem)
            {
                ((TreeViewItem)sender).IsSelected = true;
            }
        }

        /// <summary>
        /// BeginInit and EndInit bracket the property setup, so the image loads once with the
        /// relative Uri in place.
        /// </summary>
        private BitmapImage createImage(string imagePath)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(imagePath, UriKind.Relative);
            image.EndInit();
            return image;
        }
        #endregion
       
        #region PRIVATE METHODS -- TREEVIEW EVENTS

        /// <summary>
        /// Finds the ShellContent to show. A view item uses its own; a node item uses its first
        /// child's, which is the first axis's info item. If the first child has no ShellContent,
        /// the event is marked handled and nothing else changes.
        /// </summary>
        private void item_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem tabItem = (TreeViewItem)sender;
            ShellContent selectedItem;
            if (!(tabItem.Header is NodeViewModel) && tabItem.DataContext is ShellContent)
            {
                selectedItem = (ShellContent)tabItem.DataContext;
            }
            else if (((TreeViewItem)(tabItem.Items[0])).DataContext is ShellContent)
            {
                selectedItem = (ShellContent)((TreeViewItem)(tabItem.Items[0])).DataContext;
            }
                //ADD CONTROL to  supress EXCEPTION WHEN no connect and Then jus creat one node
            else
            {
                e.Handled = true;
                return;
            }

            // Only acts when the item really is selected. The view model of the current ActiveView
            // is captured before ActiveItem changes, so it can be deactivated afterwards.
            if (tabItem.IsSelected)
            {
                //SET INACTIVE THE IPSUM PROTOCOL OF THE SELECTED NODE'S AXIS
                AbstractViewModel activeViewModel = null;
                AbstractViewModel selectedViewModel = null;
                if (mainWindowViewModel.ActiveItem != null)
                {
                    object viewModel = ((UserControl)mainWindowViewModel.ActiveView).DataContext;
                    if (viewModel is AbstractViewModel)
                    {
                        activeViewModel = (AbstractViewModel)viewModel;
                    }
                }
                mainWindowViewModel.ActiveItem = selectedItem;
                if (mainWindowViewModel.ActiveView.DataContext is AbstractViewModel)
                {
                    selectedViewModel = (AbstractViewModel)mainWindowViewModel.ActiveView.DataContext; 

                    // Re-selecting the same view model toggles nothing. Otherwise the old model is
                    // deactivated before the new one is activated, and the static activeVM and
                    // ActiveAxis are updated; the node commands and the context menus read these.
                    if (selectedViewModel != activeViewModel)
                    {
                        if (activeViewModel != null)
                        {
                            activeViewModel.SetInactive();
                        }
                        TreeViewManager.activeVM = selectedViewModel;
                        TreeViewManager.ActiveAxis = selectedViewModel.Axis;

                        //ACTIVE IPSUM OF THE SELECTED NODE
                        selectedViewModel.SetActive();

                        mainWindowViewModel.ActiveVM = selectedViewModel;
                    }
                }
                // Focus moves to the newly shown view every time an item is selected, even when
                // the view model did not change.
                mainWindowViewModel.ActiveView.Focus();
            }
            // Handled stops the bubbling Selected event here, so the node item's own item_Selected
            // does not run again for a child's selection.
            e.Handled = true;
        }

        #endregion

        /// <summary>
        /// Forwards the change to the main window model stored by the most recent construction. It
        /// throws if no TreeViewManager has been created yet, because that static field is then
        /// null.
        /// </summary>
        public static void switchAccessLevel(AbstractViewModel.AccessLevel oldLevel, AbstractViewModel.AccessLevel newLevel)
        {
            mainWindowViewModel.NotifyAccessLevelChanged();
        }
    }
}
