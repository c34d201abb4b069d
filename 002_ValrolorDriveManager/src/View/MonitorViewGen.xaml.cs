/*
 * Monitor user control whose code-behind does nothing beyond building its element tree from XAML
 * in the constructor.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MonitorViewGen.xaml
    /// </summary>
    public partial class MonitorViewGen : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorViewGen"/> class.
        /// </summary>
        public MonitorViewGen()
        {
            this.InitializeComponent();
        }
    }
}
