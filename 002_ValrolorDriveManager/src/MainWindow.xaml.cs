/*
 * Hosts the drive-management main window: a tree view whose root item starts node detection, and a
 * canvas of child windows that show monitor views for drive axes or a terminal. Detection (a
 * double-click on the root item, or the two auto-detect delegates handed to the view model) gets
 * node names from the view model. It loads each node through a TreeViewManager, then starts the
 * view model's upload workers. Monitor windows follow the view model's MonitoredAxisList: adding
 * an axis opens a child, and removing it closes the child. A native window hook sets the maximized
 * size from the monitor work area.
 */
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel;
using Valrolor.DriveManager.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Media;
using System.ComponentModel;
using Valrolor.DriveManager.Properties;
using Valrolor.DriveManager.Controls;
using Valrolor.Logging;
using System.Windows.Automation;
using log4net;
using log4net.Appender;
using System.Threading;
using System.Windows.Documents;
using System.Windows.Data;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Valrolor.DriveManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Two 32-bit integers in the order the native point layout expects; MINMAXINFO embeds five
        /// of them.
        /// </summary>
        public struct POINT
        {
            public int x;
            public int y;

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Declared as a class, so GetMonitorInfo receives a reference and fills this instance in
        /// place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// The size field is computed from the marshalled layout when the object is built, so
            /// each new instance reports its own size to the native call.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;

        }

        /// <summary>
        /// Native rectangle given as four edges rather than position and size; MONITORINFO carries
        /// two of them.
        /// </summary>
        public struct RECT
        {
            public static readonly RECT Empty = new RECT(0, 0, 0, 0);

            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// Abs makes Width non-negative even when right is left of left, e.g. left 100, right
            /// 40 gives 60.
            /// </summary>
            public int Width
            {
                get
                {
                    return System.Math.Abs(right - left);
                }
            }  // Horizontal width
            /// <summary>
            /// Height has no Abs, so top 50 and bottom 20 give -30.
            /// </summary>
            public int Height
            { get { return bottom - top; } }   // Vertical height

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public RECT(RECT rcSrc)
            {
                left = rcSrc.left;
                top = rcSrc.top;
                right = rcSrc.right;
                bottom = rcSrc.bottom;
            }
            /// <summary>
            /// An inverted or zero-size rectangle counts as empty, e.g. (10, 0, 10, 5) has zero
            /// width and is empty.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return left >= right || top >= bottom;
                }
            }
            public override string ToString()
            {
                // Only the exact all-zero rectangle prints as empty; a rectangle such as (5, 5, 5,
                // 5) is empty by IsEmpty but prints its edges.
                if (this == Empty)
                { return "RECT {Empty}"; }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }
            public override bool Equals(object obj)
            {
                // Any object that is not a boxed RECT, including null, is unequal; otherwise the
                // edge-by-edge operator decides.
                if (!(obj is RECT)) { return false; }
                return (this == (RECT)obj);
            }

            /// <summary>Return the HashCode for this struct (not garanteed to be unique)</summary>
            public override int GetHashCode() => left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();


            /// <summary> Determine if 2 RECT are equal (deep compare)</summary>
            public static bool operator ==(RECT rect1, RECT rect2)
            { return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom); }

            /// <summary> Determine if 2 RECT are different(deep compare)</summary>
            public static bool operator !=(RECT rect1, RECT rect2) { return !(rect1 == rect2); }

        }

        /// <summary>
        /// Five POINTs in sequential layout, so the structure can be read from and written back to
        /// the message's lParam pointer in WmGetMinMaxInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };

        #region Member Variables

        /// <summary>
        /// Fills the MONITORINFO passed in with the monitor's full and work rectangles;
        /// WmGetMinMaxInfo reads both.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);
        /// <summary>
        /// Maps a window handle to a monitor handle; the flag passed in WmGetMinMaxInfo picks the
        /// nearest monitor rather than returning zero.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32")]

        internal static extern IntPtr MonitorFromWindow(IntPtr handle, Int32 flags);

        /// <summary>
        /// Shared counter for the next free Z level; each new child takes the current value and
        /// raises it by one, and PromoteChildToFront puts the selected child at zindex - 1.
        /// </summary>
        public static int zindex = 0;
        /// <summary>
        /// The metadata default is a single collection instance, shared by every MainWindow that
        /// does not set its own value.
        /// </summary>
        public static readonly DependencyProperty ChildrenProperty =
            DependencyProperty.Register
                (
                "Children", typeof(ObservableCollection<MwiChild>), typeof(MainWindow), new PropertyMetadata(new ObservableCollection<MwiChild>()));

        /// <summary>
        /// The collection of child windows on the canvas; the XAML binds to it through
        /// parentControl's DataContext, so adding or removing a child shows or hides it.
        /// </summary>
        public ObservableCollection<MwiChild> Children
        {
            get { return (ObservableCollection<MwiChild>)GetValue(ChildrenProperty); }
            set { SetValue(ChildrenProperty, value); }
        }

        /// <summary>
        /// Registered under the name CollectionAsseMonitorato; CreateRootNode binds it to the view
        /// model's MonitoredAxisList.
        /// </summary>
        public static readonly DependencyProperty AsseMonitoratoSelezionato =
                    DependencyProperty.Register
                        (
                        "CollectionAsseMonitorato", typeof(ObservableCollection<DriveAxis>), typeof(MainWindow), new PropertyMetadata(new ObservableCollection<DriveAxis>()));

        /// <summary>
        /// Axes with an open monitor window; the CollectionChanged handler attached in
        /// CreateRootNode opens or closes windows as axes are added or removed.
        /// </summary>
        public ObservableCollection<DriveAxis> CollectionAsseMonitorato
        {
            get { return (ObservableCollection<DriveAxis>)GetValue(AsseMonitoratoSelezionato); }
            set { SetValue(AsseMonitoratoSelezionato, value); }
        }

        private readonly IDialogService dialogService;
        private readonly ConnectionManager connectionManager;
        private readonly MainWindowViewModel mainWindowViewModel;
        static readonly ILog log = LogManager.GetLogger(typeof(MainWindow));


        /// <summary>
        /// The tree item that starts detection on double-click; it is taken out of the tree once a
        /// connection that allows only one node has a node.
        /// </summary>
        private TreeViewItem rootItem;

        #endregion // Member Variables

        #region Static Public Methods

        /// <summary>
        /// Builds a child window around an axis's monitor view, positions it in a diagonal cascade,
        /// sizes it, registers its view model with the main view model and shows it. The child is
        /// returned so the caller can map the axis to it.
        /// </summary>
        public MwiChild CreateMonitorView(DriveAxis axis)
        {
            MwiChild newChild = new MwiChild();
            UserControl newMonitor;
            Valrolor.DriveManager.ViewModel.AbstractViewModel monitorViewModel;

            // For this kind of axis, the view is chosen from the modesOfOperation object, read
            // fresh from the drive with an SDO upload. The chosen view and view model are stored
            // on the axis. Any other axis reuses the view and view model it already carries.
            if (axis.IsSPVersion && !axis.IsDM2020)
            {
                ODEntry modesOfOperation = axis.OD.findObject("modesOfOperation");
                axis.Handler.SDOUpload(modesOfOperation);
                // The value -55 selects the position-mode monitor; any other value selects the
                // pump monitor.
                if ((sbyte)modesOfOperation.getValue() == -55)
                {
                    newMonitor = new MonitorProfiDrivePositionModeView();
                    monitorViewModel = new MonitorProfiDrivePositionModeViewModel(axis);
                }
                else
                {
                    newMonitor = new MonitorViewPump();
                    monitorViewModel = new MonitorPumpViewModel(axis);
                }
                axis.MonitorView = newMonitor;
                axis.MonitorViewModel = monitorViewModel;
            }
            else
            {
                newMonitor = axis.MonitorView;
                monitorViewModel = axis.MonitorViewModel;
            }

            // Calcola quanto deve essere lungo il diagonale di ogni monitor
            double StartingValuePos = 14.0;
            // The cascade wraps after howMuchBelow steps of 14 pixels, taken from whichever of
            // width or height has less room. Example: a 1920 by 1080 window and a minimum child
            // size of 200 by 100 give floor(1720/14 - 2) = 120 and floor(980/14 - 2) = 68, so 68
            // steps are used.
            double howMuchBelow = System.Math.Floor((this.ActualWidth - newChild.MinSize.Width) / StartingValuePos - 2);

            if (System.Math.Floor((this.ActualHeight - newChild.MinSize.Height) / StartingValuePos - 2) < howMuchBelow)
            {
                howMuchBelow = System.Math.Floor((this.ActualHeight - newChild.MinSize.Height) / StartingValuePos - 2);
            }

            newChild.Background = new SolidColorBrush(Colors.Blue);
            newChild.BorderBrush = new SolidColorBrush(Colors.Black);
            newChild.Icon = createImage("/Images/open-closed-loop.gif");
            newChild.Title = "  " + axis.AxisName;
            // Left and top get the same offset, so children run down a diagonal. With 68 steps and
            // 70 children open, the next child sits at (70 % 68) * 14 = 28 pixels.
            Canvas.SetLeft(newChild, (Children.Count % howMuchBelow) * StartingValuePos);
            Canvas.SetTop(newChild, (Children.Count % howMuchBelow) * StartingValuePos);

            Grid grid = new Grid();
            grid.VerticalAlignment = VerticalAlignment.Top;
            grid.HorizontalAlignment = HorizontalAlignment.Left;
            grid.Background = new SolidColorBrush(Colors.White);
            newChild.Content = grid;
            // The monitor view becomes the grid's child. RemoveChild clears this grid, which
            // detaches the view so a later CreateMonitorView can put the same view into a new
            // grid.
            grid.Children.Add(newMonitor);

            // The size depends on the view model stored on the axis. modesOfOperation is read
            // again here, so a mode change since the earlier read changes only the height: 470 for
            // -55, else 350.
            if (axis.MonitorViewModel is MonitorProfiDrivePositionModeViewModel)
            {
                ODEntry modesOfOperation = axis.OD.findObject("modesOfOperation");
                axis.Handler.SDOUpload(modesOfOperation);
                if ((sbyte)modesOfOperation.getValue() == -55)
                {
                    newChild.MaxWidth = newChild.Width = 580;
                    newChild.MaxHeight = newChild.Height = 470;
                }
                else
                {
                    newChild.MaxWidth = newChild.Width = 580;
                    newChild.MaxHeight = newChild.Height = 350;
                }
            }
            else
            {
                newChild.MaxWidth = newChild.Width = newMonitor.Width;
                newChild.MaxHeight = newChild.Height = newMonitor.Height;
            }

            // Width and Height are then set to the monitor view's size. In the position-mode
            // branch, only the maximums keep the fixed 580 and 470 or 350.
            newChild.Width = newMonitor.Width;
            newChild.Height = newMonitor.Height;
            newMonitor.DataContext = monitorViewModel;
            // Registers the view model with the main view model; RemoveChild undoes this with
            // RemoveMonitor.
            mainWindowViewModel.AddMonitor(monitorViewModel);
            newChild.ViewModel = monitorViewModel;

            // This will automatically display it since it is bound (See constructor)
            Children.Add(newChild);
            // Gives the child a reference back to this window.
            newChild.MwiParent = this;
            newChild.IsSelected = false;
            // The new child goes above every existing child, since zindex only grows here.
            Panel.SetZIndex(newChild, zindex++);
            return newChild;
        }

        /// <summary>
        /// Opens a terminal child window using the same diagonal cascade as the monitor windows.
        /// The terminal gets a view model built over the full axis list.
        /// </summary>
        public void CreateTerminalView()
        {
            MwiChild newChild = new MwiChild();

            WpfTerminal newMonitor = new WpfTerminal();

            // Calcola quanto deve essere lungo il diagonale di ogni monitor
            double StartingValuePos = 14.0;
            double howMuchBelow = System.Math.Floor((this.ActualWidth - newChild.MinSize.Width) / StartingValuePos - 2);

            if (System.Math.Floor((this.ActualHeight - newChild.MinSize.Height) / StartingValuePos - 2) < howMuchBelow)
            {
                howMuchBelow = System.Math.Floor((this.ActualHeight - newChild.MinSize.Height) / StartingValuePos - 2);
            }

            newChild.Background = new SolidColorBrush(Colors.Blue);
            newChild.BorderBrush = new SolidColorBrush(Colors.Black);
            newChild.Icon = createImage("/Images/open-closed-loop.gif");
            newChild.Title = "  Terminal";
            Canvas.SetLeft(newChild, (Children.Count % howMuchBelow) * StartingValuePos);
            Canvas.SetTop(newChild, (Children.Count % howMuchBelow) * StartingValuePos);

            Grid grid = new Grid();
            grid.VerticalAlignment = VerticalAlignment.Top;
            grid.HorizontalAlignment = HorizontalAlignment.Left;
            grid.Background = new SolidColorBrush(Colors.White);
            newChild.Content = grid;
            grid.Children.Add(newMonitor);

            // The child is 5 pixels wider and 32 pixels taller than the terminal control, and
            // cannot be resized beyond that.
            newChild.MaxWidth = newChild.Width = newMonitor.Width + 5;
            newChild.MaxHeight = newChild.Height = newMonitor.Height + 32;

            // This view model is not assigned to the child's ViewModel and not passed to
            // AddMonitor, so RemoveChild has no monitor to unregister for a terminal.
            TerminalViewModel terminalViewModel = new TerminalViewModel(mainWindowViewModel.TotalAxisList);
            newMonitor.DataContext = terminalViewModel;

            // This will automatically display it since it is bound (See constructor)
            Children.Add(newChild);
            newChild.MwiParent = this;
            newChild.IsSelected = false;
            Panel.SetZIndex(newChild, zindex++);
        }

        /// <summary>Called when a MwiChild is closed via the Close command</summary>
        public void RemoveChild(MwiChild child)
        {
            // The child leaves the canvas first; the grid is then emptied so the monitor view
            // stored on the axis is free of its parent.
            Children.Remove(child);
            if (child.Content is Grid)
            {
                var grid = child.Content as Grid;
                grid.Children.Clear();
            }
            if (child.ViewModel != null)
            {
                // Only monitor view models are unregistered. Removing the axis from
                // CollectionAsseMonitorato raises that collection's Remove event, whose handler
                // closes every child mapped to the axis and drops those entries from MonitorMap.
                if (!(child.ViewModel is Valrolor.DriveManager.ViewModel.TerminalViewModel))
                {
                    Valrolor.DriveManager.ViewModel.AbstractViewModel childViewModel = child.ViewModel as Valrolor.DriveManager.ViewModel.AbstractViewModel;
                    mainWindowViewModel.RemoveMonitor(childViewModel);
                    CollectionAsseMonitorato.Remove(childViewModel.Axis);
                }
            }
        }

        /// <summary>Set's the specified child as the active window</summary>
        /// <param name="child">MwiChild to make active window</param>
        public void PromoteChildToFront(MwiChild child)
        {
            // Children that were above the promoted one move down one level and those below keep
            // theirs, so levels stay packed under zindex - 1. Example: with zindex 5 and children
            // at 0 to 4, promoting the child at 2 gives it 4; the children at 3 and 4 move to 2
            // and 3, and those at 0 and 1 stay.
            int index = Panel.GetZIndex(child);

            //Reset all the zindexes for al MwiChildren
            foreach (MwiChild c in Children)
            {
                c.IsSelected = c.Equals(child);
                int tmpLevel = Panel.GetZIndex(c);
                Panel.SetZIndex(c, c.Equals(child) ? zindex - 1 : (tmpLevel < index) ? tmpLevel : tmpLevel - 1);
            }
        }

        #endregion // Public Methods

        /// <summary>
        /// Sets up the window. Named XAML elements exist only after InitializeComponent, and
        /// CreateRootNode comes last because the root item reads the view model built here.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            win.Loaded += new RoutedEventHandler(win_Loaded);
            win.SourceInitialized += new EventHandler(win_SourceInitialized);

            // Transparency is turned on only when the OS major version is 6 or higher.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                AllowsTransparency = true;
            }

            mainWindowViewModel = new MainWindowViewModel();
            // The view model calls back into these two methods to run detection, which needs this
            // window's tree view and dialogs.
            mainWindowViewModel.autoDetectDelegate = AutoDetect;
            mainWindowViewModel.autoDetectDelegate2 = AutoDetect2;

            DataContext = mainWindowViewModel;
            // The child-window host binds to this window's Children property, not to the view
            // model.
            parentControl.DataContext = this;
            dialogService = ServiceLocator.Resolve<IDialogService>();

            connectionManager = ConnectionManager.getInstance();
            // Any TraceAppender in the log4net repository becomes the data source of the log
            // output control; if there are several, the last one found wins.
            foreach (var appender in log.Logger.Repository.GetAppenders())
            {

                if (appender is TraceAppender)
                {
                    log4NetOutputControl.DataContext = appender;
                }
            }

            CreateRootNode();
        }

        /// <summary>
        /// Adds the detection item as the root of the tree. Binding CollectionAsseMonitorato to
        /// MonitoredAxisList makes the view model's monitored axes drive the monitor windows.
        /// </summary>
        public void CreateRootNode()
        {
            rootItem = createRootItem("/Images/rs232_icon.jpg");
            mainTreeView.Items.Add(rootItem);
            mainWindowViewModel.ConnectItem = rootItem;

            // Binding instruction to drive from MainViewModel
            Binding binding = new Binding();
            binding.Source = mainWindowViewModel;
            binding.Path = new PropertyPath("MonitoredAxisList");

            SetBinding(AsseMonitoratoSelezionato, binding);
            // The handler is attached to the collection present after the binding is set.
            CollectionAsseMonitorato.CollectionChanged += CollectionAsseMonitorato_CollectionChanged;
        }

        /// <summary>
        /// Pairs each monitored axis with its child window so a removed axis can find the window to
        /// close; an axis added twice gets two pairs.
        /// </summary>
        List<KeyValuePair<DriveAxis, MwiChild>> MonitorMap = new List<KeyValuePair<DriveAxis,MwiChild>>();

        /// <summary>
        /// Only Add and Remove are handled, each using the first item of the change; Replace, Move
        /// and Reset change no windows.
        /// </summary>
        private void CollectionAsseMonitorato_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Called when a new Axis is added
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                DriveAxis axis = (DriveAxis)(e.NewItems[0]);
                MwiChild child = CreateMonitorView(axis);
                MonitorMap.Add(new KeyValuePair<DriveAxis,MwiChild>(axis, child));
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Every child paired with the removed axis is closed. RemoveAll then drops all
                // pairs for that axis, since the list cannot be changed inside the foreach.
                foreach (KeyValuePair<DriveAxis, MwiChild> monitorMapItem in MonitorMap)
                {
                    DriveAxis axis = (DriveAxis)(e.OldItems[0]);
                    if (monitorMapItem.Key == axis)
                        monitorMapItem.Value.Close();
                }
                MonitorMap.RemoveAll(m => m.Key == (DriveAxis)(e.OldItems[0]));
            }
        }

        /// <summary>
        /// Connects on double-click of the root item. It returns early while a full upload is
        /// running, when no connection is online, or when the connection allows one node and one is
        /// already present. It then detects node names, loads each node into the tree and starts
        /// the uploads.
        /// </summary>
        private void connectItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (mainWindowViewModel.bwUploadAll.IsBusy)
                return;

            if (connectionManager.Connection == null || connectionManager.Connection.IsOffLine) //modificato per bug disconnessione
            {
                MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowDM2020ConnectionText, UIStrings.DlgShowDM2020ConnectionTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (mainWindowViewModel.NodeCount >= 1 && !connectionManager.Connection.SupportsMultipleNodes)
            {
                MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowMultipleNodesText, UIStrings.DlgShowMultipleNodesTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            bool error = false;

            List<string> notFormatedNameSpaceAxes = new List<string>();
            List<bool> isDM2020 = new List<bool>();
            bool isDx2020RS = false;

            // RS232 detection gives one flag for the drive type, added once. Other interfaces fill
            // one flag per detected name, which the loop indexes as isDM2020[i - 1].
            if (mainWindowViewModel.SelectedInterface == InterfaceType.RS232_Interface)
            {
                mainWindowViewModel.DetectRS232Node(ref notFormatedNameSpaceAxes, ref isDx2020RS);
                isDM2020.Add(isDx2020RS);
            }
            else
                mainWindowViewModel.SelectNode(ref notFormatedNameSpaceAxes, ref isDM2020, ref error);

            // The view model's background worker is stopped before nodes are loaded.
            mainWindowViewModel.StopBackgoundWorker();

            TreeViewManager treeViewManager = new TreeViewManager(mainWindowViewModel, mainTreeView);
            // Names are indexed from 1 so i doubles as the serial node number and the label
            // suffix. An empty name is skipped, but its number is still used up: names "A", "",
            // "C" load as nodes 1 and 3.
            for (int i = 1; i <= notFormatedNameSpaceAxes.Count(); i++)
            {
                if (notFormatedNameSpaceAxes[i - 1] != string.Empty)
                {
                    treeViewManager.SetFileNames(notFormatedNameSpaceAxes[i - 1],isDM2020[i-1]);
                    if (mainWindowViewModel.SelectedInterface == InterfaceType.Ethernet_Interface)
                    {
                        // On Ethernet, the node ID is the current size of the view model's
                        // Ethernet node list, not the loop index, and it is also written back to
                        // the view model.
                        treeViewManager.NodeID = mainWindowViewModel.NodeID = (byte)(mainWindowViewModel.EthNodeList.Count);
                    }
                    else
                    {
                        treeViewManager.NodeID = (byte)(i);
                        if (mainWindowViewModel.IsEnglishSelected)
                            mainWindowViewModel.SelectedNode = "Node " + i;
                        else
                            mainWindowViewModel.SelectedNode = "Nodo " + i;
                    }
                    // The manager is started, and then the wait dialog is shown with the manager
                    // passed to it.
                    treeViewManager.BeginAsync();
                    dialogService.ShowDialog<WaitDialog>(mainWindowViewModel, treeViewManager);
                }
            }

            // Once a single-node connection has its node, the root item is taken away so no second
            // detection can be started.
            if (mainWindowViewModel.NodeCount >= 1 && !connectionManager.Connection.SupportsMultipleNodes)
            {
                mainTreeView.Items.Remove(rootItem);
            }

            // Boolean flag, unblock the start of backgroundworker for refresh value both in monitoring and calibration
            mainWindowViewModel.IsDriveConnected = true;

            //continue only if we have the right nodes
            if (mainWindowViewModel.SelectedInterface == InterfaceType.Ethernet_Interface)
            {
                // On Ethernet, exactly one node starts the single-node upload on the last entry of
                // NodeList; with more nodes, or on other interfaces, everything is uploaded.
                if (mainWindowViewModel.NodeCount == 1)
                    mainWindowViewModel.bwUploadSingleNode.RunWorkerAsync(mainWindowViewModel.NodeList[mainWindowViewModel.NodeList.Count - 1]);
                else
                    mainWindowViewModel.bwUploadAll.RunWorkerAsync();
            }
            else
                mainWindowViewModel.bwUploadAll.RunWorkerAsync();
        }

        /// <summary>
        /// Auto-detection handed to the view model. It loads nodes only for RS232 when no node is
        /// loaded yet, and it uses the one drive-type flag for every detected name. Whatever the
        /// interface, it then marks the drive connected, starts the full upload and restarts the
        /// background worker.
        /// </summary>
        private void AutoDetect()
        {
            if (mainWindowViewModel.SelectedInterface == InterfaceType.RS232_Interface)
            {
                if (mainWindowViewModel.NodeCount == 0)
                {

                    List<string> notFormatedNameSpaceAxes = new List<string>();
                    bool isDx2020RS = false;

                    mainWindowViewModel.DetectRS232Node(ref notFormatedNameSpaceAxes, ref isDx2020RS);

                    mainWindowViewModel.StopBackgoundWorker();

                    TreeViewManager treeViewManager = new TreeViewManager(mainWindowViewModel, mainTreeView);
                    for (int i = 1; i <= notFormatedNameSpaceAxes.Count(); i++)
                    {
                        if (notFormatedNameSpaceAxes[i - 1] != string.Empty)
                        {
                            treeViewManager.SetFileNames(notFormatedNameSpaceAxes[i - 1], isDx2020RS);

                            treeViewManager.NodeID = (byte)(i);
                            if (mainWindowViewModel.IsEnglishSelected)
                                mainWindowViewModel.SelectedNode = "Node " + i;
                            else
                                mainWindowViewModel.SelectedNode = "Nodo " + i;
                            treeViewManager.BeginAsync();
                            dialogService.ShowDialog<WaitDialog>(mainWindowViewModel, treeViewManager);
                        }
                    }

                    // Unlike the double-click path, the root item goes as soon as any node is
                    // loaded, whatever the connection supports.
                    if (mainWindowViewModel.NodeCount != 0)
                        mainTreeView.Items.Remove(rootItem);
                }
            }

            // Boolean flag, unblock the start of backgroundworker for refresh value both in monitoring and calibration
            mainWindowViewModel.IsDriveConnected = true;
            mainWindowViewModel.bwUploadAll.RunWorkerAsync();

            mainWindowViewModel.RestartBackgoundWorker();
        }

        /// <summary>
        /// Second auto-detect delegate: the same steps as the double-click path, but only when no
        /// node is loaded yet, and with DM2020_RS485 treated like RS232. It always starts the full
        /// upload, even when nodes were already present.
        /// </summary>
        private void AutoDetect2()
        {
            if (mainWindowViewModel.NodeCount == 0)
            {
                if (connectionManager.Connection == null || connectionManager.Connection.IsOffLine) //modificato per bug disconnessione
                {
                    MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowDM2020ConnectionText, UIStrings.DlgShowDM2020ConnectionTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (mainWindowViewModel.NodeCount >= 1 && !connectionManager.Connection.SupportsMultipleNodes)
                {
                    MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowMultipleNodesText, UIStrings.DlgShowMultipleNodesTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                bool error = false;

                List<string> notFormatedNameSpaceAxes = new List<string>();
                List<bool> isDM2020 = new List<bool>();
                bool isDx2020RS = false;
                if (mainWindowViewModel.SelectedInterface == InterfaceType.RS232_Interface || mainWindowViewModel.SelectedInterface == InterfaceType.DM2020_RS485)
                {
                    mainWindowViewModel.DetectRS232Node(ref notFormatedNameSpaceAxes, ref isDx2020RS);
                    isDM2020.Add(isDx2020RS);
                }
                else
                    mainWindowViewModel.SelectNode(ref notFormatedNameSpaceAxes, ref isDM2020, ref error);

                mainWindowViewModel.StopBackgoundWorker();

                TreeViewManager treeViewManager = new TreeViewManager(mainWindowViewModel, mainTreeView);
                for (int i = 1; i <= notFormatedNameSpaceAxes.Count(); i++)
                {
                    if (notFormatedNameSpaceAxes[i - 1] != string.Empty)
                    {
                        treeViewManager.SetFileNames(notFormatedNameSpaceAxes[i - 1],isDM2020[i-1]);

                        // The node ID is first set from the loop index, then replaced by the
                        // Ethernet node count on Ethernet; only other interfaces set the localized
                        // node label.
                        treeViewManager.NodeID = (byte)(i);
                        if (mainWindowViewModel.SelectedInterface == InterfaceType.Ethernet_Interface)
                        {
                            treeViewManager.NodeID = mainWindowViewModel.NodeID = (byte)(mainWindowViewModel.EthNodeList.Count);
                        }
                        else
                        {
                            if (mainWindowViewModel.IsEnglishSelected)
                                mainWindowViewModel.SelectedNode = "Node " + i;
                            else
                                mainWindowViewModel.SelectedNode = "Nodo " + i;
                        }

                        treeViewManager.BeginAsync();
                        dialogService.ShowDialog<WaitDialog>(mainWindowViewModel, treeViewManager);
                    }
                }

                if (mainWindowViewModel.NodeCount >= 1 && !connectionManager.Connection.SupportsMultipleNodes)
                {
                    mainTreeView.Items.Remove(rootItem);
                }
            }
            // Boolean flag, unblock the start of backgroundworker for refresh value both in monitoring and calibration
            mainWindowViewModel.IsDriveConnected = true;
            mainWindowViewModel.bwUploadAll.RunWorkerAsync();
        }

        /// <summary>Called when user selects File->Open</summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // File-open only acts when there is no connection and offline mode is off. After a Yes
            // to the prompt it switches mode and loads a file chosen in the dialog.
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            if (!connectionManager.IsConnected && !mainWindowViewModel.OffLineMode)
            {
                MWDriveResources mwDrive = new MWDriveResources();
                // The thread waits 300 ms before the prompt is shown.
                Thread.Sleep(300);
                MessageBoxResult messageBoxResult = MessageBox.Show(Application.Current.MainWindow, mwDrive.GetDlgShowOfflineModeText, mwDrive.GetDlgShowOfflineModeTitle, MessageBoxButton.YesNo, MessageBoxImage.Information);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    mainWindowViewModel.SwitchModeExecuted();
                    // The dialog starts in the Version folder next to the running executable and
                    // lists only .zhm files.
                    dialog.InitialDirectory = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\\Version";
                    dialog.Filter = "Valrolor Files (*.zhm)|*.zhm";
                    TreeViewManager treeViewManager = new TreeViewManager(mainWindowViewModel, mainTreeView);
                    // A cancelled dialog still starts the manager, with an empty file name.
                    if (dialog.ShowDialog() == true)
                        treeViewManager.SetFileNames(dialog.FileName);
                    else
                        treeViewManager.SetFileNames(string.Empty);
                    treeViewManager.BeginAsync();
                    dialogService.ShowDialog<WaitDialog>(mainWindowViewModel, treeViewManager);
                }
            }
        }

        private void CloseProgram_Click(object sender, RoutedEventArgs e)
        {
            // SMI communication is activated before the application shuts down; Window_Closing
            // does the same before disposing the view model.
            mainWindowViewModel.ActivateSMICommunication();
            Application.Current.Shutdown();
        }

        /// <summary>Called when user selects "Help" menu item</summary>
        private void CallHelp_Click(object sender, RoutedEventArgs e)
        {
            // Convert.ToString gives an empty string for a null culture, so only an explicit it-IT
            // culture selects the Italian help file.
            if (Convert.ToString(Valrolor.DriveManager.Properties.Resources.Culture) == "it-IT")
                System.Windows.Forms.Help.ShowHelp(null, "Dx2020GUI_IT.chm");
            else
                System.Windows.Forms.Help.ShowHelp(null, "Dx2020GUI_EN.chm");
        }

        /// <summary>
        /// The root item's header is a node view model, built from the connect tooltip text and the
        /// view model's current NodeID, so the tree template renders it. Its title is taken from
        /// the view model's own name.
        /// </summary>
        private TreeViewItem createRootItem(string imagePath)
        {
            ObservableCollection<KeyValuePair<string, byte>> ids = new ObservableCollection<KeyValuePair<string, byte>>();
            ids.Add(new KeyValuePair<string, byte>(mainWindowViewModel.SelectedNode, mainWindowViewModel.NodeID));
            MWDriveResources drvResources = new MWDriveResources();

            AbstractViewModel viewModel = new NodeViewModel(drvResources.getToolTipConnect, mainWindowViewModel.NodeID);

            TreeViewItem item = new TreeViewItem();
            item.Header = viewModel;

            viewModel.Image = createImage(imagePath);
            viewModel.Title = viewModel.ViewModelName;
            item.MouseDoubleClick += new MouseButtonEventHandler(connectItem_MouseDoubleClick);
            return item;
        }

        /// <summary>
        /// BeginInit and EndInit bracket the UriSource assignment. The path is relative, so it is
        /// resolved against the application's resources.
        /// </summary>
        private BitmapImage createImage(string imagePath)
        {

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(imagePath, UriKind.Relative);
            image.EndInit();
            return image;
        }

        /// <summary>
        /// Runs on every window close, including the one after the menu's shutdown, so the SMI
        /// activation can run twice on that path.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            mainWindowViewModel.ActivateSMICommunication();
            mainWindowViewModel.Dispose();
        }

        /// <summary>
        /// Aggiunta per aprire il terminale
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CreateTerminalView();
            mainWindowViewModel.TerminalIsOpen = true;
        }


        /// <summary>
        /// The native handle exists from SourceInitialized on, so this is the earliest point at
        /// which the message hook can be added.
        /// </summary>
        private void win_SourceInitialized(object sender, EventArgs e)
        {
            // Get the handle to this window.
            var MWIESource = (HwndSource)PresentationSource.FromVisual(win);

            // Hook in to it.
            MWIESource.AddHook(WindowProc);
        }

        /// <summary>
        /// Handles only message 0x24 and marks it handled. For every other message it leaves
        /// handled false, so WPF's normal processing still runs.
        /// </summary>
        private static IntPtr WindowProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            if (msg == 0x24)
            {
                WmGetMinMaxInfo(hwnd, lParam);
                handled = true;
            }

            return (IntPtr)0;
        }

        /// <summary>
        /// Rewrites the MINMAXINFO at lParam so a maximized window fills the work area of the
        /// nearest monitor. If no monitor handle comes back, the structure is written back
        /// unchanged.
        /// </summary>
        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {

            var mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            int MONITOR_DEFAULTTONEAREST = 0x00000002;
            var monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {
                var monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                var rcWorkArea = monitorInfo.rcWork;
                var rcMonitorArea = monitorInfo.rcMonitor;

                // Position is the work area's offset inside the monitor and size is the work
                // area's extent. Example: monitor (0, 0, 1920, 1080) with work area (0, 0, 1920,
                // 1040) gives position (0, 0) and size 1920 by 1040.
                mmi.ptMaxPosition.x = System.Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = System.Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = System.Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = System.Math.Abs(rcWorkArea.bottom - rcWorkArea.top);
            }

            // The changed copy must be written back to the caller's memory; Marshal.PtrToStructure
            // only produced a managed copy.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// The window maximizes as soon as it loads; with the hook above, its maximized bounds come
        /// from the work area.
        /// </summary>
        private void win_Loaded(object sender, RoutedEventArgs e)
        {
            win.WindowState = WindowState.Maximized;
        }

        ///removes arrow for additional menu in ToolBar
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Collapsing the OverflowGrid part hides the overflow arrow; a template without that
            // part is left as it is.
            ToolBar toolBar = sender as ToolBar;
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
        }
        
        /// <summary>
        /// Modifiers must equal Control, Alt and Shift exactly, so an extra modifier such as the
        /// Windows key does not match. The flag and the label are only set here and are never
        /// cleared in this window.
        /// </summary>
        private void KeyDownSpecialCombination(object sender, KeyEventArgs e)
        {
            //CTRL+ALT+SHIFT+S
            if (Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift)
                && e.Key == Key.S)
            {
                mainWindowViewModel.IsKeyDownSpecialCombination = true;
                mainWindowViewModel.SpecialModeLabel = "[SEL. OK]";
            }
        }

        private void win_KeyDown(object sender, KeyEventArgs e)
        {
        }
    }
}
