/*
 * Function-generator panel whose code only builds its declared controls, adding no behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class EnergyFunctionGenerator : UserControl
    {
        public EnergyFunctionGenerator ()
        {
            InitializeComponent();
        }
    }
}
