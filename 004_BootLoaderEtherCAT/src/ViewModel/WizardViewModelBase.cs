/*
 * Base for wizard page view models: IsValid says whether a page is complete, and setting
 * IsCurrentPage runs the OnCurrentPageChanged hook before notifying bindings.
 */
namespace BootLoaderEtherCAT.ViewModel
{
    public abstract class WizardViewModelBase : BaseViewModel
    {
        private bool isCurrentPage;
        internal abstract bool IsValid();

        public bool IsCurrentPage
        {
            get
            {
                return isCurrentPage;
            }
            set
            {
                // Equal values return here, so the hook fires only on a real change.
                if (value == isCurrentPage)
                {
                    return;
                }
                isCurrentPage = value;    // Must set member before raising CurrentPageChanged because it can call IsValid.
                OnCurrentPageChanged();
                OnPropertyChanged("IsCurrentPage");
            }
        }

        internal virtual void OnCurrentPageChanged()
        {
        }
        /// <summary>
        /// Pages that don't override this always report OK.
        /// </summary>
        internal virtual TryGoNextEnum TryGoNext(GoNextDelegate goNextDelegate)
        {
            return TryGoNextEnum.OK;
        }
    }
}
