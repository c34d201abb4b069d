using System.ComponentModel;
using System.Windows;
using BootLoaderEtherCAT.ViewModel;

namespace BootLoaderEtherCAT
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContext = new BootLoaderEcatViewModel();
        }

        // Closing asks the view model's ClosingCommand: its check asks the user, and a Yes drops the connection.
        private void OnClosing(object sender, CancelEventArgs e)
        {
            BootLoaderEcatViewModel vm = (BootLoaderEcatViewModel)DataContext;
            if (vm.ClosingCommand.CanExecute(null))
                vm.ClosingCommand.Execute(null);
            else
                e.Cancel = true;
        }
    }
}
