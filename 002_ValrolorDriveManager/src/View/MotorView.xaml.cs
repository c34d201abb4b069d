/*
 * Code-behind of the motor parameters screen (tree item MotorParametersView, view model MotorViewModel); it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class MotorView : UserControl
    {
        public MotorView()
        {
            InitializeComponent();
        }
    }
}
