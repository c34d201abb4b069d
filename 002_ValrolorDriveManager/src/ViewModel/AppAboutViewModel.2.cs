using System;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// App About ViewModel
    /// </summary>
    internal class AppAboutViewModel : AbstractViewModel
    {
        /// <summary>
        /// Field to hold ProductVersion value
        /// </summary>
        private string getProductVersion;

        /// <summary>
        /// GetProductVersion Property
        /// </summary>
        public string GetProductVersion
        {
            get
            {
                getProductVersion = System.Windows.Forms.Application.ProductVersion;
                return getProductVersion;
            }
            set
            {
                getProductVersion = value;
            }

        }

        /// <summary>
        /// Copyright field
        /// </summary>
        private string copyRight = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public AppAboutViewModel()
        {
            // The year comes from the local clock when the view model is created, formatted as
            // four digits, and is not updated afterwards.
            this.CopyRight = "© Example Automation - Example Site " + DateTime.Now.ToString("yyyy");
        }

        /// <summary>
        /// Copyright property
        /// </summary>
        public string CopyRight
        {
            get
            {
                return this.copyRight;
            }
            set
            {
                this.copyRight = value;
                this.OnPropertyChanged("CopyRight");
            }
        }

    }
}
