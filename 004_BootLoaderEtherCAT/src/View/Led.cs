/*
 * Lamp shown under the node tree of step 3: a small round light.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BootLoaderEtherCAT.View
{
    public class Led : UserControl
    {
        public Led()
        {
            Content = new Ellipse { Width = 16, Height = 16, Margin = new System.Windows.Thickness(4), Fill = Brushes.Gray, Stroke = Brushes.Black };
        }
    }
}
