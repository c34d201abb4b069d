/*
 * Checks a password typed into a bound field against one built from the current local time. The
 * VerifyPswd command encrypts both the input and the expected text with the same key and compares
 * the two results. It sets IsCorrect, shows a message box when the input is wrong or empty, and
 * clears the field after every attempt.
 */
using System;

using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
namespace Valrolor.DriveManager.ViewModel
{
    class PassWordManagerViewModel : AbstractViewModel
    {
        private string pswd;
        /// <summary>
        /// Result of the last check. It starts false and is only set by VerifyPswdExecuted.
        /// </summary>
        private bool isCorrect;
        private DelegateCommand verifyPswd;

        public string Pswd
        {
            get
            {
                return pswd;
            }
            set
            {
                pswd = value;
                OnPropertyChanged("Pswd");
            }
        }

        public bool IsCorrect
        {
            get
            {
                return isCorrect;
            }
            // Unlike Pswd, this setter raises no PropertyChanged, so bound controls are not told
            // when the value changes.
            set
            {
                isCorrect = value;
            }
        }

        public PassWordManagerViewModel()
		{
            this.IsCorrect = false;
            this.Pswd = string.Empty;
        }


        /// <summary>
		/// Gets the command that verifies the password
		/// </summary>
		public ICommand VerifyPswd
        {
			get
            {
				// Built on first access, and the same instance is returned after that.
				if (verifyPswd == null)
					verifyPswd = new DelegateCommand(new Action(VerifyPswdExecuted), new Func<bool>(VerifyPswdCanExecute));
				return verifyPswd;
			}
		}

		private bool VerifyPswdCanExecute()
		{
			return true;
		}

		private void VerifyPswdExecuted()
		{
            // Empty input skips the comparison entirely and leaves IsCorrect as it was.
            if (this.pswd != string.Empty)
            {
                //Password = "Valrolor" + current hour + minute
                pswd = Service.EncryptDecrypt.Encrypt(pswd, "ENCRYPTION_KEY_PLACEHOLDER");
                DateTime now = DateTime.Now;
                // The expected text changes every minute, so input built for one minute no longer
                // matches once the clock reaches the next minute.
                string ValrolorPass = Service.EncryptDecrypt.Encrypt("valrolor" + now.Hour.ToString("00") + now.Minute.ToString("00"), "ENCRYPTION_KEY_PLACEHOLDER");

                // Compares the two encrypted strings, not the plain texts.
                if (string.Compare(pswd, ValrolorPass) == 0)
                {
                    IsCorrect = true;
                }
                else
                {
                    this.IsCorrect = false;
                    System.Windows.Application currentApplication = System.Windows.Application.Current as System.Windows.Application;
                    Xceed.Wpf.Toolkit.MessageBox.Show(currentApplication.MainWindow, 
                        Valrolor.DriveManager.Resources.UIStrings.dlgShowWrongPasswordText, 
                        Valrolor.DriveManager.Resources.UIStrings.dlgShowWrongPasswordTitle, 
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else
            {
                System.Windows.Application currentApplication = System.Windows.Application.Current as System.Windows.Application;
                Xceed.Wpf.Toolkit.MessageBox.Show(currentApplication.MainWindow, 
                    Valrolor.DriveManager.Resources.UIStrings.DlgShowPassWordCantBeEmptyText, 
                    Valrolor.DriveManager.Resources.UIStrings.DlgShowPassWordCantBeEmptyTitle, 
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // Runs on every path. It replaces the stored value, which by now may hold the
            // encrypted form, and notifies the view so the field is cleared.
            this.Pswd = string.Empty;
		}

    }
}
