/*
 * Holds no behavior beyond construction, where InitializeComponent builds the controls declared in
 * the view's XAML.
 */
using Valrolor.DriveManager.ViewModel;
using Valrolor.IO;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for DigitalIOGridView.xaml
    /// </summary>
    public partial class DigitalIOGridView
    {
        public DigitalIOGridView()
        {
            InitializeComponent();
        }
    }
}
