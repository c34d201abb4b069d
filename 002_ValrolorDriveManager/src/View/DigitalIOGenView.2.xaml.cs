using Valrolor.DriveManager.ViewModel;
using Valrolor.IO;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for DigitalIOGenView.xaml
    /// </summary>
    public partial class DigitalIOGenView
    {
        public DigitalIOGenView()
        {
            InitializeComponent();
        }
    }
}
