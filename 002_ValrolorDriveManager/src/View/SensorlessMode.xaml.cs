/*
 * Sensorless start-up panel: its markup binds to a SensorlessModeViewModel (or the torque variant)
 * set as DataContext, and hosts the view model's function-generator view.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for SensorlessMode.xaml
    /// </summary>
    public partial class SensorlessMode : UserControl
    {
        public SensorlessMode()
        {
            InitializeComponent();
        }
    }
}
