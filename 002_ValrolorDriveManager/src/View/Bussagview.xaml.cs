/*
 * Settings dialog code-behind: the constructor loads the markup and adds a window-level binding so
 * the Close application command runs CloseWindow. OK ends the dialog with a true result, and the
 * command path ends it with no result.
 */
using System.Windows;
using Valrolor.UI.Terminal;
using Abt.Controls.SciChart.Visuals.Numerics;
using System.Windows.Input;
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

namespace Valrolor.DriveManager.View
{
    public partial class BusSagView
    {
        public BusSagView()
        {
            InitializeComponent();
            // The binding lives in this window's CommandBindings, so a Close command routed up
            // from any child element is handled here.
            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);
            cb.Executed += CloseWindow;
            this.CommandBindings.Add(cb);
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // With DialogResult left null, a ShowDialog caller receives false.
            Close();
        }
    }
}
