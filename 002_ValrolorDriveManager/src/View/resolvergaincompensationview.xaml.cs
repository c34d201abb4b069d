/*
 * Dialog code-behind for resolver gain settings: it loads the markup and binds
 * ApplicationCommands.Close to CloseWindow at window level. It closes either with a true result
 * from OK or with no result through the command.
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
    public partial class ResolverGainCompensationView
    {
        public ResolverGainCompensationView()
        {
            InitializeComponent();
            // A CommandBinding on the window handles Close whenever it is raised by any element
            // inside this window.
            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);
            cb.Executed += CloseWindow;
            this.CommandBindings.Add(cb);
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog hands true back to the opener. On a window opened with Show, this
            // assignment throws.
            DialogResult = true;
            this.Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // No result is assigned, so the opener's ShowDialog call yields false.
            Close();
        }
    }
}
