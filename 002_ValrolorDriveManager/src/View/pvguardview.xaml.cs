/*
 * Position guard dialog code-behind with two ways to close the window. The OK button sets
 * DialogResult to true first, while the Close application command leaves it unset, so ShowDialog
 * returns false.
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
    public partial class PVGuardView
    {
        public PVGuardView()
        {
            InitializeComponent();
            // Attaching the handler to the window's own CommandBindings catches Close commands
            // from descendants. Delegate variance lets the handler's RoutedEventArgs parameter
            // accept ExecutedRoutedEventArgs.
            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);
            cb.Executed += CloseWindow;
            this.CommandBindings.Add(cb);
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Valid only when the window was shown with ShowDialog. With Show, WPF throws
            // InvalidOperationException.
            DialogResult = true;
            this.Close();
        }
       
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
