/*
 * Empty control for the profile position mode. Its constructor only loads markup that declares no
 * content.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.OperationModes
{
    /// <summary>
    /// Interaction logic for ProfilePosition.xaml
    /// </summary>
    public partial class ProfilePosition : UserControl
    {
        public ProfilePosition()
        {
            InitializeComponent();
        }
    }
}
