/*
 * Code-behind for a digital I/O panel. It only loads the XAML that defines the panel's layout and
 * bindings.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    ///     Interaction logic for DigitalIODs2020View.xaml
    /// </summary>
    public partial class DigitalIODs2020View : UserControl
    {
        #region Constructors

        public DigitalIODs2020View()
        {
            InitializeComponent();
        }

        #endregion
    }
}
