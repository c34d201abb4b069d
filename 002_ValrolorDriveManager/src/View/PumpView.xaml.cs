/*
 * Nothing beyond InitializeComponent runs here; all content comes from the XAML.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interakční logika pro pumpview.xaml
    /// </summary>
    public partial class PumpView : UserControl
    {
        public PumpView()
        {
            InitializeComponent();
        }
    }
}
