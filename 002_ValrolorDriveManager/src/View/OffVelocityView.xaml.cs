/*
 * Code-behind holding nothing but the constructor, which builds the XAML-declared panel through
 * InitializeComponent.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for OffVelocityView.xaml
    /// </summary>
    public partial class OffVelocityView : UserControl
    {
        public OffVelocityView()
        {
            this.InitializeComponent();
        }
    }
}
