/*
 * Lookup-table dialog code-behind: the constructor loads the markup and binds the Close command to
 * CloseWindow, while OK reports true before closing.
 */
using Abt.Controls.SciChart.Visuals.PointMarkers;
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    public partial class LutSPView
    {
        public LutSPView()
        {
            InitializeComponent();
            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);
            cb.Executed += CloseWindow;
            CommandBindings.Add(cb);
           
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // No result is set, so ShowDialog returns false.
            Close();
        }
    }
}
