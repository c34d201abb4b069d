using System;

namespace BootLoaderCAN.ViewModel
{
    /// <summary>
    /// This is a base class for all ViewModels in the Wizard
    /// </summary>
    public abstract class WizardViewModelBase : BaseViewModel
    {
        bool isCurrentPage;
        /// <summary>
        /// Indicates if this is the Current page for the wizard
        /// </summary>
        public bool IsCurrentPage
        {
            get { return this.isCurrentPage; }

            set
            {
                if (value == this.isCurrentPage)
                {
                    return;
                }

                this.isCurrentPage = value;
                this.OnCurrentPageChanged();
                this.OnPropertyChanged("IsCurrentPage");
            }
        }

        /// <summary>
        /// Called when this ViewModel changes between being the current page and changes to
        /// being not the current page or vice versa.
        /// </summary>
        internal virtual void OnCurrentPageChanged()
        {
        }

        /// <summary>
        /// Indicates whether this ViewModel is valid or not.  If it is not valid, the wizard will not move
        /// forward until it does become valid.
        /// </summary>
        /// <returns>True if valid.  False if invalid.</returns>
        internal abstract bool IsValid();

        /// <summary>
        /// Try to go to the next step
        /// </summary>
        /// <param name="goNextDelegate">Delegate to be called when going next is complete, go next is asyncronous</param>
        /// <returns>True if going next is complete, false if waiting for callback</returns>
        internal virtual TryGoNextEnum TryGoNext(GoNextDelegate goNextDelegate)
        {
            return TryGoNextEnum.OK;
        }
    }
}
