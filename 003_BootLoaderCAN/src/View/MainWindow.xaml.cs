using System.Windows;
using BootLoaderCAN.ViewModel;

namespace BootLoaderCAN.View
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Closing by the title bar drops the CAN link as Exit does.
            Closing += (s, e) => ((BootLoaderViewModel)DataContext).OnRequestClose();
        }
    }
}
