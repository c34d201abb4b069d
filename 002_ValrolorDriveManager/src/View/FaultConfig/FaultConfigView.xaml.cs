/*
 * Code-behind of the fault configuration dialog that FaultDisplayViewModel opens through the dialog service; its Close button (IsCancel) closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.FaultConfig
{
    public partial class FaultConfigView : Window
    {
        public FaultConfigView()
        {
            InitializeComponent();
        }
    }
}
