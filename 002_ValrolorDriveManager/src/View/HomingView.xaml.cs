/*
 * Code-behind for a homing panel. It only loads the XAML that holds the panel's layout and
 * bindings.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    ///     Interaction logic for HomingView.xaml
    /// </summary>
    public partial class HomingView : UserControl
    {
        #region Constructors

        public HomingView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
