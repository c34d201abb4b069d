/*
 * User control for an operating-mode panel. Construction only loads its XAML, and the class holds
 * no further code.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AnalogAngularModeView.xaml
    /// </summary>
    public partial class AnalogAngularModeView : UserControl
    {
        public AnalogAngularModeView()
        {
            this.InitializeComponent();
        }
    }
}
