/*
 * Code-behind for a pressure loop panel. It only loads the panel's XAML, where its layout and
 * bindings are defined.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    ///     Interaction logic for PressureLoopView.xaml
    /// </summary>
    public partial class PressureLoopView : UserControl
    {
        #region Constructors

        public PressureLoopView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
