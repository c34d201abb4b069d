/*
 * Exposes localized UI strings as read-only instance properties, so a view or view model can bind
 * to them or read them by name. Each getter returns the matching entry of UIStrings at the moment
 * it is read, and the class keeps no state of its own. The entries cover dialog texts and titles,
 * log-line labels, drive-axis error messages and operating-mode captions. Most property names
 * repeat the key they read with a Get prefix added, but several do not, so each getter's key must
 * be checked before a binding is wired to it.
 */
using System;
using System.Linq;

using System.Windows;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;
using Xceed.Wpf.Toolkit;
using Valrolor.DriveManager.View;
using CsvHelper;
using Ionic.Zip;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Class containing all string resources declared
    /// </summary>
    class MWDriveResources
    {
        /// <summary>
        /// Tooltip text for the connect action. This getter's name starts in lower case, unlike
        /// every other property here, so bindings must use getToolTipConnect exactly as written.
        /// </summary>
        public string getToolTipConnect {
            get { return Valrolor.DriveManager.Resources.UIStrings.toolTipConnect; }
        }

        //-------------------------------------- String Resources Dialog text --------------------------------------
        /// <summary>
        /// Dialog Text offline mode
        /// </summary>
        public string GetDlgShowOfflineModeText
        {
            // None of these getters has a backing field, so nothing is cached here. Each read goes
            // back to UIStrings, and a later change in what UIStrings returns is seen on the next
            // read.
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.dlgShowOfflineModeText;
            }
        }
        /// <summary>
        /// Dialog Title offline mode
        /// </summary>
        public string GetDlgShowOfflineModeTitle
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.dlgShowOfflineModeTitle;
            }
        }

        /// <summary>
        /// Dialog Text parameters loaded from drive
        /// </summary>
        public string GetDlgShowParametersLoadedText
        {
            // Reads the ParametersLoaded text key, while the getter after it reads the
            // ParametersStored title key. The two are separate entries, so a caller building one
            // dialog picks them by key and not by their order here.
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowParametersLoadedText;
            }
        }
        /// <summary>
        /// Dialog Title parameters stored in drive
        /// </summary>
        public string GetDlgShowParametersStoredTitle
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowParametersStoredTitle;
            }
        }
        /// <summary>
        /// Dialog Text unexpected SDO response
        /// </summary>
        public string GetDlgShowUnexpectedSDOResponseText
        {
            // Text for an unexpected SDO response. The getter after it reads the matching title
            // key.
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowUnexpectedSDOResponseText;
            }
        }
        /// <summary>
        /// Dialog Title unexpected SDO response
        /// </summary>
        public string GetDlgShowUnexpectedSDOResponseTitle
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowUnexpectedSDOResponseTitle;
            }
        }

        /// <summary>
        /// Text for an invalid drive status. GetDlgShowInvalidDriveStatusTitle below reads the
        /// matching title key.
        /// </summary>
        public string GetDlgShowInvalidDriveStatusText
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowInvalidDriveStatusText;
            }
        }
        public string GetDlgShowInvalidDriveStatusTitle
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowInvalidDriveStatusTitle;
            }
        }
        /// <summary>
        /// Reads labelConnectingDrive. The property name starts with an upper-case L while the key
        /// starts with a lower-case l.
        /// </summary>
        public string GetLabelConnectingDrive
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.labelConnectingDrive;
            }
        }
        /// <summary>
        /// From here through GetLabelLogInfoDeviceResetted, each getter reads the key that has its
        /// own name with the Get prefix dropped and the first letter lowered. For example,
        /// GetLabelLogInfoConvertingParameter reads labelLogInfoConvertingParameter.
        /// </summary>
        public string GetLabelLogInfoConvertingParameter
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.labelLogInfoConvertingParameter;
            }
        }
        public string GetLabelLogInfoSavingParameters
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.labelLogInfoSavingParameters;
            }
        }
        public string GetLabelLogInfoParametersSaved
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.labelLogInfoParametersSaved;
            }
        }
        public string GetLabelLogWarnSaveError
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.labelLogWarnSaveError;
            }
        }        
        public string GetLabelLogInfoReloadingConfiguration
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.labelLogInfoReloadingConfiguration;
            }
        }
        public string GetLabelLogInfoConfigurationReloaded
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.labelLogInfoConfigurationReloaded;
            }
        }

        public string GetLabelLogInfoResettingDevice
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.labelLogInfoResettingDevice;
            }
        }
        public string GetLabelLogInfoDeviceResetted
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.labelLogInfoDeviceResetted;
            }
        }
        /// <summary>
        /// From here through GetDlgShowResetDeviceTitle the key swaps the first two words of the
        /// property name: GetDlgShowX reads ShowDlgX. The erase-params getters further down follow
        /// the same rule.
        /// </summary>
        public string GetDlgShowDeviceResettedText
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.ShowDlgDeviceResettedText;
            }            
        }
        public string GetDlgShowDeviceResettedTitle
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.ShowDlgDeviceResettedTitle;
            }
        }
        public string GetDlgShowErrorResettingDeviceText
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.ShowDlgErrorResettingDeviceText;
            }
        }
        public string GetDlgShowErrorResettingDeviceTitle
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.ShowDlgErrorResettingDeviceTitle;
            }
        }
        public string GetDlgShowResetDeviceText
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.ShowDlgResetDeviceText;
            }
        }
        public string GetDlgShowResetDeviceTitle
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.ShowDlgResetDeviceTitle;
            }
        }
        /// <summary>
        /// Text for a directory that was not found. No title getter uses this key name, so callers
        /// pair it with another title.
        /// </summary>
        public string GetDlgShowDirectoryNotFoundText
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowDirectoryNotFoundText;
            }
        }

        /// <summary>
        /// The property name ends in Tile while the key read is DlgShowErrorTitle. Bindings must
        /// use the property name as written.
        /// </summary>
        public string GetDlgShowErrorTile
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowErrorTitle;
            }
        }

        /// <summary>
        /// These three getters read DriveAxis keys without any Dlg prefix: object not found,
        /// invalid value and property name not found.
        /// </summary>
        public string GetDriveAxisObjectNotFound
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DriveAxisObjectNotFound;
            }
        }
        public string GetDriveAxisInvalidValue
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DriveAxisInvalidValue;
            }
        }
        public string GetDriveAxisPropertyNameNotFound
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DriveAxisPropertyNameNotFound;
            }
        }
        /// <summary>
        /// Captions for the read-only, normal and advanced modes. The keys start with an upper-case
        /// Label, unlike the log labels above.
        /// </summary>
        public string GetLabelReadOnlyMode
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.LabelReadOnlyMode;
            }
        }
        public string GetLabelNormalMode
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.LabelNormalMode;
            }
        }
        public string GetLabelAdvancedMode
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.LabelAdvancedMode;
            }
        }
        /// <summary>
        /// GetDlgError reads DlgError, while GetDlgWarning below reads the lower-case key
        /// dlgWarning.
        /// </summary>
        public string GetDlgError
        {
            get 
            { 
                return Valrolor.DriveManager.Resources.UIStrings.DlgError; 
            }
        }
        public string GetDlgWarning
        {
            get 
            { 
                return Valrolor.DriveManager.Resources.UIStrings.dlgWarning; 
            }
        }
        /// <summary>
        /// Reads the key with the _VerLess_106 suffix. The getter after it reads the key without
        /// the suffix, so the caller chooses which of the two messages to show.
        /// </summary>
        public string GetDlgMotorCurrentIsBiggerThanDriveCurrent_VerLess_106
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.dlgMotorCurrentIsBiggerThanDriveCurrent_VerLess_106;
            }
        }
        public string GetDlgMotorCurrentIsBiggerThanDriveCurrent
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.dlgMotorCurrentIsBiggerThanDriveCurrent;
            }
        }

        #region Reset Param        
        /// <summary>
        /// Reads ShowDlgEraseParamsText. The title getter after it reads ShowDlgEraseParamsTitle.
        /// </summary>
        public string GetDlgShowEraseParamsText
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.ShowDlgEraseParamsText;
            }
        }
        public string GetDlgShowEraseParamsTitle
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.ShowDlgEraseParamsTitle;
            }
        }
        /// <summary>
        /// Reads the labelLogInfoErasedParamsAndDeviceResetted key, which does not match the
        /// property name.
        /// </summary>
        public string GetLabelLogInfoEraseingParams
        {
            get 
            { 
                return Valrolor.DriveManager.Resources.UIStrings.labelLogInfoErasedParamsAndDeviceResetted; 
            }
        }
        #endregion
        #region PSU Faults
        /// <summary>
        /// Every getter in this region reads the key with exactly its own name minus Get, with no
        /// word swap and no change of case.
        /// </summary>
        public string GetDlgShowDeletePsuFaultsText
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowDeletePsuFaultsText;
            }
        }
        public string GetDlgShowDeletePsuFaultsTitle
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowDeletePsuFaultsTitle;
            }
        }
        public string GetLabelLogInfoResettingPsuFaults
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.LabelLogInfoResettingPsuFaults;
            }
        }
        public string GetLabelLogInfoPsuFaultsResetted
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.LabelLogInfoPsuFaultsResetted;
            }
        }
        /// <summary>
        /// Text shown after the PSU faults were reset. The title getter follows it.
        /// </summary>
        public string GetDlgShowPsuFaultsResettedText
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowPsuFaultsResettedText;
            }
        }
        public string GetDlgShowPsuFaultsResettedTitle
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowPsuFaultsResettedTitle;
            }
        }
        /// <summary>
        /// Text shown when resetting the PSU faults failed. The title getter follows it.
        /// </summary>
        public string GetDlgShowErrorPsuFaultsResettingText
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowErrorPsuFaultsResettingText;
            }
        }
        public string GetDlgShowErrorPsuFaultsResettingTitle
        {
            get
            {
                return Valrolor.DriveManager.Resources.UIStrings.DlgShowErrorPsuFaultsResettingTitle;
            }
        }
        #endregion
    }
}
