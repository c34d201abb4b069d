/*
 * Declares a callback that reports a boolean result, and a three-valued outcome (OK, ERROR, WAIT)
 * used when trying to advance, and the wizard view model that chains the four steps and moves
 * between them: Next asks the current page first, Prev goes back, Exit ends the program.
 */
using System;
using System.Windows;
using System.Timers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using BootLoaderCAN.HexFile;
using BootLoaderCAN.Resources;
using Microsoft.Win32;
using Valrolor.IO;
using Valrolor.IO.CAN;

namespace BootLoaderCAN.ViewModel
{
    public delegate void GoNextDelegate(Boolean result);

    #region try go next enum
    public enum TryGoNextEnum
    {
        OK,
        ERROR,
        WAIT
    }
    #endregion

    public class BootLoaderViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared connection object; the first step takes its connection manager from here.
        /// </summary>
        public ConnectionManager connectionManager = ConnectionManager.getInstance();

        /// <summary>
        /// Set while the current page has answered WAIT; Next and Prev stay disabled until the
        /// page calls back.
        /// </summary>
        private bool waitingForNextConfirm = false;

        private ReadOnlyCollection<WizardViewModelBase> pages;
        private WizardViewModelBase currentPage;
        private DelegateCommand cmdNext;
        private DelegateCommand cmdPrev;
        private DelegateCommand exitCommand;

        public BootLoaderViewModel()
        {
            step1ViewModel vm1 = new step1ViewModel(this);
            step2ViewModel vm2 = new step2ViewModel(vm1);
            step3ViewModel vm3 = new step3ViewModel(vm2);
            step4ViewModel vm4 = new step4ViewModel(vm3);
            pages = new ReadOnlyCollection<WizardViewModelBase>(new List<WizardViewModelBase> { vm1, vm2, vm3, vm4 });
            CurrentPage = pages[0];
        }

        public ReadOnlyCollection<WizardViewModelBase> Pages
        {
            get { return pages; }
        }

        /// <summary>
        /// The page shown; setting it marks the old page as not current before marking the new one.
        /// </summary>
        public WizardViewModelBase CurrentPage
        {
            get { return currentPage; }
            private set
            {
                if (value == currentPage)
                {
                    return;
                }
                if (currentPage != null)
                {
                    currentPage.IsCurrentPage = false;
                }
                currentPage = value;
                if (currentPage != null)
                {
                    currentPage.IsCurrentPage = true;
                }
                OnPropertyChanged("CurrentPage");
                OnPropertyChanged("IsOnLastPage");
            }
        }

        public bool IsOnLastPage
        {
            get { return CurrentPageIndex == Pages.Count - 1; }
        }

        private int CurrentPageIndex
        {
            get { return CurrentPage == null ? -1 : Pages.IndexOf(CurrentPage); }
        }

        public ICommand CmdNext
        {
            get
            {
                if (cmdNext == null)
                {
                    cmdNext = new DelegateCommand(CmdNextExecuted, CmdNextCanExecute);
                }
                return cmdNext;
            }
        }

        public ICommand CmdPrev
        {
            get
            {
                if (cmdPrev == null)
                {
                    cmdPrev = new DelegateCommand(CmdPrevExecuted, CmdPrevCanExecute);
                }
                return cmdPrev;
            }
        }

        public ICommand ExitCommand
        {
            get
            {
                if (exitCommand == null)
                {
                    exitCommand = new DelegateCommand(Exit);
                }
                return exitCommand;
            }
        }

        private bool CmdNextCanExecute()
        {
            if (waitingForNextConfirm)
            {
                return false;
            }
            return CurrentPage != null && CurrentPage.IsValid();
        }

        /// <summary>
        /// On every page but the last the page's TryGoNext decides: ERROR stays, WAIT waits for
        /// CmdNextCompleted, OK moves on. On the last page Next closes the connection.
        /// </summary>
        private void CmdNextExecuted()
        {
            if (!CmdNextCanExecute())
            {
                return;
            }
            if (CurrentPageIndex < Pages.Count - 1)
            {
                TryGoNextEnum result = CurrentPage.TryGoNext(CmdNextCompleted);
                if (result == TryGoNextEnum.ERROR)
                {
                    return;
                }
                if (result == TryGoNextEnum.WAIT)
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

        private void CmdNextCompleted(bool result)
        {
            waitingForNextConfirm = false;
            if (result)
            {
                CurrentPage = Pages[CurrentPageIndex + 1];
            }
            CommandManager.InvalidateRequerySuggested();
        }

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

        internal void OnRequestClose()
        {
            if (connectionManager.IsConnected)
            {
                connectionManager.Disconnect();
            }
        }

        private void Exit()
        {
            OnRequestClose();
            System.Windows.Application.Current.Shutdown();
        }
    }
}
