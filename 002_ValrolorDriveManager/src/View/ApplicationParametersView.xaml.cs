/*
 * Code-behind for an application parameters panel that loads its XAML layout. The combo box
 * selection handler declared here has an empty body and changes no state.
 */
using Valrolor.DriveManager.ViewModel;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    ///     Interaction logic for ApplicationParametersView.xaml
    /// </summary>
    public partial class ApplicationParametersView : UserControl
    {
        #region Constructors

        public ApplicationParametersView()
        {
            InitializeComponent();
        }

        #endregion

        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) 
        {
        }
    }
}
