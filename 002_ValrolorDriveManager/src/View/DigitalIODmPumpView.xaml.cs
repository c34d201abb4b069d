/*
 * UserControl with no code-behind logic; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interakční logika pro DigitalIODmPumpView.xaml
    /// </summary>
    public partial class DigitalIODmPumpView : UserControl
    {
        public DigitalIODmPumpView()
        {
            InitializeComponent();
        }
    }
}
