/*
 * Code-behind for a velocity panel. It only loads the XAML that defines the panel's layout and
 * bindings.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    ///     Interaction logic for BoatVelocityView.xaml
    /// </summary>
    public partial class BoatVelocityView : UserControl
    {
        #region Constructors

        public BoatVelocityView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
