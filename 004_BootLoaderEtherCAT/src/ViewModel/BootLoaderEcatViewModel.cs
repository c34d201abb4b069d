/*
 * Drives a four-page wizard: it builds the step view models as a chain, tracks the current page,
 * and moves forward or back through Next and Prev commands that first ask the current page whether
 * it may leave. A page can refuse, allow, or answer later through a callback, and both navigation
 * commands stay disabled while that answer is pending. Port and baud choices made here are saved
 * to the application settings and copied into the second step's temporary fields. Closing asks the
 * user to confirm, then drops the shared connection if one is open.
 */
using BootLoaderEtherCAT.Resources;
using BootLoaderEtherCAT.ViewModel;
using Valrolor.IO;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace BootLoaderEtherCAT.ViewModel
{
    #region ***************BootLoaderEcatViewModel*******************************
    public class BootLoaderEcatViewModel : BaseViewModel
    {
        #region Public Variables

        /// <summary>
        /// Set while the current page has answered WAIT to TryGoNext; it blocks both Next and Prev
        /// until CmdNextCompleted clears it, so the user cannot move while a page is still
        /// deciding.
        /// </summary>
        private bool waitingForNextConfirm = false;

        /// <summary>
        /// Step view models kept as fields so the property setters below can push values straight
        /// into the second step; CreatePages fills them.
        /// </summary>
        private step1ViewModel WM1;
        private step2ViewModel WM2;
        private step3ViewModel WM3;
        private step4ViewModel WM4;

        /// <summary>
        /// Shared connection object from ConnectionManager.getInstance; the first step takes its
        /// connection manager from here.
        /// </summary>
        public ConnectionManager connectionManager = ConnectionManager.getInstance();

        #endregion Public Variables

        #region Private Variables

        private DelegateCommand cmdNext;

        private bool closeProgram = false;

        private bool isKeyDownCombination = false;

        private DelegateCommand cmdPrev;

        private string selectFirmware = string.Empty;

        private string selectionManual = string.Empty;

        private string getProductVersion;

        private ReadOnlyCollection<WizardViewModelBase> pages;

        private string[] portList;

        private string selectedPort;

        private string _selectedBaud;

        private string[] baudList;

        private WizardViewModelBase currentPage;

        private DelegateCommand exitCommand;
        private DelegateCommand closedCommand;
        private DelegateCommand closingCommand;
        private DelegateCommand cancelClosingCommand;

        #endregion Private Variables

        #region Constructor

        /// <summary>
        /// CreatePages must run before any PortList, SelectedPort or BaudList assignment, because
        /// those setters write into WM2. Assigning the first page through the CurrentPage setter
        /// also marks it as current.
        /// </summary>
        public BootLoaderEcatViewModel()
        {
            CreatePages();

            CurrentPage = Pages[0];
        }

        #endregion Constructor

        #region Property

        /// <summary>
        /// Created on first access and cached, so every binding gets the same command instance.
        /// </summary>
        public ICommand CmdNext
        {
            get
            {
                if (cmdNext == null)
                {
                    cmdNext =
                        new DelegateCommand(CmdNextExecuted,
                                            CmdNextCanExecute);
                }
                return this.cmdNext;
            }
        }

        /// <summary>
        /// Next is enabled only when no asynchronous answer is pending and the current page reports
        /// itself valid; with no current page it is disabled.
        /// </summary>
        private bool CmdNextCanExecute()
        {
            if (waitingForNextConfirm)
            {
                return false;
            }
            return CurrentPage != null && CurrentPage.IsValid();
        }

        /// <summary>
        /// Callback handed to TryGoNext for pages that answered WAIT. It clears the wait flag,
        /// advances one page only when the page reported success, and then asks WPF to re-run every
        /// CanExecute, because the flag changes outside normal input and the buttons would
        /// otherwise keep their disabled state.
        /// </summary>
        private void CmdNextCompleted(bool result)
        {
            waitingForNextConfirm = false;
            if (result)
            {
                CurrentPage = Pages[CurrentPageIndex + 1];
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// CanExecute is checked again because the command can be invoked directly. With four pages
        /// the last index is 3: from index 1 the page's TryGoNext decides, ERROR keeps the wizard
        /// on index 1, WAIT defers to CmdNextCompleted, and any other answer moves to index 2. On
        /// index 3 Next closes the connection instead of advancing.
        /// </summary>
        private void CmdNextExecuted()
        {
            if (CmdNextCanExecute())
            {
                if (CurrentPageIndex < Pages.Count - 1)
                {
                    TryGoNextEnum result = CurrentPage.TryGoNext(CmdNextCompleted);
                    if (result == TryGoNextEnum.ERROR)
                    {
                        return;
                    }
                    else if (result == TryGoNextEnum.WAIT)
                    {
                        waitingForNextConfirm = true;
                        return;
                    }

                    CurrentPage = Pages[CurrentPageIndex + 1];
                }
                else
                {
                    OnRequestClose();
                }
            }
        }

        public string SelectFirmware
        {
            get { return selectFirmware; }
            set
            {
                selectFirmware = value;
                OnPropertyChanged("SelectFirmware");
            }
        }

        /// <summary>
        /// Plain flag with no change notification; OnRequestClose sets it when it disconnects.
        /// </summary>
        public bool CloseProgram
        {
            get { return closeProgram; }
            set
            {
                closeProgram = value;
            }
        }

        public bool IsKeyDownCombination
        {
            get { return isKeyDownCombination; }
            set
            {
                isKeyDownCombination = value;
                OnPropertyChanged("IsKeyDownCombination");
            }
        }

        public string SelectionManual
        {
            get { return selectionManual; }
            set
            {
                selectionManual = value;
                OnPropertyChanged("SelectionManual");
            }
        }

        /// <summary>
        /// Disconnects only when a connection is open, and CloseProgram becomes true in that case
        /// alone, so it stays false when nothing was connected.
        /// </summary>
        private void OnRequestClose()
        {
            //close serial port connection
            if (connectionManager.IsConnected)
            {
                CloseProgram = true;
                connectionManager.Disconnect();
            }
        }

        public ICommand CmdPrev
        {
            get
            {
                if (cmdPrev == null)
                {
                    cmdPrev =
                        new DelegateCommand(CmdPrevExecuted,
                                            CmdPrevCanExecute);
                }
                return this.cmdPrev;
            }
        }

        /// <summary>
        /// Prev is disabled while a page's answer is pending and on the first page, whose index is
        /// 0.
        /// </summary>
        private bool CmdPrevCanExecute()
        {
            if (waitingForNextConfirm)
            {
                return false;
            }
            return 0 < CurrentPageIndex;
        }

        private void CmdPrevExecuted()
        {
            if (CmdPrevCanExecute())
            {
                CurrentPage = Pages[CurrentPageIndex - 1];
            }
        }

        /*Return update version of the software*/

        public string GetProductVersion
        {
            // Built on every read from the Windows Forms product version, wrapped as "[V: " plus
            // the version plus "]".
            get
            {
                return "[V: " + System.Windows.Forms.Application.ProductVersion + "]";
            }
            set
            {
                getProductVersion = value;
            }
        }

        /// <summary>
        /// Creates the pages.
        /// </summary>
        private void CreatePages()
        {
            // Each step receives the step before it, and the first receives this view model, so
            // later steps can read values collected earlier; the list order defines page indices 0
            // to 3.
            List<WizardViewModelBase> list =
                new List<WizardViewModelBase>();

            WM1 = new step1ViewModel(this);
            WM2 = new step2ViewModel(WM1);
            WM3 = new step3ViewModel(WM2);
            WM4 = new step4ViewModel(WM3);

            list.Add(WM1);
            list.Add(WM2);
            list.Add(WM3);
            list.Add(WM4);
            pages =
                new ReadOnlyCollection<WizardViewModelBase>(list);
        }

        /// <summary>
        /// Gets a value indicating whether the system is on
        /// last page.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the system is on last page;
        ///     otherwise, <c>false</c>.
        /// </value>
        public bool IsOnLastPage
        {
            // With no current page the index is -1, so this is false.
            get
            {
                return CurrentPageIndex == Pages.Count - 1;
            }
        }

        /// <summary>
        /// Gets the pages.
        /// </summary>
        /// <value>The pages.</value>
        public ReadOnlyCollection<WizardViewModelBase> Pages
        {
            get
            {
                // Lazy fallback; the constructor has normally built the pages already.
                if (pages == null)
                {
                    CreatePages();
                }
                return pages;
            }
        }

        /// <summary>
        /// Gets the index of the current page.
        /// </summary>
        /// <value>The index of the current page.</value>
        private int CurrentPageIndex
        {
            get
            {
                // -1 stands for the no-page state; otherwise the position that IndexOf finds in
                // the read-only page list.
                if (CurrentPage == null)
                {
                    return -1;
                }
                return Pages.IndexOf(CurrentPage);
            }
        }

        /// <summary>
        /// Gets or sets the port list displayed in the Welcome page.
        /// </summary>
        /// <value>The port list.</value>
        public string[] PortList
        {
            get
            {
                return portList;
            }
            set
            {
                // Null and the same array reference are ignored; a new array with identical
                // contents still counts as a change and is forwarded to the second step and
                // announced.
                if (value != null && value != portList)
                {
                    //set list
                    portList = value;

                    WM2.TmpPortList = portList;

                    OnPropertyChanged("PortList");
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected port displayed in the Welcome page.
        /// </summary>
        /// <value>The selected port.</value>
        public string SelectedPort
        {
            get
            {
                return selectedPort;
            }
            set
            {
                // Null or an unchanged port name is ignored. A new port is saved to settings,
                // copied to WM2 and announced, and then the baud rates for that port are fetched
                // so the first of them becomes SelectedBaud, which saves and forwards it in turn.
                if (value != null && value != selectedPort)
                {
                    //set selection
                    selectedPort = value;

                    Properties.Settings.Default.PortName = selectedPort;

                    // write value to pass it between steps.
                    WM2.TmpSelectedPort = selectedPort;

                    OnPropertyChanged("SelectedPort");

                    //calculate available baud rates for selected port
                    BaudList = connectionManager.GetAvailableBaudRates(InterfaceType.EtherCAT_Interface, selectedPort);
                    // An empty rate list leaves the previous baud selection in place.
                    if (BaudList.Length > 0)
                        SelectedBaud = BaudList[0];
                }
            }
        }

        public string SelectedBaud
        {
            get
            {
                return _selectedBaud;
            }
            set
            {
                // Null and unchanged values are skipped, so settings and WM2 are written only when
                // the baud really changes.
                if (value != null && value != _selectedBaud)
                {
                    _selectedBaud = value;
                    //save default value
                    Properties.Settings.Default.BaudRate = _selectedBaud;

                    // write value to pass it between steps.
                    WM2.TmpSelectedBaud = _selectedBaud;

                    OnPropertyChanged("SelectedBaud");
                }
            }
        }

        public string[] BaudList
        {
            get
            {
                return baudList;
            }
            set
            {
                // Same reference test as PortList: only a different non-null array replaces the
                // list and reaches WM2.
                if (value != null && value != baudList)
                {
                    //set list
                    baudList = value;

                    WM2.TmpBaudList = baudList;

                    OnPropertyChanged("BaudList");
                }
            }
        }

        #region CurrentPage property with support for PropertyChanged event

        /// <summary>
        /// Gets the current page, which is displayed in the View.
        /// </summary>
        /// <value>The current page.</value>
        public WizardViewModelBase CurrentPage
        {
            get
            {
                return currentPage;
            }
            // Private so that only the navigation code changes pages. The old page is unmarked
            // before the new one is marked, so at most one page has IsCurrentPage true;
            // IsOnLastPage is raised too because it is derived from the current page.
            private set
            {
                //Check whether there is an update
                if (value == currentPage)
                {
                    return;
                }

                //set IsCurrentPage to false for current page
                if (currentPage != null)
                {
                    currentPage.IsCurrentPage = false;
                }

                currentPage = value;

                //set IsCurrentPage to true for current page
                if (currentPage != null)
                {
                    currentPage.IsCurrentPage = true;
                }
                OnPropertyChanged("CurrentPage");

                OnPropertyChanged("IsOnLastPage");
            }
        }

        #endregion CurrentPage property with support for PropertyChanged event

        #endregion

        public ICommand ExitCommand
        {
            get
            {
                if (exitCommand == null)
                {
                    exitCommand = new DelegateCommand(
                        Exit);
                }
                return exitCommand;
            }
        }

        /// <summary>
        /// Shuts the whole application down directly, without the confirmation that ClosingCommand
        /// asks for.
        /// </summary>
        private void Exit()
        {
            System.Windows.Application.Current.Shutdown();
        }

        #region ClosedCommand

        /// <summary>
        /// Gets the ClosedCommand which is executed when the window is closed.
        /// </summary>
        public ICommand ClosedCommand
        {
            get
            {
                if (closedCommand == null)
                {
                    closedCommand = new DelegateCommand(Closed);
                }
                return closedCommand;
            }
        }

        private void Closed()
        {
        }

        #endregion ClosedCommand

        #region ClosingCommand

        /// <summary>
        /// Gets the ClosingCommand which is executed when the window, that contains
        /// the VM, is closing.
        /// </summary>
        public ICommand ClosingCommand
        {
            get
            {
                if (closingCommand == null)
                {
                    closingCommand = new DelegateCommand(
                        ExecuteClosing,
                        CanExecuteClosing);
                }
                return closingCommand;
            }
        }

        /// <summary>
        /// Releases the connection through the same path as pressing Next on the last page.
        /// </summary>
        private void ExecuteClosing()
        {
            OnRequestClose();
        }

        /// <summary>
        /// The exit confirmation is asked inside the CanExecute check, so the dialog appears
        /// whenever the command's availability is evaluated, and only a Yes answer lets
        /// ExecuteClosing run.
        /// </summary>
        private bool CanExecuteClosing()
        {
            MWResources mwres = new MWResources();
            MessageBoxResult messageBoxResult = Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, mwres.RDlgShowSureToExitText,
                                                                            mwres.RDlgShowSureToExitTitle,
                                                                    MessageBoxButton.YesNo,
                                                                    MessageBoxImage.Warning);

            // Process message box results
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion ClosingCommand

        #region CancelClosingCommand

        /// <summary>
        /// Gets the CancelClosingCommand which is executed when closing the window that contains the VM is cancelled.
        /// </summary>
        public ICommand CancelClosingCommand
        {
            get
            {
                if (cancelClosingCommand == null)
                {
                    cancelClosingCommand = new DelegateCommand(CancelClosing);
                }
                return cancelClosingCommand;
            }
        }

        private void CancelClosing()
        {
        }
        #endregion CancelClosingCommand
    }

    #endregion ***************BootLoaderEcatViewModel*******************************
}
