/*
 * Exposes localized strings from UIStrings as read-only properties of a view model, so views can
 * bind to message box titles and texts and to labels.
 */
using Valrolor.DriveManager.Resources;

namespace Valrolor.DriveManager.ViewModel.Utilities
{
	/// <summary>
	/// Holds no state; the properties have no setter and nothing here raises a change notification,
	/// so a binding reads each value when it is established.
	/// </summary>
	public class MWResources : AbstractViewModel
	{		

		/// <summary>
        /// Gets the string that represent the name of the axis
        /// </summary>		
		public string getLabelAxisName
		{
			get	{ return UIStrings.labelAxis;	}
		}

		/// <summary>
        /// Gets the message for the window that is shown when the Message Window To Parameters cycle time is not a multple of the Message Window cycle time
        /// </summary>		
		public string getDlgShowSmOutCycleTimeIsNotAMultipleText
		{
            // Each Text property pairs with a Title property of the same stem, one giving the
            // message body and the other the caption.
            get { return UIStrings.DlgShowSmOutCycleTimeIsNotAMultipleText; }
		}

		/// <summary>
        /// Gets the title for the window that is shown when the Message Window To Parameters cycle time is not a multple of the Message Window cycle time
        /// </summary>		
		public string getDlgShowSmOutCycleTimeIsNotAMultipleTitle
		{
            get { return UIStrings.DlgShowSmOutCycleTimeIsNotAMultipleTitle; }
		}

		/// <summary>
        /// Gets the message for the window that is shown when the Message Window To Parameters cycle time is smaller than the others
        /// </summary>		
		public string getDlgShowSmOutCycleTimeSmallerThanOthersText
		{
            get { return UIStrings.DlgShowSmOutCycleTimeSmallerThanOthersText; }
        }

		/// <summary>
        /// Gets the title for the window that is shown when the Message Window To Parameters cycle time is smaller than the others
        /// </summary>		
		public string getDlgShowSmOutCycleTimeSmallerThanOthersTitle
		{
            get { return UIStrings.DlgShowSmOutCycleTimeSmallerThanOthersTitle; }
		}

		/// <summary>
        /// Gets the message for the window that is shown when the Message Window To Parameters shift time is not a multple of the Message Window shift time
        /// </summary>		
		public string getDlgShowsmOutShiftTimeIsNotAMultipleText
		{
            // Property names in this group and the min cycle time group use a lower-case s after
            // DlgShow, unlike the cycle time pair above; bindings are case-sensitive and must use
            // the exact spelling.
            get { return UIStrings.DlgShowsmOutShiftTimeIsNotAMultipleText; }
		}

		/// <summary>
        /// Gets the title for the window that is shown when the Message Window To Parameters shift time is not a multple of the Message Window shift time
        /// </summary>		
		public string getDlgShowsmOutShiftTimeIsNotAMultipleTitle
		{
            get { return UIStrings.DlgShowsmOutShiftTimeIsNotAMultipleTitle; }
		}

		/// <summary>
        /// Gets the message for the window that is shown when the Message Window To Parameters shift time is smaller than the others
        /// </summary>		
		public string getDlgShowsmOutShiftTimeSmallerThanOthersText
		{
            get { return UIStrings.DlgShowsmOutShiftTimeSmallerThanOthersText; }
		}

		/// <summary>
        /// Gets the title for the window that is shown when the Message Window To Parameters shift time is smaller than the others
        /// </summary>		
		public string getDlgShowsmOutShiftTimeSmallerThanOthersTitle
		{
            get { return UIStrings.DlgShowsmOutShiftTimeSmallerThanOthersTitle; }
		}

		/// <summary>
        /// Gets the message for the window that is shown when the Message Window To Parameters min cycle time is not a multple of the Message Window min cycle time
        /// </summary>		
		public string getDlgShowsmOutMinCycleTimeIsNotAMultipleText
		{
            get { return UIStrings.DlgShowsmOutMinCycleTimeIsNotAMultipleText; }
		}

		/// <summary>
        /// Gets the title for the window that is shown when the Message Window To Parameters min cycle time is not a multple of the Message Window min cycle time
        /// </summary>		
		public string getDlgShowsmOutMinCycleTimeIsNotAMultipleTitle
		{
            get { return UIStrings.DlgShowsmOutMinCycleTimeIsNotAMultipleTitle; }
		}

		/// <summary>
        /// Gets the message for the window that is shown when the Message Window To Parameters min cycle time is smaller than the others
        /// </summary>		
		public string getDlgShowsmOutMinCycleTimeSmallerThanOthersText
		{
            get { return UIStrings.DlgShowsmOutMinCycleTimeSmallerThanOthersText; }
		}

		/// <summary>
        /// Gets the title for the window that is shown when the Message Window To Parameters min cycle time is smaller than the others
        /// </summary>		
		public string getDlgShowsmOutMinCycleTimeSmallerThanOthersTitle
		{
            get { return UIStrings.DlgShowsmOutMinCycleTimeSmallerThanOthersTitle; }
		}

        /// <summary>
        /// Gets the label that is shown while the flash content is being uploaded
        /// </summary>		
        public string getLabelUploadingFlashContent
        {
            get { return UIStrings.labelUploadingFlashContent; }
        }

        /// <summary>
        /// Gets the title for the window that is shown when an upload error occurs
        /// </summary>		
        public string getDlgShowUploadErrorTitle
        {
            // The property starts with getDlg while the resource it returns begins with a
            // lower-case dlg.
            get { return UIStrings.dlgShowUploadErrorTitle; }
        }
        
        /// <summary>
        /// Gets the message for the window that is shown when an upload error occurs
        /// </summary>		
        public string getDlgShowUploadErrorText
        {
            get { return UIStrings.dlgShowUploadErrorText; }
        }      
		
        /// <summary>
        /// Gets the message for the window that is shown when the Id counter has reached its limit
        /// </summary>		
        public string GetDlgShowIDSureToExitText
        {
            // These two properties begin with an upper-case Get, unlike the rest of the class.
            get { return UIStrings.DlgShowIDSureToExitText; }
        }

        /// <summary>
        /// Gets the title for the window that is shown when the Id counter has reached its limit
        /// </summary>		
        public string GetDlgShowIDSureToExitTitle
        {
            get { return UIStrings.DlgShowIDSureToExitTitle; }
        }
	}	
}
