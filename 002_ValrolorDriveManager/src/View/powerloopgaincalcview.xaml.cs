/*
 * Dialog code-behind with two outcomes: OK sets a true dialog result and closes, and Cancel closes
 * without a result.
 */
using System.Windows;
using Abt.Controls.SciChart.Visuals.Numerics;
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals.Axes.LabelProviders;
using log4net;
using Abt.Controls.SciChart.Visuals.RenderableSeries;
using WPFToolkit.Extended.Utilities;

namespace Valrolor.DriveManager.View
{
    public partial class PowerLoopGainCalcView
    {
        public PowerLoopGainCalcView()
        {
            this.InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaving DialogResult unset makes ShowDialog return false to the caller.
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // This needs the window to have been opened with ShowDialog; otherwise WPF throws
            // InvalidOperationException.
            DialogResult = true;
            this.Close();
        }
    }
}
