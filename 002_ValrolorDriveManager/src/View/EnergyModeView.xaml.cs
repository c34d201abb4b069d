/*
 * Energy mode panel code that only builds its declared controls.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class EnergyModeView : UserControl
    {
        public EnergyModeView ()
        {
            InitializeComponent();
        }
    }
}
