/*
 * Code-behind that only loads the view's markup. It declares no handlers, command bindings or
 * dialog result, so whatever the view shows and does is set up outside this class.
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

namespace Valrolor.DriveManager.View {
    public partial class PowerLoopView
    {
        public PowerLoopView()
        {
            // Builds the elements declared in XAML and connects them to the generated fields of
            // this partial class.
            InitializeComponent();
        }
    }
}
