/*
 * Code-behind for the digital I/O grid user control; the constructor only loads the XAML markup,
 * so layout and bindings live there.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DigitalIOGridView.xaml
    /// </summary>
    public partial class DigitalIOGridView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalIOGridView"/> class.
        /// </summary>
        public DigitalIOGridView()
        {
            this.InitializeComponent();
        }
    }
}
