/*
 * Code-behind for the monitor view; it only loads its XAML.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class MonitorView : UserControl
    {
        /// <summary>
        /// Monitor View Constructor
        /// </summary>
        public MonitorView()
        {
           InitializeComponent();
        }
    }
}
