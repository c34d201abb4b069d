/*
 * WPF user control code-behind that only loads its markup.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for ApplicationParametersView.xaml
    /// </summary>
    public partial class ApplicationParametersView : UserControl
    {
        public ApplicationParametersView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Empty handler: a combo box selection change routed here triggers nothing in this class.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
