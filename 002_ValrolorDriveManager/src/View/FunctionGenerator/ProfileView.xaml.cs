/*
 * Code-behind of the profile page that the operation-mode view models show for FUNCTION_PROFILE (view model ProfileViewModel); it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.FunctionGenerator
{
    public partial class ProfileView : UserControl
    {
        public ProfileView()
        {
            InitializeComponent();
        }
    }
}
