/*
 * User control for velocity settings; its code-behind holds no state or handlers and only builds
 * the element tree from the XAML through InitializeComponent.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ValvotoVelocityView.xaml
    /// </summary>
    public partial class ValvotoVelocityView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValvotoVelocityView"/> class.
        /// </summary>
        public ValvotoVelocityView()
        {
            this.InitializeComponent();
        }
    }
}
