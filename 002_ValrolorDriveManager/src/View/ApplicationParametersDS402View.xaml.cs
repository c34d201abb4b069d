/*
 * Code-behind of an application parameters view that only loads its XAML layout and keeps an empty
 * selection handler.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for ApplicationParametersDS402View.xaml
    /// </summary>
    [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "Not intended to be reused in multiple contexts")]
    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Interface not-implemented")]
    public partial class ApplicationParametersDS402View : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the controls declared in the XAML.
        /// </summary>
        public ApplicationParametersDS402View() => InitializeComponent();

        /// <summary>
        /// The body is empty, so calling it changes nothing.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) { }
    }
}
