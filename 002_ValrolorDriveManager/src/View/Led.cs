/*
 * Lamp of the main window's status bar and of the oscilloscope's channels: a small round light.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Valrolor.DriveManager.View
{
    public class Led : UserControl
    {
        public Led()
        {
            Content = new Ellipse { Width = 16, Height = 16, Margin = new Thickness(4), Fill = Brushes.Gray, Stroke = Brushes.Black };
        }
    }
}
