/*
 * Keeps the process data entries of one mapping as an observable collection, so adding or removing
 * entries notifies the view, while ByteSize and MappingNumber raise their own change notices;
 * subclasses fill, reload and write the entries through the three abstract methods.
 */
using Valrolor.DriveManager.Model;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Valrolor.DriveManager.ViewModel.Communication.PDOConfiguration
{
    public abstract class PDOMapping : ObservableCollection<PDO>, INotifyPropertyChanged
    {
        #region [ Properties ]
        /// <summary>
        /// These fields are protected and nothing in this class reads them, so only subclasses give
        /// them meaning.
        /// </summary>
        protected DriveAxis axis;
        protected DriveAxis slaveAxis;
        protected int pdoMapObjectIndex;
        public PDODirection Direction { get; set; }
        public string ID { get; set; }
        public string Index { get; set; }
        private byte byteSize;
        public byte ByteSize
        {
            get { return this.byteSize; }
            set
            {
                // The notice is raised on every set, even when the value is unchanged.
                this.byteSize = value;
                this.OnPropertyChanged("ByteSize");
            }
        }
        private byte mappingNumber;
        public byte MappingNumber
        {
            get { return this.mappingNumber; }
            set
            {
                this.mappingNumber = value;
                this.OnPropertyChanged("MappingNumber");
            }
        }
        #endregion [ Properties ]

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// No order among refresh, reload and write is enforced here; each subclass decides what
        /// they do.
        /// </summary>
        public abstract void RefreshContent();

        public abstract void ReloadContent();

        public abstract void WriteContent();

    }
}
