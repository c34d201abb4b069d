namespace Valrolor.DriveManager.ViewModel.WizardIdentification
{
    public abstract class WizardViewModelBase : BaseViewModel
    {
        #region Fields

        private bool isCurrentPage;

        #endregion // Fields

        #region Properties

        #region IsCurrentPage

        /// <summary>
        /// Gets/sets whether this page is the current page of the Wizard.
        /// </summary>
        public bool IsCurrentPage
        {
            get { return isCurrentPage; }
            set
            {
                if (value == isCurrentPage)
                    return;

                isCurrentPage = value;
                OnCurrentPageChanged();

                this.OnPropertyChanged("IsCurrentPage");
            }
        }
        internal virtual void OnCurrentPageChanged()
        { }

        #endregion // IsCurrentPage

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Determines if the Next button can be clicked.
        /// </summary>
        /// <returns></returns>
        internal abstract bool IsValid();

        /// <summary>
        /// Attempts to go to the next page of the Wizard.
        /// </summary>
        internal virtual TryGoNextEnum TryGoNext(GoNextDelegate goNextDelegate)
        {
            return TryGoNextEnum.OK; // Here we go to next page every time
        }

        #endregion // Methods
    }
}
