/*
 * Base of the wizard's view models: raises PropertyChanged for the name its callers pass to
 * OnPropertyChanged.
 */
using System.ComponentModel;

namespace BootLoaderEtherCAT.ViewModel
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
