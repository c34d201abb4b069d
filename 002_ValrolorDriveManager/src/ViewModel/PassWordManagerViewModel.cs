/*
 * Checks a typed service password against an expected value built from a fixed prefix and the
 * current local time as HHMM. Both the typed text and the expected value are encrypted with the
 * same key and compared with String.Compare, and the result goes into IsCorrect. The input is
 * cleared after every attempt.
 */
using Valrolor.DriveManager.Resources;
using System;
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    class PassWordManagerViewModel : AbstractViewModel
    {
        #region Fields
        private String pswd;
        private bool isCorrect;

        private DelegateCommand verifyPswd = null;

        #endregion

        #region Properties
        public String Pswd
        {
            get { return pswd; }
            set
            {
                pswd = value;
                OnPropertyChanged("Pswd");
            }
        }

        /// <summary>
        /// IsCorrect raises no PropertyChanged, so the result must be read after the command runs
        /// rather than watched through a binding.
        /// </summary>
        public bool IsCorrect
        {
            get { return isCorrect; }
            set { isCorrect = value; }
        }

        #endregion


        #region Constructor
        public PassWordManagerViewModel()
        {
            IsCorrect = false;
            Pswd = String.Empty;
        }
        #endregion

        #region Commands and event handlers

        #region VerifyPswd
        public ICommand VerifyPswd
        {
            get
            {
                if (verifyPswd == null)
                {
                    verifyPswd = new DelegateCommand(VerifyPswdExecuted, VerifyPswdCanExecute);
                }
                return verifyPswd;
            }
        }

        private bool VerifyPswdCanExecute()
        {
            return true;
        }

        private void VerifyPswdExecuted()
        {
            if (pswd != String.Empty)
            {
                // This overwrites the field with the encrypted form without raising a change; the
                // final Pswd assignment clears it.
                pswd = Service.EncryptDecrypt.Encrypt(pswd, "<ENCRYPTION_KEY>");

                DateTime now = DateTime.Now;
                // Hour and minute come from the local clock with two digits each, so at 09:07 the
                // suffix is 0907. A password typed for one minute fails once the clock moves on to
                // the next.
                String expectedPswd = Service.EncryptDecrypt.Encrypt("<PASSWORD_PREFIX>" + now.Hour.ToString("00") + now.Minute.ToString("00"), "<ENCRYPTION_KEY>");

                if (String.Compare(pswd,expectedPswd) == 0)
                    IsCorrect = true;
                else
                {
                    IsCorrect = false;
                    Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.dlgShowWrongPasswordText, UIStrings.dlgShowWrongPasswordTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else
            {
                // An empty entry only shows this message, and IsCorrect keeps whatever value it
                // had before.
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowPassWordCantBeEmptyText, UIStrings.DlgShowPassWordCantBeEmptyTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // The assignment goes through the property so the bound input is cleared after every
            // attempt.
            Pswd = String.Empty;
        }
        #endregion

        #endregion
    }
}
