/*
 * Runs a background loop about every 1.2 seconds. The loop first finds a usable interface, then
 * checks the health of the open link. If the link is dead, has too many errors or has a hardware
 * fault, the loop disconnects it and drops the UI back to normal access. For an EtherCAT link it
 * also logs emergency messages and compares the slave count with the node list. For an Ethernet
 * link it pings each gateway and disables nodes whose gateway keeps failing. When a pass finds the
 * link healthy and suspendChecker is signaled, it drains each drive's event log into that axis's
 * logger and rewrites the access-level heartbeat object. UI changes are always posted through the
 * dispatcher captured at construction.
 */
using Valrolor.DriveManager.Converter;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.ViewModel.Logging;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.IO.EtherCAT;
using Valrolor.IO.Ethernet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    public class ConnectionChecker : SuspendableThread
    {
        private ConnectionManager connectionManager = null;
        private MainWindowViewModel mainWindowViewModel = null;
        private System.Windows.Threading.Dispatcher _dispatcher;
        /// <summary>
        /// This is a manual-reset handle that starts unsignaled. The log and heartbeat pass runs
        /// only in those iterations where the handle is signaled within the 100 ms wait. It stays
        /// signaled until something resets it.
        /// </summary>
        public System.Threading.EventWaitHandle suspendChecker;
        /// <summary>
        /// A single instance is shared by all axes. After each call to ReadMessageByCode, its
        /// InfoType decides which log level the message is written at.
        /// </summary>
        private LogEventViewModel ELog = new LogEventViewModel();
        private MinutesConverter cnvTime = new MinutesConverter();
        /// <summary>
        /// Counts drive events across all axes and is never reset. It is formatted as "0#", so 1
        /// shows as "01" and 123 shows as "123".
        /// </summary>
        private int LogCount = 1;
        /// <summary>
        /// The node IP for the disconnection dialog. It is written on the dispatcher thread just
        /// before NotifyDisconnectionMessage runs, so each queued call shows its own node.
        /// </summary>
        private static string IpToDisplay;

        private delegate void GenericDelegate();

        /// <summary>
        /// Dispatcher.CurrentDispatcher belongs to the constructing thread, so every BeginInvoke in
        /// this class runs on the thread that created the checker.
        /// </summary>
        public ConnectionChecker(MainWindowViewModel mainWindowViewModel) : base()
        {
            this.connectionManager = ConnectionManager.getInstance();
            this.mainWindowViewModel = mainWindowViewModel;
            this._dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            this.log = log4net.LogManager.GetLogger("Connection Monitor");
            this.suspendChecker = new EventWaitHandle(false, EventResetMode.ManualReset);
        }

        /// <summary>
        /// Runs on the dispatcher thread. It shows a warning box owned by the main window, and
        /// shows nothing while IpToDisplay is null.
        /// </summary>
        void NotifyDisconnectionMessage()
        {
            if (IpToDisplay != null)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, IpToDisplay + UIStrings.DlgShowEthNodeDisonnected, UIStrings.DlgShowSDOTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        protected override void OnDoWork()
        {
            // Sets this thread's UI culture so that the UIStrings texts logged from it use the
            // application culture.
            System.Threading.Thread.CurrentThread.CurrentUICulture = Valrolor.DriveManager.Properties.Settings.Default.ApplicationCulture;
            try
            {
                bool hasError;

                // These two fixed values are written to the "pwd" object by the heartbeat, one for
                // each access level. See the checks further down.
                uint _objDefaultMode = 0x815;
                uint _objFsiMode = 0x7031622;

                // One pass lasts about 1200 ms, plus up to 100 ms of waiting for suspendChecker. A
                // pass that fails to detect an interface waits another 2000 ms.
                while (HasTerminateRequest() == false)
                {
                    // A true result from SuspendIfNeeded ends the loop instead of only pausing it.
                    if (SuspendIfNeeded())
                    {
                        break;
                    }

                    // Cleared at the start of every pass. It is set to true only on the path where
                    // the link is still connected and shows no hardware error, no error counter
                    // above 3 and no lost sync. Only then does the log and heartbeat pass run.
                    hasError = false;

                    // With an empty node list, the pass does nothing except sleep.
                    if (mainWindowViewModel.NodeList.Count != 0)
                    {

                        // When no interface can be used, the loop tries to detect one. A success
                        // asks WPF to requery its commands so that connect actions can enable. A
                        // failure adds a 2 s pause before the next pass.
                        if (this.connectionManager.CanConnect == false)
                        {
                            this.connectionManager.DetectInterface();
                            if (this.connectionManager.CanConnect)
                            {
                                this._dispatcher.BeginInvoke(new GenericDelegate(CommandManager.InvalidateRequerySuggested), null);
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(2000);
                            }
                        }
                        else
                        {
                            if (connectionManager.IsConnected)
                            {
                                // Holding the connection object's lock keeps other code that locks
                                // the same object out while the health checks and disconnects run.
                                // The 100 ms wait and the log pass come after the lock is
                                // released.
                                lock (this.connectionManager.Connection)
                                {
                                    if (this.connectionManager.Connection is EtherCATConnection)
                                    {
                                        EtherCATConnection connection = this.connectionManager.Connection as EtherCATConnection;
                                        // When the link is dead, it is disconnected but CanConnect
                                        // stays true, so the next pass does not run interface
                                        // detection again. The access level goes back to normal at
                                        // DataBind priority on the UI thread, and the commands are
                                        // requeried.
                                        if (connection.IsAlive() == false)
                                        {
                                            this.connectionManager.Disconnect();
                                            this.connectionManager.CanConnect = true;
                                            log.Error("Invalid status error");
                                            mainWindowViewModel.DeviceConnected = false;
                                            _dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, new System.Threading.ThreadStart(delegate ()
                                            {
                                                AbstractViewModel.AccessMode = AbstractViewModel.AccessLevel.NORMAL_LEVEL;
                                            }));
                                            _dispatcher.BeginInvoke(new GenericDelegate(CommandManager.InvalidateRequerySuggested), null);
                                        }
                                        else
                                        {
                                            // Collects pending emergency messages and then logs
                                            // each one as a warning until the stack is empty.
                                            connection.CheckEmergencies();
                                            while (connection.ErrorStack.Count > 0)
                                            {
                                                string current_error = connection.ErrorStack.Pop();
                                                // Drops the last character of the message. Any
                                                // message that contains "EMERGENCY" is then cut to
                                                // start at that word, which is renamed. For example,
                                                // "n2 EMERGENCY x;" becomes "EMCY PROTOCOL x".
                                                current_error = current_error.Remove(current_error.Length - 1, 1);
                                                if (current_error.Contains("EMERGENCY"))
                                                {
                                                    current_error = current_error.Substring(current_error.IndexOf("EMERGENCY"));
                                                    current_error = current_error.Replace("EMERGENCY", "EMCY PROTOCOL");
                                                }
                                                log.Warn(current_error);
                                            }

                                            // If the bus reports a different number of slaves than
                                            // there are nodes, the link is torn down the same way
                                            // as a dead link. For example, 3 slaves on the bus
                                            // with 2 known nodes causes a disconnect.
                                            if (connection.SlaveCount != mainWindowViewModel.NodeList.Count && mainWindowViewModel.NodeList.Count > 0)
                                            {
                                                this.connectionManager.Disconnect();
                                                this.connectionManager.CanConnect = true;
                                                log.Error("Wrong slave count");
                                                mainWindowViewModel.DeviceConnected = false;
                                                _dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, new System.Threading.ThreadStart(delegate ()
                                                {
                                                    AbstractViewModel.AccessMode = AbstractViewModel.AccessLevel.NORMAL_LEVEL;
                                                }));

                                                _dispatcher.BeginInvoke(new GenericDelegate(CommandManager.InvalidateRequerySuggested), null);
                                            }
                                        }
                                    }
                                    else if (this.connectionManager.Connection is EthernetConnection)
                                    {
                                        // Waits at most 1 s for the node list. The finally block
                                        // calls Monitor.Exit only when the lock was taken, because
                                        // it lies inside the if.
                                        if (Monitor.TryEnter(mainWindowViewModel.NodeList, new TimeSpan(0, 0, 1))) // If this is not accessible just skip this iteration
                                        {
                                            try
                                            {
                                                EthernetConnection connection = this.connectionManager.Connection as EthernetConnection;
                                                lock (connection.eoeGatewayList)
                                                {
                                                    List<CommunicationNode> NodesToDisable = new List<CommunicationNode>();
                                                    List<EoESDOGateway> GatewaysWithErrors = new List<EoESDOGateway>();
                                                    // Both loops run over ToArray copies, so they walk
                                                    // fixed snapshots of the gateway list and the node
                                                    // list.
                                                    foreach (EoESDOGateway gateway in connection.eoeGatewayList.ToArray())
                                                    {
                                                        foreach (CommunicationNode node in mainWindowViewModel.NodeList.ToArray())
                                                        {
                                                            if (gateway.NodeID == node.NodeID)
                                                            {
                                                                // A node that was disabled on the last pass and is
                                                                // enabled now gets its gateway's transmit and
                                                                // timeout counters cleared, so old errors cannot
                                                                // disable it again straight away.
                                                                if (node.IsNodeDisabled == false)
                                                                {
                                                                    if (node.WasNodeDisabled == true)
                                                                    {
                                                                        if (gateway.NodeID == node.NodeID)
                                                                        {
                                                                            gateway.TransmitError = gateway.TimeoutError = 0;
                                                                        }
                                                                    }
                                                                }
                                                                // Stores this pass's state, so that the next pass
                                                                // can see the change from disabled to enabled.
                                                                node.WasNodeDisabled = node.IsNodeDisabled;

                                                                // Ping failures are counted only while they happen
                                                                // in a row, because any successful ping sets the
                                                                // count back to 0.
                                                                if (!connection.TryPingIP(gateway.GetIP(), 500))
                                                                {
                                                                    gateway.PingError++;
                                                                }
                                                                else
                                                                {
                                                                    gateway.PingError = 0;
                                                                }

                                                                // The gateway is marked failing on the fourth error
                                                                // of any kind, because each limit is "> 3", or when
                                                                // its server is not connected. A node that is
                                                                // already disabled is not added again.
                                                                if (gateway.TransmitError > 3 || gateway.TimeoutError > 3 || !gateway.isServerConnected || gateway.PingError > 3)
                                                                {
                                                                    if (gateway.NodeID == node.NodeID) //Double check because this lock may make a node to be disabled
                                                                    {
                                                                        if (node.IsNodeDisabled == false)
                                                                        {
                                                                            NodesToDisable.Add(node);
                                                                            GatewaysWithErrors.Add(gateway);
                                                                            // Leaves the node loop after the first failing node
                                                                            // for this gateway, so each gateway adds at most one
                                                                            // entry.
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // NodesToDisable and GatewaysWithErrors are always
                                                    // filled in pairs, so position index in one list
                                                    // matches the same position in the other.
                                                    if (NodesToDisable.Count > 0)
                                                    {
                                                        int index = 0;
                                                        foreach (CommunicationNode node in NodesToDisable)
                                                        {
                                                            string ipToShow = node.EthIp;
                                                            // The warning is queued before the gateway is
                                                            // disconnected. It carries this node's IP and sets
                                                            // IpToDisplay when the dispatcher gets to it.
                                                            _dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new GenericDelegate(delegate ()
                                                            {
                                                                IpToDisplay = ipToShow;
                                                                NotifyDisconnectionMessage();
                                                            }));
                                                            connection.Disconnect(GatewaysWithErrors[index++]);
                                                            // Every axis of the matching node is marked
                                                            // disabled, and a tree view refresh is queued once
                                                            // per axis. The node is marked disabled after its
                                                            // axes, and later passes skip it.
                                                            foreach (CommunicationNode listedNode in mainWindowViewModel.NodeList)
                                                            {
                                                                if (listedNode.NodeID == node.NodeID)
                                                                {
                                                                    foreach (DriveAxis nodeAxis in listedNode)
                                                                    {
                                                                        nodeAxis.IsDisabled = true;
                                                                        _dispatcher.BeginInvoke(new MainWindowViewModel.RefreshTV(mainWindowViewModel.RefreshTreeView), false);
                                                                    }
                                                                    listedNode.IsNodeDisabled = true;
                                                                }
                                                            }
                                                            // When disconnecting this gateway leaves the manager
                                                            // with no connection at all, the UI is reset the
                                                            // same way as for a timeout.
                                                            if (!this.connectionManager.IsConnected)
                                                            {
                                                                mainWindowViewModel.DeviceConnected = false;
                                                                log.Error(UIStrings.labelTimeOutError);
                                                                _dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, new System.Threading.ThreadStart(delegate ()
                                                                {
                                                                    AbstractViewModel.AccessMode = AbstractViewModel.AccessLevel.NORMAL_LEVEL;
                                                                }));
                                                                _dispatcher.BeginInvoke(new GenericDelegate(CommandManager.InvalidateRequerySuggested), null);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            finally
                                            {
                                                Monitor.Exit(mainWindowViewModel.NodeList);
                                            }
                                        }
                                    }

                                    // This check runs for every kind of connection. A hardware
                                    // error sets CanConnect to false, so the next pass goes back
                                    // to interface detection.
                                    if (this.connectionManager.Connection.HasHardwareError)
                                    {
                                        this.connectionManager.Disconnect();
                                        this.connectionManager.CanConnect = false;
                                        log.Error("Hardware error");
                                        mainWindowViewModel.DeviceConnected = false;
                                        _dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, new System.Threading.ThreadStart(delegate ()
                                        {
                                            AbstractViewModel.AccessMode = AbstractViewModel.AccessLevel.NORMAL_LEVEL;
                                        }));
                                        _dispatcher.BeginInvoke(new GenericDelegate(CommandManager.InvalidateRequerySuggested), null);
                                    }
                                    else
                                    {
                                        // A link with more than 3 transmit or timeout errors is
                                        // disconnected. The UI is reset only if the manager
                                        // reports no remaining connection afterwards.
                                        if (this.connectionManager.Connection.TransmitError > 3 || this.connectionManager.Connection.TimeoutError > 3)
                                        {
                                            this.connectionManager.Disconnect();

                                            if (this.connectionManager.IsConnected == false)
                                            {
                                                mainWindowViewModel.DeviceConnected = false;
                                                log.Error(UIStrings.labelTimeOutError);
                                                _dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, new System.Threading.ThreadStart(delegate ()
                                                {
                                                    AbstractViewModel.AccessMode = AbstractViewModel.AccessLevel.NORMAL_LEVEL;
                                                }));
                                                _dispatcher.BeginInvoke(new GenericDelegate(CommandManager.InvalidateRequerySuggested), null);
                                            }
                                        }
                                        else
                                        {
                                            // When sync is lost, the channel buffer is reset.
                                            // hasError stays false, so this pass skips the log and
                                            // heartbeat work.
                                            if (this.connectionManager.Connection.LostSync)
                                            {
                                                this.connectionManager.resetChannelBuffer();
                                            }
                                            else if (this.connectionManager.IsConnected)
                                            {
                                                hasError = true;
                                            }
                                        }
                                    }
                                }

                                if (this.suspendChecker.WaitOne(100))
                                {
                                    if (hasError == true) // if no error on connection
                                    {
                                        // Each boot message is logged once and then cleared, so it
                                        // is not logged again on the next pass.
                                        if (this.connectionManager.Connection.BootingMessage != string.Empty)
                                        {
                                            log.Info("[CAN Bus] :: " + this.connectionManager.Connection.BootingMessage);
                                            this.connectionManager.Connection.BootingMessage = string.Empty;
                                        }

                                        // Holds the axis list for the whole pass and skips
                                        // disabled axes. The axis named "psu" gets only a
                                        // reachability check. Every other axis has its event log
                                        // drained and its heartbeat written.
                                        lock (mainWindowViewModel.TotalAxisList)
                                        {
                                            foreach (DriveAxis _da in mainWindowViewModel.TotalAxisList)
                                            {
                                                if (_da.IsDisabled == false)
                                                {
                                                    if (String.Compare(_da.AxisName, "psu") != 0)
                                                    {
                                                        // Any of these lookups can return null. Only
                                                        // entryCount and entryPwd are checked before they
                                                        // are used, and entryMsg and entryTime are read only
                                                        // inside the loop that entryCount guards.
                                                        ODEntry entryCount = _da.OD.findObject("log_count");
                                                        ODEntry entryMsg = _da.OD.findObject("log_msg");
                                                        ODEntry entryTime = _da.OD.findObject("log_time");
                                                        ODEntry entryPwd = _da.OD.findObject("pwd");

                                                        if (entryCount != null)
                                                        {
                                                            // Reads the pending-event count. The loop reads the
                                                            // message code and the time, logs one line and reads
                                                            // the count again. It ends when the re-read count is
                                                            // 0 or the upload of the message fails. The results
                                                            // of the time and count uploads are not checked.
                                                            int result = _da.Handler.SDOUpload(entryCount);
                                                            while ((((ushort)entryCount.getValue()) > 0) && (result == 0))
                                                            {
                                                                result = _da.Handler.SDOUpload(entryMsg);
                                                                uint entryMsgValue = ((uint)entryMsg.getValue());
                                                                _da.Handler.SDOUpload(entryTime);

                                                                // ReadMessageByCode also sets ELog.InfoType. An
                                                                // InfoType other than the three handled in the
                                                                // switch means the message is not logged at all.
                                                                string Msg = ELog.ReadMessageByCode(entryMsgValue, _da);

                                                                // Gives, for example, "[ 01 ] : Time: <converted
                                                                // time>" followed by a tab and the message. A null
                                                                // result from Convert leaves the time part empty.
                                                                Msg = "[ " + LogCount.ToString("0#") + " ] : Time: " + cnvTime.Convert(entryTime.getValue())?.ToString() + "\t" + Msg;

                                                                switch (ELog.InfoType)
                                                                {
                                                                    case InfoTypeEnum.Error:
                                                                        _da.LogAxis.Error(Msg);
                                                                        break;
                                                                    case InfoTypeEnum.Info:
                                                                        _da.LogAxis.Info(Msg);
                                                                        break;
                                                                    case InfoTypeEnum.Warning:
                                                                        _da.LogAxis.Warn(Msg);
                                                                        break;
                                                                }

                                                                LogCount++;
                                                                _da.Handler.SDOUpload(entryCount);
                                                            }
                                                            // Overrun and frame errors are read only after the
                                                            // event log has been drained, and they are logged
                                                            // for this axis.
                                                            if (_da.Handler.HasErrorOverrun == true)
                                                            {
                                                                _da.LogAxis.Error(ELog.GetHasErrorOverrun(_da.Handler));
                                                            }
                                                            if (ELog.GetCanMsgFrameB(_da.Handler))
                                                            {
                                                                _da.LogAxis.Error(ELog.GetCanMsgFrameS(_da.Handler));
                                                            }

                                                            // The heartbeat is skipped for axes reached through
                                                            // a master. Other axes get it only when they have a
                                                            // "pwd" object.
                                                            if (_da.Type != DriveAxis.AxisType.SLAVE_TROUGH_MASTER &&
                                                                _da.Type != DriveAxis.AxisType.GRID_TROUGH_MASTER)
                                                            {
                                                                /* Heart beat mechanism */
                                                                if (entryPwd != null)
                                                                {
                                                                    //Avoids the same object from being accessed
                                                                    lock (entryPwd)
                                                                    {
                                                                        // The heartbeat runs only when "pwd" could be read.
                                                                        // At normal access, any value other than 4 is
                                                                        // overwritten with _objDefaultMode. At advanced
                                                                        // access, any value other than 7 is overwritten with
                                                                        // _objFsiMode. Any other access level writes
                                                                        // nothing.
                                                                        result = _da.Handler.SDOUpload(entryPwd);
                                                                        if (result == 0)
                                                                        {
                                                                            uint entryPwdValue = ((uint)entryPwd.getValue());
                                                                            if ((AbstractViewModel.AccessMode == AbstractViewModel.AccessLevel.NORMAL_LEVEL) && (entryPwdValue != 4))
                                                                            {
                                                                                result = _da.Handler.SDODownload(entryPwd, _objDefaultMode);
                                                                            }
                                                                            if ((AbstractViewModel.AccessMode == AbstractViewModel.AccessLevel.ADVANCED_LEVEL) && (entryPwdValue != 7))
                                                                            {
                                                                                result = _da.Handler.SDODownload(entryPwd, _objFsiMode);
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // For the "psu" axis, a failed read of the node ID
                                                        // object is logged as a connection error. Overrun
                                                        // and frame errors are then checked as for the other
                                                        // axes.
                                                        ODEntry nodeIdOd = _da.OD.findObject("ODE_CANnodeID");
                                                        int result = _da.Handler.SDOUpload(nodeIdOd);
                                                        if (result != 0)
                                                        {
                                                            String current_error = "Connection Error";
                                                            _da.LogAxis.Error(current_error);
                                                        }
                                                        if (_da.Handler.HasErrorOverrun == true)
                                                        {
                                                            _da.LogAxis.Error(ELog.GetHasErrorOverrun(_da.Handler));
                                                        }
                                                        if (ELog.GetCanMsgFrameB(_da.Handler))
                                                        {
                                                            _da.LogAxis.Error(ELog.GetCanMsgFrameS(_da.Handler));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The 1200 ms pause runs on every pass, including passes that only detected an
                    // interface or skipped the node list.
                    System.Threading.Thread.Sleep(1200);
                }
            }
            finally
            {
                // The finally block has no catch, so the exit is logged even when an exception
                // ends the loop, and the exception is still passed on.
                log.Debug("Exiting ThreadEntry()...");
            }
        }
    }
}
