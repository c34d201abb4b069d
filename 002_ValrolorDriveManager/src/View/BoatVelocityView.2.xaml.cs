/*
 * WPF view code-behind whose constructor just builds its XAML-declared controls.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class BoatVelocityView
    {
        public BoatVelocityView()
        {
            InitializeComponent();
        }
    }
}
