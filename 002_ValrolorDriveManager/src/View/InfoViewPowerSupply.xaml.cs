/*
 * User control showing power supply information; the code-behind only calls InitializeComponent,
 * so its content and bindings come from the XAML.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for InfoViewPowerSupply.xaml
    /// </summary>
    public partial class InfoViewPowerSupply : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InfoViewPowerSupply"/> class.
        /// </summary>
        public InfoViewPowerSupply()
        {
            this.InitializeComponent();
        }
    }
}
