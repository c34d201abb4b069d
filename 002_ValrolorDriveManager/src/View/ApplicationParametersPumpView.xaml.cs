/*
 * Code-behind of an application parameters view that loads its XAML layout, whose ComboBox is
 * wired to an empty handler.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for ApplicationParametersPumpView.xaml
    /// </summary>
    [SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "Not intended to be reused in multiple contexts")]
    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Interface not-implemented")]
    public partial class ApplicationParametersPumpView : UserControl
    {
        public ApplicationParametersPumpView() => InitializeComponent();

        /// <summary>
        /// Raised by the ComboBox on selection; the empty body means selection changes run no code
        /// here.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) { }
    }
}
