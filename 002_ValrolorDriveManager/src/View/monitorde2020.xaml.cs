/*
 * Code-behind for a monitor panel user control. It only builds the control from its XAML and has
 * no logic of its own.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Controls;
    using Valrolor.DriveManager.ViewModel;

    /// <summary>
    /// Interaction logic for MonitorDE2020.xaml
    /// </summary>
    public partial class MonitorDE2020View : UserControl
    {
        public MonitorDE2020View()
        {
            this.InitializeComponent();
        }
    }
}
