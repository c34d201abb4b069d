/*
 * On exit, writes the user settings back to their file through Settings.Default.Save.
 */
using System.Windows;

namespace BootLoaderEtherCAT
{
    public partial class App : Application
    {
        private void OnExit(object sender, ExitEventArgs e)
        {
            BootLoaderEtherCAT.Properties.Settings.Default.Save();
        }
    }
}
