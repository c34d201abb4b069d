/*
 * Exposes fixed strings from UIStrings as read-only properties of a view model instance, so code
 * or bindings holding an instance can read them. Each getter reads UIStrings again on every
 * access, and the class keeps no state of its own. Most properties come in Text/Title pairs named
 * after the same dialog.
 */
namespace Valrolor.DriveManager.ViewModel.Utilities
{
    using Valrolor.DriveManager.Resources;

    public class MWResources : AbstractViewModel
    {
        public string getLabelAxisName =>
            UIStrings.labelAxis;

        /// <summary>
        /// Three groups of four follow, for cycle time, shift time and minimum cycle time, each
        /// with a Text/Title pair for the "not a multiple" check and one for the "smaller than
        /// others" check.
        /// </summary>
        public string getDlgShowSmOutCycleTimeIsNotAMultipleText =>
            UIStrings.DlgShowSmOutCycleTimeIsNotAMultipleText;

        public string getDlgShowSmOutCycleTimeIsNotAMultipleTitle =>
            UIStrings.DlgShowSmOutCycleTimeIsNotAMultipleTitle;

        public string getDlgShowSmOutCycleTimeSmallerThanOthersText =>
            UIStrings.DlgShowSmOutCycleTimeSmallerThanOthersText;

        public string getDlgShowSmOutCycleTimeSmallerThanOthersTitle =>
            UIStrings.DlgShowSmOutCycleTimeSmallerThanOthersTitle;

        public string getDlgShowsmOutShiftTimeIsNotAMultipleText =>
            UIStrings.DlgShowsmOutShiftTimeIsNotAMultipleText;

        public string getDlgShowsmOutShiftTimeIsNotAMultipleTitle =>
            UIStrings.DlgShowsmOutShiftTimeIsNotAMultipleTitle;

        public string getDlgShowsmOutShiftTimeSmallerThanOthersText =>
            UIStrings.DlgShowsmOutShiftTimeSmallerThanOthersText;

        public string getDlgShowsmOutShiftTimeSmallerThanOthersTitle =>
            UIStrings.DlgShowsmOutShiftTimeSmallerThanOthersTitle;

        public string getDlgShowsmOutMinCycleTimeIsNotAMultipleText =>
            UIStrings.DlgShowsmOutMinCycleTimeIsNotAMultipleText;

        public string getDlgShowsmOutMinCycleTimeIsNotAMultipleTitle =>
            UIStrings.DlgShowsmOutMinCycleTimeIsNotAMultipleTitle;

        public string getDlgShowsmOutMinCycleTimeSmallerThanOthersText =>
            UIStrings.DlgShowsmOutMinCycleTimeSmallerThanOthersText;

        public string getDlgShowsmOutMinCycleTimeSmallerThanOthersTitle =>
            UIStrings.DlgShowsmOutMinCycleTimeSmallerThanOthersTitle;

        public string getLabelUploadingFlashContent =>
            UIStrings.labelUploadingFlashContent;

        public string getDlgShowUploadErrorTitle =>
            UIStrings.dlgShowUploadErrorTitle;

        public string getDlgShowUploadErrorText =>
            UIStrings.dlgShowUploadErrorText;

        /// <summary>
        /// These two start with a capital Get, unlike the rest; bindings must use the exact names.
        /// </summary>
        public string GetDlgShowIDSureToExitText =>
            UIStrings.DlgShowIDSureToExitText;

        public string GetDlgShowIDSureToExitTitle =>
            UIStrings.DlgShowIDSureToExitTitle;
    }
}
