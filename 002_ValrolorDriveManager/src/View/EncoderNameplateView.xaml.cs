/*
 * Code-behind for a settings dialog: the constructor loads the markup and sends the Close
 * application command to CloseWindow. OK returns a true dialog result and closes, while the
 * command path closes without a result.
 */
using System.Windows;
using Valrolor.UI.Terminal;
using Abt.Controls.SciChart.Visuals.Numerics;
using System.Windows.Input;
using System.Windows.Data;
using Abt.Controls.SciChart.Visuals.Axes;
using Abt.Controls.SciChart.Model.DataSeries;
using Valrolor.IO;
using Abt.Controls.SciChart.Visuals.Axes.LabelProviders;
using System.Windows.Controls;
using log4net;
using Abt.Controls.SciChart.Model.ChartSeries;
using Abt.Controls.SciChart.Visuals.Annotations;
using Abt.Controls.SciChart.Visuals.RenderableSeries;
using WPFToolkit.Extended.Utilities;
using Microsoft.Win32;
using Abt.Controls.SciChart.Visuals.PointMarkers;
using Valrolor.DriveManager.ViewModel;

namespace Valrolor.DriveManager.View {
    public partial class EncoderNameplateView
    {
        public EncoderNameplateView()
        {
            InitializeComponent();
            // A binding at window level catches Close commands raised by any element inside the
            // window. CloseWindow takes RoutedEventArgs, and method-group variance lets it serve
            // as the Executed handler.
            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);
            cb.Executed += CloseWindow;
            this.CommandBindings.Add(cb);
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog hands this value back to the caller. The assignment throws
            // InvalidOperationException if the window was opened with Show.
            DialogResult = true;
            this.Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // DialogResult stays unset, so a ShowDialog caller gets false.
            Close();
        }

        /// <summary>
        /// Has the shape of a Binding.TargetUpdated handler and does nothing when called.
        /// </summary>
        void OnTargetUpdated(object sender, DataTransferEventArgs args)
        {
        }
    }
}
