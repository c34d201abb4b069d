using System;
using System.Windows.Forms;


namespace Valrolor.DriveManager.ViewModel
{
    internal class AppAboutViewModel : AbstractViewModel
    {
        private string getProductVersion;
        public string GetProductVersion
        {
            set
            {
                getProductVersion = value;
            }
            get
            {
                // Each read replaces the stored field with the live application version.
                getProductVersion = Application.ProductVersion;
                return getProductVersion;
            }
        }

        private string copyRight = string.Empty;
        public AppAboutViewModel()
        {
            // The year comes from the local clock at construction, formatted as four digits with
            // "yyyy".
            CopyRight = "© Valrolor Industrial - Lakeside Site " + DateTime.Now.ToString("yyyy");
        }
        public string CopyRight
        {
            set
            {
                copyRight = value;
                OnPropertyChanged("CopyRight");
            }
            get
            {
                return copyRight;
            }
        }
    }
}
