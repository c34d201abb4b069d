/*
 * Backs the configuration dialog for one numbered notch filter of a control loop; it works like
 * FilterViewModel over the same indexed drive objects, with the notch filter types
 * (FilterNotchTypeEnum: NOTCH in place of the biquad). The four float setters pass each value to
 * UpdateObjectDictionary; the filter type is sent only by the apply command. ValuesModified records
 * edits made once the constructor has loaded the values and controls whether apply is enabled.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;

namespace Valrolor.DriveManager.ViewModel
{
    internal class FilterNotchViewModel : AbstractViewModel
    {
        #region Private Members

        private string dialogTitle;
        private FilterNotchTypeEnum filterType;
        private float zeroFrequency;
        private float zeroDamping;
        private float poleFrequency;
        private float poleDamping;
        private bool valuesModified;
        /// <summary>
        /// Set at the end of the constructor, so the values read while building do not count as edits.
        /// </summary>
        private bool isLoaded;
        private bool isLPF;
        private bool isDiabledFilter;
        private bool isLagFilter;
        private bool isNotchFilter;
        private bool isDBPoleFilter;
        private bool isDirCoeffFilter;

        #endregion #Private Members

        #region Public Members
        public string DialogTitle
        {
            get => dialogTitle;
            set
            {
                dialogTitle = value;
                OnPropertyChanged("DialogTitle");
            }
        }

        /// <summary>
        /// Keeps exactly one Is* flag matching the selected type, so the view can switch layouts.
        /// </summary>
        public FilterNotchTypeEnum FilterType
        {
            get
            {
                return filterType;
            }
            set
            {
                // The old value is compared before it is overwritten, so choosing the type that is
                // already selected does not mark the dialog as modified; before isLoaded is set,
                // no change counts.
                if (filterType != value && isLoaded == true)
                {
                    ValuesModified = true;
                }
                filterType = value;
                // A value that matches none of the six cases leaves all six Is* flags as they
                // were, while FilterType still stores it and raises PropertyChanged.
                switch (filterType)
                {
                    case FilterNotchTypeEnum.Filter_Disabled:
                        SetFlags(true, false, false, false, false, false);
                        break;
                    case FilterNotchTypeEnum.LAG:
                        SetFlags(false, true, false, false, false, false);
                        break;
                    case FilterNotchTypeEnum.NOTCH:
                        SetFlags(false, false, true, false, false, false);
                        break;
                    case FilterNotchTypeEnum.POLE:
                        SetFlags(false, false, false, true, false, false);
                        break;
                    case FilterNotchTypeEnum.DBPOLE:
                        SetFlags(false, false, false, false, true, false);
                        break;
                    case FilterNotchTypeEnum.DIRCOEF:
                        SetFlags(false, false, false, false, false, true);
                        break;
                }

                OnPropertyChanged("FilterType");
            }
        }

        public float ZeroFrequency
        {
            get { return zeroFrequency; }
            set
            {
                // The exact float comparison only decides ValuesModified; UpdateObjectDictionary
                // below runs on every set, whether or not the value changed and whether or not
                // isLoaded is set yet.
                if (zeroFrequency != value && isLoaded == true)
                {
                    ValuesModified = true;
                }
                zeroFrequency = value;
                UpdateObjectDictionary("ZeroFrequency", value);
                OnPropertyChanged("ZeroFrequency");
            }
        }

        public float ZeroDamping
        {
            get { return zeroDamping; }
            set
            {
                // As in ZeroFrequency, only a different value after loading marks the dialog as
                // modified, while the write through UpdateObjectDictionary happens on every
                // assignment.
                if (zeroDamping != value && isLoaded == true)
                {
                    ValuesModified = true;
                }
                zeroDamping = value;
                UpdateObjectDictionary("ZeroDamping", value);
                OnPropertyChanged("ZeroDamping");
            }
        }

        public float PoleFrequency
        {
            get { return poleFrequency; }
            set
            {
                if (poleFrequency != value && isLoaded == true)
                {
                    ValuesModified = true;
                }
                poleFrequency = value;
                UpdateObjectDictionary("PoleFrequency", value);
                OnPropertyChanged("PoleFrequency");
            }
        }

        public float PoleDamping
        {
            get { return poleDamping; }
            set
            {
                if (poleDamping != value && isLoaded == true)
                {
                    ValuesModified = true;
                }
                poleDamping = value;
                UpdateObjectDictionary("PoleDamping", value);
                OnPropertyChanged("PoleDamping");
            }
        }

        /// <summary>
        /// Set true by any of the five setters on a real change after loading, and cleared only by
        /// ApplyCommandExecuted; ApplyCommandCanExecute returns this value, so apply is available
        /// only while there are unapplied edits.
        /// </summary>
        public bool ValuesModified
        {
            get { return valuesModified; }
            set
            {
                valuesModified = value;
                OnPropertyChanged("ValuesModified");
            }
        }

        public bool IsDiabledFilter
        {
            get { return isDiabledFilter; }
            set
            {
                isDiabledFilter = value;
                OnPropertyChanged("IsDiabledFilter");
            }
        }

        public bool IsLagFilter
        {
            get { return isLagFilter; }
            set
            {
                isLagFilter = value;
                OnPropertyChanged("IsLagFilter");
            }
        }

        public bool IsNotchFilter
        {
            get { return isNotchFilter; }
            set
            {
                isNotchFilter = value;
                OnPropertyChanged("IsNotchFilter");
            }
        }

        public bool IsLPF
        {
            get { return isLPF; }
            set
            {
                isLPF = value;
                OnPropertyChanged("IsLPF");
            }
        }

        public bool IsDBPoleFilter
        {
            get { return isDBPoleFilter; }
            set
            {
                isDBPoleFilter = value;
                OnPropertyChanged("IsDBPoleFilter");
            }
        }

        public bool IsDirCoeffFilter
        {
            get { return isDirCoeffFilter; }
            set
            {
                isDirCoeffFilter = value;
                OnPropertyChanged("IsDirCoeffFilter");
            }
        }

        /// <summary>
        /// Each flag goes through its own property, so the view gets one PropertyChanged per flag
        /// in this order; FilterType passes the fourth argument, lpf, as true only for POLE, which
        /// makes IsLPF the POLE flag.
        /// </summary>
        private void SetFlags(bool disabled, bool lag, bool notch, bool lpf, bool dbPole, bool dirCoeff)
        {
            IsDiabledFilter = disabled;
            IsLagFilter = lag;
            IsNotchFilter = notch;
            IsLPF = lpf;
            IsDBPoleFilter = dbPole;
            IsDirCoeffFilter = dirCoeff;
        }

        #endregion
        #region Commands
        private DelegateCommand applyCommand;
        public System.Windows.Input.ICommand ApplyCommand
        {
            get
            {
                // The command is built on first access and the same instance is returned after
                // that, so every binding shares one CanExecute source.
                if (applyCommand == null)
                    applyCommand = new DelegateCommand(ApplyCommandExecuted
                                                      , ApplyCommandCanExecute);
                return applyCommand;
            }
        }

        private bool ApplyCommandCanExecute()
        {
            return ValuesModified;
        }

        /// <summary>
        /// As for the other filters, the type is written disabled first and then as selected.
        /// </summary>
        private void ApplyCommandExecuted()
        {
            // The selection is saved here because the next step overwrites FilterType through its
            // setter.
            FilterNotchTypeEnum selectedType = FilterType;

            // Going through the setter switches the view to the disabled layout and, when the
            // selection was not already Filter_Disabled, sets ValuesModified to true, which is why
            // the flag is cleared only after both setter calls.
            FilterType = FilterNotchTypeEnum.Filter_Disabled;
            UpdateObjectDictionary("FilterType", FilterType);

            // Example: with NOTCH selected, the drive first receives Filter_Disabled, then
            // FilterType returns to NOTCH, IsNotchFilter is set again, ValuesModified ends false,
            // and NOTCH is written; with Filter_Disabled selected, both writes send
            // Filter_Disabled.
            FilterType = selectedType;

            ValuesModified = false;
            UpdateObjectDictionary("FilterType", FilterType);
        }

        #endregion

        #region Construtor

        /// <summary>
        /// For filterNumber 4 the properties map to "filterType[4]", "zeroFreq[4]", "zeroDump[4]",
        /// "poleDump[4]" and "poleFreq[4]", and the title ends in " 4".
        /// </summary>
        public FilterNotchViewModel(DriveAxis axis, int filterNumber) : base(axis)
        {
            // filterNumber is not range-checked here; it is used as given both in the title and in
            // every indexed object name below.
            dialogTitle = UIStrings.dlgFilterConfigurationTitle + " " + filterNumber;
            ViewModelName = "Filter Notch";
            AddProperty("FilterType", "filterType[" + filterNumber + "]");
            AddProperty("ZeroFrequency", "zeroFreq[" + filterNumber + "]");
            AddProperty("ZeroDamping", "zeroDump[" + filterNumber + "]");
            AddProperty("PoleDamping", "poleDump[" + filterNumber + "]");
            AddProperty("PoleFrequency", "poleFreq[" + filterNumber + "]");
            // The five AddProperty mappings are made before this call, and isLoaded is still false
            // while it runs.
            RefreshContent();
            // isLoaded is never cleared after this point, so every later change made through the
            // setters counts as an edit.
            isLoaded = true;
        }

        #endregion
    }
}
