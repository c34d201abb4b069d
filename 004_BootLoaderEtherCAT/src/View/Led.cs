/*
 * Lamp shown under the node tree of step 3: a small round light, lit in its Foreground colour
 * while IsOn is true and grey otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BootLoaderEtherCAT.View
{
    public class Led : UserControl
    {
        public static readonly DependencyProperty IsOnProperty = DependencyProperty.Register("IsOn", typeof(bool), typeof(Led),
            new PropertyMetadata(false, (d, e) => ((Ellipse)((Led)d).Content).Fill = (bool)e.NewValue ? ((Led)d).Foreground : Brushes.Gray));

        public Led()
        {
            Content = new Ellipse { Width = 16, Height = 16, Margin = new System.Windows.Thickness(4), Fill = Brushes.Gray, Stroke = Brushes.Black };
        }

        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }
    }
}
