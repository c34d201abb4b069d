/*
 * Exposes the localized UI strings of the UIStrings resource class as read-only instance
 * properties, so views and view models can reach them through an object rather than through the
 * static class. Each getter returns the matching UIStrings member on every read. Nothing is cached
 * and the class has no state, so any instance behaves exactly like any other.
 */
using Valrolor.DriveManager.Resources;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// The getters below are the class's whole behaviour. Adding a message means adding another
    /// getter that forwards to the matching UIStrings member.
    /// </summary>
    class MWDriveResources
    {
        /// <summary>
        /// The constructor does nothing, because every property reads UIStrings directly when it is
        /// accessed.
        /// </summary>
        public MWDriveResources()
        {
        }

        /// <summary>
        /// Most property names start with Get, but this one starts with a lower-case get, so
        /// bindings must use that exact spelling.
        /// </summary>
        public string getToolTipConnect
        {
            get { return UIStrings.toolTipConnect; }
        }

        public string GetDlgShowOfflineModeText
        {
            get { return UIStrings.dlgShowOfflineModeText; }
        }

        public string GetDlgShowOfflineModeTitle
        {
            get { return UIStrings.dlgShowOfflineModeTitle; }
        }

        public string GetDlgShowParametersLoadedText
        {
            get { return UIStrings.DlgShowParametersLoadedText; }
        }

        public string GetDlgShowParametersStoredTitle
        {
            get { return UIStrings.DlgShowParametersStoredTitle; }
        }

        public string GetDlgShowUnexpectedSDOResponseText
        {
            get { return UIStrings.DlgShowUnexpectedSDOResponseText; }
        }

        public string GetDlgShowUnexpectedSDOResponseTitle
        {
            get { return UIStrings.DlgShowUnexpectedSDOResponseTitle; }
        }

        public string GetDlgShowInvalidDriveStatusText
        {
            get { return UIStrings.DlgShowInvalidDriveStatusText; }
        }

        public string GetDlgShowInvalidDriveStatusTitle
        {
            get { return UIStrings.DlgShowInvalidDriveStatusTitle; }
        }

        public string GetLabelConnectingDrive
        {
            get { return UIStrings.labelConnectingDrive; }
        }

        public string GetLabelLogInfoConvertingParameter
        {
            get { return UIStrings.labelLogInfoConvertingParameter; }
        }

        public string GetLabelLogInfoSavingParameters
        {
            get { return UIStrings.labelLogInfoSavingParameters; }
        }

        public string GetLabelLogInfoParametersSaved
        {
            get { return UIStrings.labelLogInfoParametersSaved; }
        }

        public string GetLabelLogWarnSaveError
        {
            get { return UIStrings.labelLogWarnSaveError; }
        }

        public string GetLabelLogInfoReloadingConfiguration
        {
            get { return UIStrings.labelLogInfoReloadingConfiguration; }
        }

        public string GetLabelLogInfoConfigurationReloaded
        {
            get { return UIStrings.labelLogInfoConfigurationReloaded; }
        }

        public string GetLabelLogInfoResettingDevice
        {
            get { return UIStrings.labelLogInfoResettingDevice; }
        }

        public string GetLabelLogInfoDeviceResetted
        {
            get { return UIStrings.labelLogInfoDeviceResetted; }
        }

        /// <summary>
        /// From here the UIStrings members use a ShowDlg prefix while the properties keep the
        /// GetDlgShow prefix, so the two names do not match word for word.
        /// </summary>
        public string GetDlgShowDeviceResettedText
        {
            get { return UIStrings.ShowDlgDeviceResettedText; }
        }

        public string GetDlgShowDeviceResettedTitle
        {
            get { return UIStrings.ShowDlgDeviceResettedTitle; }
        }

        public string GetDlgShowErrorResettingDeviceText
        {
            get { return UIStrings.ShowDlgErrorResettingDeviceText; }
        }

        public string GetDlgShowErrorResettingDeviceTitle
        {
            get { return UIStrings.ShowDlgErrorResettingDeviceTitle; }
        }

        public string GetDlgShowResetDeviceText
        {
            get { return UIStrings.ShowDlgResetDeviceText; }
        }

        public string GetDlgShowResetDeviceTitle
        {
            get { return UIStrings.ShowDlgResetDeviceTitle; }
        }

        public string GetDlgShowDirectoryNotFoundText
        {
            get { return UIStrings.DlgShowDirectoryNotFoundText; }
        }

        /// <summary>
        /// The property name is spelled Tile but it returns DlgShowErrorTitle, so callers must use
        /// the property's own spelling.
        /// </summary>
        public string GetDlgShowErrorTile
        {
            get { return UIStrings.DlgShowErrorTitle; }
        }

        public string GetDriveAxisObjectNotFound
        {
            get { return UIStrings.DriveAxisObjectNotFound; }
        }

        public string GetDriveAxisInvalidValue
        {
            get { return UIStrings.DriveAxisInvalidValue; }
        }

        public string GetDriveAxisPropertyNameNotFound
        {
            get { return UIStrings.DriveAxisPropertyNameNotFound; }
        }

        public string GetLabelReadOnlyMode
        {
            get { return UIStrings.LabelReadOnlyMode; }
        }

        public string GetLabelNormalMode
        {
            get { return UIStrings.LabelNormalMode; }
        }

        public string GetLabelAdvancedMode
        {
            get { return UIStrings.LabelAdvancedMode; }
        }

        public string GetDlgError
        {
            get { return UIStrings.DlgError; }
        }

        /// <summary>
        /// This expression-bodied form reads UIStrings on each access, exactly like the get blocks.
        /// </summary>
        public string GetDlgWarning => UIStrings.dlgWarning;

        /// <summary>
        /// There are two variants of the motor-versus-drive current message. This one reads the
        /// _VerLess_106 resource and the next reads the plain one; choosing between them is left to
        /// the caller.
        /// </summary>
        public string GetDlgMotorCurrentIsBiggerThanDriveCurrent_VerLess_106 => UIStrings.dlgMotorCurrentIsBiggerThanDriveCurrent_VerLess_106;

        public string GetDlgMotorCurrentIsBiggerThanDriveCurrent => UIStrings.dlgMotorCurrentIsBiggerThanDriveCurrent;

        public string GetDlgShowEraseParamsText
        {
            get { return UIStrings.ShowDlgEraseParamsText; }
        }

        public string GetDlgShowEraseParamsTitle
        {
            get { return UIStrings.ShowDlgEraseParamsTitle; }
        }

        /// <summary>
        /// Despite the Eraseing name, this returns the labelLogInfoErasedParamsAndDeviceResetted
        /// string, not a separate message for erasing in progress.
        /// </summary>
        public string GetLabelLogInfoEraseingParams
        {
            get { return UIStrings.labelLogInfoErasedParamsAndDeviceResetted; }
        }

        /// <summary>
        /// The PSU fault getters come as text and title pairs for several dialogs, plus two log
        /// labels.
        /// </summary>
        public string GetDlgShowDeletePsuFaultsText
        {
            get { return UIStrings.DlgShowDeletePsuFaultsText; }
        }

        public string GetDlgShowDeletePsuFaultsTitle
        {
            get { return UIStrings.DlgShowDeletePsuFaultsTitle; }
        }

        public string GetLabelLogInfoResettingPsuFaults
        {
            get { return UIStrings.LabelLogInfoResettingPsuFaults; }
        }

        public string GetLabelLogInfoPsuFaultsResetted
        {
            get { return UIStrings.LabelLogInfoPsuFaultsResetted; }
        }

        public string GetDlgShowPsuFaultsResettedText
        {
            get { return UIStrings.DlgShowPsuFaultsResettedText; }
        }

        public string GetDlgShowPsuFaultsResettedTitle
        {
            get { return UIStrings.DlgShowPsuFaultsResettedTitle; }
        }

        public string GetDlgShowErrorPsuFaultsResettingText
        {
            get { return UIStrings.DlgShowErrorPsuFaultsResettingText; }
        }

        public string GetDlgShowErrorPsuFaultsResettingTitle
        {
            get { return UIStrings.DlgShowErrorPsuFaultsResettingTitle; }
        }
    }
}
