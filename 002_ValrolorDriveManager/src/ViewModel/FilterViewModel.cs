/*
 * Backs the configuration dialog for one numbered control-loop filter on a drive axis. The
 * constructor maps each property to an indexed parameter name for that filter number, then calls
 * RefreshContent. The four float setters call UpdateObjectDictionary every time they are set, but
 * FilterType does not; the filter type is passed to UpdateObjectDictionary only by the apply
 * command. ValuesModified records edits made after isLoaded is true and controls whether apply is
 * enabled.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;

namespace Valrolor.DriveManager.ViewModel
{
    internal class FilterViewModel : AbstractViewModel
    {
        #region Private Members

        private string dialogTitle;
        private FilterTypeEnum filterType;
        private float zeroFrequency;
        private float zeroDamping;
        private float poleFrequency;
        private float poleDamping;
        /// <summary>
        /// True after the user changes any value. The apply command is enabled only while this is
        /// set, and apply clears it.
        /// </summary>
        private bool valuesModified;
        private bool isLoaded;
        private bool isLPF;
        private bool isDiabledFilter;
        private bool isLagFilter;
        private bool isBQFilter;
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
        /// Besides storing the value, the setter keeps the six Is* flags so that exactly one of
        /// them matches the selected type, which lets the view switch layouts by binding to a
        /// single flag.
        /// </summary>
        public FilterTypeEnum FilterType
        {
            get
            {
                return filterType;
            }
            set
            {
                // Marks a change only when the value differs and isLoaded is true, so values
                // loaded during construction do not enable apply.
                if (filterType != value && isLoaded == true)
                {
                    ValuesModified = true;
                }
                filterType = value;
                // Each listed type sets its own flag and clears the other five. POLE maps to
                // IsLPF. A value not listed here leaves all flags as they were.
                switch (filterType)
                {
                    case FilterTypeEnum.Filter_Disabled:
                        IsDiabledFilter = true;
                        IsLPF = false;
                        IsLagFilter = false;
                        IsBQFilter = false;
                        IsDBPoleFilter = false;
                        IsDirCoeffFilter = false;
                        break;
                    case FilterTypeEnum.LAG:
                        IsLagFilter = true;
                        IsDiabledFilter = false;
                        IsLPF= false;
                        IsBQFilter = false;
                        IsDBPoleFilter = false;
                        IsDirCoeffFilter = false;
                        break;
                    case FilterTypeEnum.BQ:
                        IsBQFilter = true;
                        IsLagFilter = false;
                        IsDiabledFilter = false;
                        IsLPF = false;
                        IsDBPoleFilter = false;
                        IsDirCoeffFilter = false;
                        break;
                    case FilterTypeEnum.POLE:
                        IsLPF = true;
                        IsDiabledFilter = false;
                        IsLagFilter = false;
                        IsBQFilter = false;
                        IsDBPoleFilter = false;
                        IsDirCoeffFilter = false;
                        break;

                    case FilterTypeEnum.DBPOLE:
                        IsDBPoleFilter = true;
                        IsLPF = false;
                        IsDiabledFilter = false;
                        IsLagFilter = false;
                        IsBQFilter = false;
                        IsDirCoeffFilter = false;
                        break;
                    case FilterTypeEnum.DIRCOEF:
                        IsDirCoeffFilter = true;
                        IsLPF = false;
                        IsDiabledFilter = false;
                        IsLagFilter = false;
                        IsBQFilter= false;
                        IsDBPoleFilter = false;
                        break;

                }
                
                OnPropertyChanged("FilterType");
            }
        }

        /// <summary>
        /// Unlike FilterType, each float is passed to UpdateObjectDictionary on every set, even
        /// when the value is unchanged.
        /// </summary>
        public float ZeroFrequency
        {
            get { return zeroFrequency; }
            set
            {
                // This is an exact float comparison: setting the same value does not mark a
                // change, but the UpdateObjectDictionary call below still runs.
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

        public bool ValuesModified
        {
            get { return valuesModified; }
            set
            {
                valuesModified = value;
                OnPropertyChanged("ValuesModified");
            }
        }
        public bool IsLPF
        {
            get
            {
                return isLPF;
            }
            set
            {
                isLPF = value;
                OnPropertyChanged("IsLPF");
            }
        }

        public bool IsDiabledFilter
        {
            get
            {
                return isDiabledFilter;
            }
            set
            {
                isDiabledFilter = value;
                OnPropertyChanged("IsDiabledFilter");
            }
        }

        public bool IsLagFilter
        {
            get
            {
                return isLagFilter;
            }
            set
            {
                isLagFilter = value;
                OnPropertyChanged("IsLagFilter");
            }
        }

        public bool IsBQFilter
        {
            get
            {
                return isBQFilter;
            }
            set
            {
                isBQFilter = value;
                OnPropertyChanged("IsBQFilter");
            }
        }
        
        public bool IsDBPoleFilter
        {
            get
            {
                return isDBPoleFilter;
            }
            set
            {
                isDBPoleFilter = value;
                OnPropertyChanged("IsDBPoleFilter");
            }
        }
        public bool IsDirCoeffFilter
        {
            get
            {
                return isDirCoeffFilter;
            }
            set
            {
                isDirCoeffFilter = value;
                OnPropertyChanged("IsDirCoeffFilter");
            }
        }


        #endregion
        #region Commands
        private DelegateCommand applyCommand;
        public System.Windows.Input.ICommand ApplyCommand
        {
            get
            {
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
        /// Passes the filter type to UpdateObjectDictionary twice: first as Filter_Disabled, then
        /// as the type that was selected. The FilterType setter runs both times, so the Is* flags
        /// switch to disabled and back.
        /// </summary>
        private void ApplyCommandExecuted()
        {
            FilterTypeEnum selectedType = FilterType;

            // Each FilterType set goes through the setter. Once isLoaded is true, this change also
            // sets ValuesModified.
            FilterType = FilterTypeEnum.Filter_Disabled;
            UpdateObjectDictionary("FilterType", FilterType);

            FilterType = selectedType;

            // This must come after the type is restored. Restoring the type can set ValuesModified
            // again, so clearing it earlier would leave apply enabled.
            ValuesModified = false;
            UpdateObjectDictionary("FilterType", FilterType);

        }


        #endregion

        #region Construtor

        /// <summary>
        /// For filterNumber 2, the properties map to "filterType[2]", "zeroFreq[2]", "zeroDump[2]",
        /// "poleDump[2]" and "poleFreq[2]", and the title ends in " 2".
        /// </summary>
        public FilterViewModel(DriveAxis axis, int filterNumber) : base(axis)
        {
            dialogTitle = UIStrings.dlgFilterConfigurationTitle +" "+ filterNumber;
            ViewModelName = "Filter Position";
            AddProperty("FilterType", "filterType["+filterNumber+"]" );
            AddProperty("ZeroFrequency","zeroFreq["+filterNumber+"]");
            AddProperty("ZeroDamping","zeroDump["+filterNumber+"]");
            AddProperty("PoleDamping","poleDump["+filterNumber+"]");
            AddProperty("PoleFrequency","poleFreq["+filterNumber+"]");
            // RefreshContent is called only after all five mappings have been added.
            RefreshContent();
            isLoaded = true;
        }

        #endregion
    }
}
