/*
 * Code-behind for the oscilloscope screen. When the control loads, it sizes its root grid to the
 * scrolling area around it and gives the view model a callback that redraws both charts. The
 * Screenshot button saves the main chart as a PNG through ScreenshotUtil and then opens the saved
 * file.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;

namespace Valrolor.UIControls.View
{
    public partial class OscilloscopeView : UserControl
    {
        public OscilloscopeView()
        {
            InitializeComponent();
        }

        // Walk up to the hosting scroll content presenter and bind the
        // container's height and width to its actual size.
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // The grid is sized to the visible viewport, so the two star-height chart rows split
            // the viewport height between them.
            DependencyObject parentObject = this.Parent;
            if (parentObject != null)
            {
                // This walks up the visual tree one level at a time and stops at the first
                // ScrollContentPresenter it meets.
                while (!(parentObject is ScrollContentPresenter))
                {
                    parentObject = VisualTreeHelper.GetParent(parentObject);
                }
                ScrollContentPresenter scp = (ScrollContentPresenter)parentObject;
                var heightBinding = new Binding();
                heightBinding.Source = scp;
                heightBinding.Path = new PropertyPath("ActualHeight");
                BindingOperations.SetBinding(OScopeContainer, Grid.HeightProperty, heightBinding);

                var widthBinding = new Binding();
                widthBinding.Source = scp;
                widthBinding.Path = new PropertyPath("ActualWidth");
                BindingOperations.SetBinding(OScopeContainer, Grid.WidthProperty, widthBinding);
            }
            
            // The view model's refreshUI callback is set here, so the view model can ask the view
            // to redraw.
            Valrolor.DriveManager.ViewModel.Oscilloscope.OScopeViewModel VM = DataContext as Valrolor.DriveManager.ViewModel.Oscilloscope.OScopeViewModel;

            VM.refreshUI =
                delegate()
                {
                    // Each chart's ViewportCorrection is set to a zero quaternion and then set
                    // back to its saved value. The property changes twice, but its final value is
                    // unchanged.
                    System.Windows.Media.Media3D.QuaternionRotation3D qt = oscilloscopeChart.ViewportCorrection;
                    oscilloscopeChart.ViewportCorrection = new System.Windows.Media.Media3D.QuaternionRotation3D(new System.Windows.Media.Media3D.Quaternion(0, 0, 0, 0));
                    oscilloscopeChart.ViewportCorrection = qt;

                    System.Windows.Media.Media3D.QuaternionRotation3D qt2 = A2DChart.ViewportCorrection;
                    A2DChart.ViewportCorrection = new System.Windows.Media.Media3D.QuaternionRotation3D(new System.Windows.Media.Media3D.Quaternion(0, 0, 0, 0));
                    A2DChart.ViewportCorrection = qt2;
                };
        }

        private void ScreenshotClick(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog();
            dialog.DefaultExt = ".png";
            dialog.Filter = "PNG Files (.png)|*.png";

            // ShowDialog returns a nullable bool, so a cancelled dialog (false or null) skips the
            // export.
            var result = dialog.ShowDialog();
            if (result == true)
            {
                var fileName = dialog.FileName;
                // Only the upper chart is saved; A2DChart is not part of the image.
                ScreenshotUtil.ExportElementToPng(oscilloscopeChart, fileName);

                // The saved PNG is opened with whatever program the system has for that file type.
                Process.Start(fileName);
            }
        }
    }
}
