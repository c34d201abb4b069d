/*
 * Code-behind for a digital I/O user control; beyond loading its XAML through InitializeComponent,
 * it adds no behavior of its own.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DigitalIOGenView.xaml
    /// </summary>
    public partial class DigitalIOGenView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalIOGenView"/> class.
        /// </summary>
        public DigitalIOGenView()
        {
            this.InitializeComponent();
        }
    }
}
