/*
 * Code-behind for the speed function generator user control; it defines no state or handlers, and
 * its constructor only loads the XAML through InitializeComponent.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SpeedFunctionGenerator.xaml
    /// </summary>
    public partial class SpeedFunctionGenerator : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpeedFunctionGenerator"/> class.
        /// </summary>
        public SpeedFunctionGenerator()
        {
            this.InitializeComponent();
        }
    }
}
