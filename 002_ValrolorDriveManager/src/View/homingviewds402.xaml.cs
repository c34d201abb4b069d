/*
 * Operating-mode panel whose code-behind only loads its XAML layout in the constructor.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for HomingViewDs402.xaml
    /// </summary>
    public partial class HomingViewDs402 : UserControl
    {
        public HomingViewDs402()
        {
            this.InitializeComponent();
        }
    }
}
