/*
 * Wizard page that exposes ten float values, reads them in the background each time the page
 * becomes current, and writes each edited value back. The constructor takes the identification
 * view model and axis from the step-2 page and registers every value name with AddProperty. Those
 * same names are later passed to UpdateSync and UpdateObjectDictionary. When the base class
 * reports that the page has become current, a BackgroundWorker calls UpdateSync for each name. On
 * completion, WPF is asked to re-query command state. Every setter stores its value, forwards it
 * through UpdateObjectDictionary and raises PropertyChanged.
 */
using Valrolor.DriveManager.Model;
using System.ComponentModel;

namespace Valrolor.DriveManager.ViewModel.WizardIdentification
{
    class step3ViewModel:WizardViewModelBase
    {
        private step2ViewModel vm2;
        private DriveAxis axis;
        public BackgroundWorker bwInitialize = new BackgroundWorker();
        public IdentificationFunctionViewModel identificationFunctionViewModel;
        /// <summary>
        /// Taking identificationFunctionViewModel from vm2 lets this page and step 2 share one
        /// instance. Each name string passed here must match the one used in bwInitialize_DoWork
        /// and in the property setter, so a new value needs all three places updated together.
        /// </summary>
        public step3ViewModel(step2ViewModel vm2) {
            this.vm2 = vm2;
            this.identificationFunctionViewModel = vm2.identificationFunctionViewModel;
            this.axis = vm2.identificationFunctionViewModel.axis;
            this.Axis = vm2.identificationFunctionViewModel.axis;

            AddProperty("PP1", "PP1");
            AddProperty("PP2", "PP2");
            AddProperty("PP3", "PP3");
            AddProperty("PP4", "PP4");

            AddProperty("PP1n", "PP1n");
            AddProperty("PP2n", "PP2n");
            AddProperty("PP3n", "PP3n");
            AddProperty("PP4n", "PP4n");

            AddProperty("PosBase", "PosBase");
            AddProperty("PosBasen", "PosBasen");

            bwInitialize.DoWork += bwInitialize_DoWork;
            bwInitialize.RunWorkerCompleted += bwInitialize_RunWorkerCompleted;
        }
        /// <summary>
        /// The base setter calls this only when IsCurrentPage actually changes, so it fires on both
        /// entering and leaving the page. Leaving the page starts nothing and cancels nothing. The
        /// IsBusy check matters because RunWorkerAsync throws InvalidOperationException if the
        /// worker is still running from an earlier visit.
        /// </summary>
        internal override void OnCurrentPageChanged()
        {
            if (IsCurrentPage && !bwInitialize.IsBusy)
            {
                bwInitialize.RunWorkerAsync();
            }

        }
        /// <summary>
        /// When the worker was started from the WPF UI thread, this handler runs back on that
        /// thread. Invalidating there makes bound commands such as Next re-evaluate CanExecute once
        /// the values have been read.
        /// </summary>
        void bwInitialize_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the ten UpdateSync calls happen off the UI thread and
        /// one after another, in the order listed.
        /// </summary>
        void bwInitialize_DoWork(object sender, DoWorkEventArgs e)
        {
            UpdateSync("PP1");
            UpdateSync("PP2");
            UpdateSync("PP3");
            UpdateSync("PP4");

            UpdateSync("PP1n");
            UpdateSync("PP2n");
            UpdateSync("PP3n");
            UpdateSync("PP4n");

            UpdateSync("PosBase");
            UpdateSync("PosBasen");
        }

        

        private float pp1;
        /// <summary>
        /// Every setter follows this pattern and has no equality check. Assigning the same value
        /// still calls UpdateObjectDictionary and raises PropertyChanged. The field is written
        /// first, so a PropertyChanged handler that reads PP1 sees the new value.
        /// </summary>
        public float PP1
        {
            get
            {
                return pp1;
            }
            set
            {
                pp1 = value;
                UpdateObjectDictionary("PP1", value);
                OnPropertyChanged("PP1");
            }
        }
        private float pp2;
        public float PP2
        {
            get
            {
                return pp2;
            }
            set
            {
                pp2 = value;
                UpdateObjectDictionary("PP2", value);
                OnPropertyChanged("PP2");
            }
        }
        private float pp3;
        public float PP3
        {
            get
            {
                return pp3;
            }
            set
            {
                pp3 = value;
                UpdateObjectDictionary("PP3", value);
                OnPropertyChanged("PP3");
            }
        }
        private float pp4;
        public float PP4
        {
            get
            {
                return pp4;
            }
            set
            {
                pp4 = value;
                UpdateObjectDictionary("PP4", value);
                OnPropertyChanged("PP4");
            }
        }
        private float pp1n;
        public float PP1n
        {
            get
            {
                return pp1n;
            }
            set
            {
                pp1n = value;
                UpdateObjectDictionary("PP1n", value);
                OnPropertyChanged("PP1n");
            }
        }
        private float pp2n;
        public float PP2n
        {
            get
            {
                return pp2n;
            }
            set
            {
                pp2n = value;
                UpdateObjectDictionary("PP2n", value);
                OnPropertyChanged("PP2n");
            }
        }
        private float pp3n;
        public float PP3n
        {
            get
            {
                return pp3n;
            }
            set
            {
                pp3n = value;
                UpdateObjectDictionary("PP3n", value);
                OnPropertyChanged("PP3n");
            }
        }
        private float pp4n;
        public float PP4n
        {
            get
            {
                return pp4n;
            }
            set
            {
                pp4n = value;
                UpdateObjectDictionary("PP4n", value);
                OnPropertyChanged("PP4n");
            }
        }

        private float posBase;
        public float PosBase
        {
            get
            {
                return posBase;
            }
            set
            {
                posBase = value;
                UpdateObjectDictionary("PosBase", value);
                OnPropertyChanged("PosBase");
            }
        }

        private float posBasen;
        public float PosBasen
        {
            get
            {
                return posBasen;
            }
            set
            {
                posBasen = value;
                UpdateObjectDictionary("PosBasen", value);
                OnPropertyChanged("PosBasen");
            }
        }

        
        #region WizardViewModelBase Members

        /// <summary>
        /// Always true, so this page never blocks Next. TryGoNext is not overridden, so the base
        /// version returns TryGoNextEnum.OK.
        /// </summary>
        internal override bool IsValid()
        {
            return true;
        }

        #endregion
    }
}
