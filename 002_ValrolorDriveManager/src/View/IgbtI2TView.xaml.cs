/*
 * Code-behind for the overload dialog: the constructor only loads the markup, OK reports a true
 * dialog result and closes, and CloseWindow closes with the result left unset.
 */
using System.Windows;
using Valrolor.UI.Terminal;
using Abt.Controls.SciChart.Visuals.Numerics;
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
    public partial class IgbtI2TView
    {
        public IgbtI2TView()
        {
            // Only loads the markup. This constructor adds no command binding for Close.
            InitializeComponent();
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A ShowDialog caller receives true. This property can only be set on a window that
            // was shown as a dialog.
            DialogResult = true;
            this.Close();
        }
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // Leaves DialogResult unset, so ShowDialog returns false.
            Close();
        }
    }
}
