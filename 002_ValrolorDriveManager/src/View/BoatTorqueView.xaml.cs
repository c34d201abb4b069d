/*
 * Code-behind for a torque panel. It only loads the XAML that defines the panel's layout and
 * bindings.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    ///     Interaction logic for BoatTorqueView.xaml
    /// </summary>
    public partial class BoatTorqueView : UserControl
    {
        #region Constructors

        public BoatTorqueView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
