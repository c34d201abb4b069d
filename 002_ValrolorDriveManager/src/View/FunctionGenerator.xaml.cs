/*
 * Code-behind for the current function generator user control, whose class name
 * CurrentFunctionGenerator differs from the file name; the constructor only loads the XAML.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CurrentFunctionGenerator.xaml
    /// </summary>
    public partial class CurrentFunctionGenerator : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CurrentFunctionGenerator"/> class.
        /// </summary>
        public CurrentFunctionGenerator()
        {
            this.InitializeComponent();
        }
    }
}
