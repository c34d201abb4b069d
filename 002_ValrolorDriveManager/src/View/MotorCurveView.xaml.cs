/*
 * Window that hands its view model a redraw callback, so the model can force the chart to
 * invalidate and repaint.
 */
using Valrolor.DriveManager.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class MotorCurveView : Window
    {
        public MotorCurveView ()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext must already be a MotorCurveViewModel here, or VM is null and the
            // assignment throws.
            var VM = DataContext as MotorCurveViewModel;
            VM.refreshUI = () =>
            {
                oscilloscopeChart.InvalidateElement();
                oscilloscopeChart.InvalidateArrange();
                oscilloscopeChart.InvalidateVisual();
            };
        }
    }
}
