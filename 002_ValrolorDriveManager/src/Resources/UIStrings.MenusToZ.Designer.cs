namespace Valrolor.DriveManager.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class UIStrings {
        
        public static string miSaveAs {
            get {
                return ResourceManager.GetString("miSaveAs", resourceCulture);
            }
        }
        
        public static string miSaveParametersOnEprom {
            get {
                return ResourceManager.GetString("miSaveParametersOnEprom", resourceCulture);
            }
        }
        
        public static string miSaveParametersOnEprom_Gen4 {
            get {
                return ResourceManager.GetString("miSaveParametersOnEprom_Gen4", resourceCulture);
            }
        }
        
        public static string miSaveParametersOnFile {
            get {
                return ResourceManager.GetString("miSaveParametersOnFile", resourceCulture);
            }
        }
        
        public static string miSaveParametersOnFile_Gen4 {
            get {
                return ResourceManager.GetString("miSaveParametersOnFile_Gen4", resourceCulture);
            }
        }
        
        public static string miSel {
            get {
                return ResourceManager.GetString("miSel", resourceCulture);
            }
        }
        
        public static string miSwitchAxisItem_Gen4 {
            get {
                return ResourceManager.GetString("miSwitchAxisItem_Gen4", resourceCulture);
            }
        }
        
        public static string miTools {
            get {
                return ResourceManager.GetString("miTools", resourceCulture);
            }
        }
        
        public static string nameBrakeClosingTime {
            get {
                return ResourceManager.GetString("nameBrakeClosingTime", resourceCulture);
            }
        }
        
        public static string nameBrakeOpeningTime {
            get {
                return ResourceManager.GetString("nameBrakeOpeningTime", resourceCulture);
            }
        }
        
        public static string nameFamily {
            get {
                return ResourceManager.GetString("nameFamily", resourceCulture);
            }
        }
        
        public static string nameID {
            get {
                return ResourceManager.GetString("nameID", resourceCulture);
            }
        }
        
        public static string nameInductance {
            get {
                return ResourceManager.GetString("nameInductance", resourceCulture);
            }
        }
        
        public static string nameIronPowerLoss {
            get {
                return ResourceManager.GetString("nameIronPowerLoss", resourceCulture);
            }
        }
        
        public static string nameKt {
            get {
                return ResourceManager.GetString("nameKt", resourceCulture);
            }
        }
        
        public static string nameMaximumCurrent {
            get {
                return ResourceManager.GetString("nameMaximumCurrent", resourceCulture);
            }
        }
        
        public static string nameMaximumSpeed {
            get {
                return ResourceManager.GetString("nameMaximumSpeed", resourceCulture);
            }
        }
        
        public static string nameMotorThermalCapacitance1 {
            get {
                return ResourceManager.GetString("nameMotorThermalCapacitance1", resourceCulture);
            }
        }
        
        public static string nameMotorThermalCapacitance2 {
            get {
                return ResourceManager.GetString("nameMotorThermalCapacitance2", resourceCulture);
            }
        }
        
        public static string nameMotorThermalResistance1 {
            get {
                return ResourceManager.GetString("nameMotorThermalResistance1", resourceCulture);
            }
        }
        
        public static string nameMotorThermalResistance2 {
            get {
                return ResourceManager.GetString("nameMotorThermalResistance2", resourceCulture);
            }
        }
        
        public static string nameNominalCurrent {
            get {
                return ResourceManager.GetString("nameNominalCurrent", resourceCulture);
            }
        }
        
        public static string namePoliMotor {
            get {
                return ResourceManager.GetString("namePoliMotor", resourceCulture);
            }
        }
        
        public static string nameRatedSpeed {
            get {
                return ResourceManager.GetString("nameRatedSpeed", resourceCulture);
            }
        }
        
        public static string nameResistance {
            get {
                return ResourceManager.GetString("nameResistance", resourceCulture);
            }
        }
        
        public static string nameThermalResistance {
            get {
                return ResourceManager.GetString("nameThermalResistance", resourceCulture);
            }
        }
        
        public static string nameVBus {
            get {
                return ResourceManager.GetString("nameVBus", resourceCulture);
            }
        }
        
        public static string NumberOfLutElementsLabel {
            get {
                return ResourceManager.GetString("NumberOfLutElementsLabel", resourceCulture);
            }
        }
        
        public static string ResolverSetupError {
            get {
                return ResourceManager.GetString("ResolverSetupError", resourceCulture);
            }
        }
        
        public static string ResolverSetupErrorInterfaceX {
            get {
                return ResourceManager.GetString("ResolverSetupErrorInterfaceX", resourceCulture);
            }
        }
        
        public static string ShowDlgAccessRightsText {
            get {
                return ResourceManager.GetString("ShowDlgAccessRightsText", resourceCulture);
            }
        }
        
        public static string ShowDlgDeviceResettedText {
            get {
                return ResourceManager.GetString("ShowDlgDeviceResettedText", resourceCulture);
            }
        }
        
        public static string ShowDlgDeviceResettedTitle {
            get {
                return ResourceManager.GetString("ShowDlgDeviceResettedTitle", resourceCulture);
            }
        }
        
        public static string ShowDlgEraseParamsText {
            get {
                return ResourceManager.GetString("ShowDlgEraseParamsText", resourceCulture);
            }
        }
        
        public static string ShowDlgEraseParamsTitle {
            get {
                return ResourceManager.GetString("ShowDlgEraseParamsTitle", resourceCulture);
            }
        }
        
        public static string ShowDlgErrorResettingDeviceText {
            get {
                return ResourceManager.GetString("ShowDlgErrorResettingDeviceText", resourceCulture);
            }
        }
        
        public static string ShowDlgErrorResettingDeviceTitle {
            get {
                return ResourceManager.GetString("ShowDlgErrorResettingDeviceTitle", resourceCulture);
            }
        }
        
        public static string ShowDlgFileXmlNotFoundSelectAnotherText {
            get {
                return ResourceManager.GetString("ShowDlgFileXmlNotFoundSelectAnotherText", resourceCulture);
            }
        }
        
        public static string ShowDlgFileXmlNotFoundSelectAnotherText2 {
            get {
                return ResourceManager.GetString("ShowDlgFileXmlNotFoundSelectAnotherText2", resourceCulture);
            }
        }
        
        public static string ShowDlgFileXmlNotFoundSelectAnotherTitle {
            get {
                return ResourceManager.GetString("ShowDlgFileXmlNotFoundSelectAnotherTitle", resourceCulture);
            }
        }
        
        public static string ShowDlgInstallNewerGuiText {
            get {
                return ResourceManager.GetString("ShowDlgInstallNewerGuiText", resourceCulture);
            }
        }
        
        public static string ShowDlgNotEnoughRightsText {
            get {
                return ResourceManager.GetString("ShowDlgNotEnoughRightsText", resourceCulture);
            }
        }
        
        public static string ShowDlgResetDeviceText {
            get {
                return ResourceManager.GetString("ShowDlgResetDeviceText", resourceCulture);
            }
        }
        
        public static string ShowDlgResetDeviceTitle {
            get {
                return ResourceManager.GetString("ShowDlgResetDeviceTitle", resourceCulture);
            }
        }
        
        public static string ShowDlgUnknownFwVersionText {
            get {
                return ResourceManager.GetString("ShowDlgUnknownFwVersionText", resourceCulture);
            }
        }
        
        public static string StatusLabelReady {
            get {
                return ResourceManager.GetString("StatusLabelReady", resourceCulture);
            }
        }
        
        public static string StatusLabelUploading {
            get {
                return ResourceManager.GetString("StatusLabelUploading", resourceCulture);
            }
        }
        
        public static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        
        public static string tab1stSTDInterfaceX2 {
            get {
                return ResourceManager.GetString("tab1stSTDInterfaceX2", resourceCulture);
            }
        }
        
        public static string tab1stSTDInterfaceX3 {
            get {
                return ResourceManager.GetString("tab1stSTDInterfaceX3", resourceCulture);
            }
        }
        
        public static string tab2ndSTDInterfaceX2 {
            get {
                return ResourceManager.GetString("tab2ndSTDInterfaceX2", resourceCulture);
            }
        }
        
        public static string tabActivation {
            get {
                return ResourceManager.GetString("tabActivation", resourceCulture);
            }
        }
        
        public static string tabChannels {
            get {
                return ResourceManager.GetString("tabChannels", resourceCulture);
            }
        }
        
        public static string tabEEpromContent {
            get {
                return ResourceManager.GetString("tabEEpromContent", resourceCulture);
            }
        }
        
        public static string tabFeedbackSources {
            get {
                return ResourceManager.GetString("tabFeedbackSources", resourceCulture);
            }
        }
        
        public static string tableActiveFaultListFault {
            get {
                return ResourceManager.GetString("tableActiveFaultListFault", resourceCulture);
            }
        }
        
        public static string tableEEPRomAddress {
            get {
                return ResourceManager.GetString("tableEEPRomAddress", resourceCulture);
            }
        }
        
        public static string tableEEPRomDescription {
            get {
                return ResourceManager.GetString("tableEEPRomDescription", resourceCulture);
            }
        }
        
        public static string tableEEPRomValue {
            get {
                return ResourceManager.GetString("tableEEPRomValue", resourceCulture);
            }
        }
        
        public static string tableFaultConfigFault {
            get {
                return ResourceManager.GetString("tableFaultConfigFault", resourceCulture);
            }
        }
        
        public static string tableFaultConfigReaction {
            get {
                return ResourceManager.GetString("tableFaultConfigReaction", resourceCulture);
            }
        }
        
        public static string tableFaultConfigStatus {
            get {
                return ResourceManager.GetString("tableFaultConfigStatus", resourceCulture);
            }
        }
        
        public static string tableFaultDescriptionAnalogic {
            get {
                return ResourceManager.GetString("tableFaultDescriptionAnalogic", resourceCulture);
            }
        }
        
        public static string tableFaultHistoryFault {
            get {
                return ResourceManager.GetString("tableFaultHistoryFault", resourceCulture);
            }
        }
        
        public static string tableFaultHistoryNumber {
            get {
                return ResourceManager.GetString("tableFaultHistoryNumber", resourceCulture);
            }
        }
        
        public static string tableFaultHistoryTime {
            get {
                return ResourceManager.GetString("tableFaultHistoryTime", resourceCulture);
            }
        }
        
        public static string tableFileID {
            get {
                return ResourceManager.GetString("tableFileID", resourceCulture);
            }
        }
        
        public static string tableFileName {
            get {
                return ResourceManager.GetString("tableFileName", resourceCulture);
            }
        }
        
        public static string tableFileSize {
            get {
                return ResourceManager.GetString("tableFileSize", resourceCulture);
            }
        }
        
        public static string tableLookupConfigInput {
            get {
                return ResourceManager.GetString("tableLookupConfigInput", resourceCulture);
            }
        }
        
        public static string tableLookupConfigPositionOutput {
            get {
                return ResourceManager.GetString("tableLookupConfigPositionOutput", resourceCulture);
            }
        }
        
        public static string tableLookupConfigVelocityOutput {
            get {
                return ResourceManager.GetString("tableLookupConfigVelocityOutput", resourceCulture);
            }
        }
        
        public static string tabLoadSaveFile {
            get {
                return ResourceManager.GetString("tabLoadSaveFile", resourceCulture);
            }
        }
        
        public static string tabOPTInterfaceX1 {
            get {
                return ResourceManager.GetString("tabOPTInterfaceX1", resourceCulture);
            }
        }
        
        public static string tabSelectTransducerType {
            get {
                return ResourceManager.GetString("tabSelectTransducerType", resourceCulture);
            }
        }
        
        public static string tabUnitsConversion {
            get {
                return ResourceManager.GetString("tabUnitsConversion", resourceCulture);
            }
        }
        
        public static string tabVisualization {
            get {
                return ResourceManager.GetString("tabVisualization", resourceCulture);
            }
        }
        
        public static string terminalInfo {
            get {
                return ResourceManager.GetString("terminalInfo", resourceCulture);
            }
        }
        
        public static string textHomingAngularVelocity {
            get {
                return ResourceManager.GetString("textHomingAngularVelocity", resourceCulture);
            }
        }
        
        public static string textHomingCurrentLimit {
            get {
                return ResourceManager.GetString("textHomingCurrentLimit", resourceCulture);
            }
        }
        
        public static string textHomingFinalAngularPosition {
            get {
                return ResourceManager.GetString("textHomingFinalAngularPosition", resourceCulture);
            }
        }
        
        public static string textHomingFinalLinearPosition {
            get {
                return ResourceManager.GetString("textHomingFinalLinearPosition", resourceCulture);
            }
        }
        
        public static string textHomingLinearVelocity {
            get {
                return ResourceManager.GetString("textHomingLinearVelocity", resourceCulture);
            }
        }
        
        public static string textHomingStatus {
            get {
                return ResourceManager.GetString("textHomingStatus", resourceCulture);
            }
        }
        
        public static string toolTipConnect {
            get {
                return ResourceManager.GetString("toolTipConnect", resourceCulture);
            }
        }
        
        public static string toolTipDisconnect {
            get {
                return ResourceManager.GetString("toolTipDisconnect", resourceCulture);
            }
        }
        
        public static string toolTipEmergencyStop {
            get {
                return ResourceManager.GetString("toolTipEmergencyStop", resourceCulture);
            }
        }
        
        public static string toolTipJogMinus {
            get {
                return ResourceManager.GetString("toolTipJogMinus", resourceCulture);
            }
        }
        
        public static string toolTipJogPlus {
            get {
                return ResourceManager.GetString("toolTipJogPlus", resourceCulture);
            }
        }
        
        public static string toolTipMonitor {
            get {
                return ResourceManager.GetString("toolTipMonitor", resourceCulture);
            }
        }
        
        public static string toolTipRefresh {
            get {
                return ResourceManager.GetString("toolTipRefresh", resourceCulture);
            }
        }
        
        public static string toolTipSendCommand {
            get {
                return ResourceManager.GetString("toolTipSendCommand", resourceCulture);
            }
        }
        
        public static string toolTipStart {
            get {
                return ResourceManager.GetString("toolTipStart", resourceCulture);
            }
        }
        
        public static string toolTipStop {
            get {
                return ResourceManager.GetString("toolTipStop", resourceCulture);
            }
        }
        
        public static string toolTipTerminal {
            get {
                return ResourceManager.GetString("toolTipTerminal", resourceCulture);
            }
        }
        
        public static string toolTipUploadAll {
            get {
                return ResourceManager.GetString("toolTipUploadAll", resourceCulture);
            }
        }
        
        public static string treeViewApplicationParameters {
            get {
                return ResourceManager.GetString("treeViewApplicationParameters", resourceCulture);
            }
        }
        
        public static string treeViewCommunication {
            get {
                return ResourceManager.GetString("treeViewCommunication", resourceCulture);
            }
        }
        
        public static string treeViewDigitalStandardIO {
            get {
                return ResourceManager.GetString("treeViewDigitalStandardIO", resourceCulture);
            }
        }
        
        public static string treeViewFaultDisplay {
            get {
                return ResourceManager.GetString("treeViewFaultDisplay", resourceCulture);
            }
        }
        
        public static string treeViewFeedback {
            get {
                return ResourceManager.GetString("treeViewFeedback", resourceCulture);
            }
        }
        
        public static string treeViewMotionTask {
            get {
                return ResourceManager.GetString("treeViewMotionTask", resourceCulture);
            }
        }
        
        public static string treeViewMotorParameters {
            get {
                return ResourceManager.GetString("treeViewMotorParameters", resourceCulture);
            }
        }
        
        public static string treeViewPositionLoop {
            get {
                return ResourceManager.GetString("treeViewPositionLoop", resourceCulture);
            }
        }
        
        public static string treeViewPressureLoop {
            get {
                return ResourceManager.GetString("treeViewPressureLoop", resourceCulture);
            }
        }
        
        public static string treeViewPumpParameters {
            get {
                return ResourceManager.GetString("treeViewPumpParameters", resourceCulture);
            }
        }
        
        public static string treeViewScope {
            get {
                return ResourceManager.GetString("treeViewScope", resourceCulture);
            }
        }
        
        public static string treeViewVelocityLoop {
            get {
                return ResourceManager.GetString("treeViewVelocityLoop", resourceCulture);
            }
        }
        
        public static string UnableToSelectADCcarrierChannelX {
            get {
                return ResourceManager.GetString("UnableToSelectADCcarrierChannelX", resourceCulture);
            }
        }
        
        public static string UnableToSelectADCchannelCosineX {
            get {
                return ResourceManager.GetString("UnableToSelectADCchannelCosineX", resourceCulture);
            }
        }
        
        public static string UnableToSelectADCchannelSineX {
            get {
                return ResourceManager.GetString("UnableToSelectADCchannelSineX", resourceCulture);
            }
        }
        
        public static string UnableToSelectInterfaceX {
            get {
                return ResourceManager.GetString("UnableToSelectInterfaceX", resourceCulture);
            }
        }
        
        public static string ViewModelBusControl {
            get {
                return ResourceManager.GetString("ViewModelBusControl", resourceCulture);
            }
        }
        
        public static string ViewModelWindGenMode {
            get {
                return ResourceManager.GetString("ViewModelWindGenMode", resourceCulture);
            }
        }
        
        public static string viewNameApplicationParameters {
            get {
                return ResourceManager.GetString("viewNameApplicationParameters", resourceCulture);
            }
        }
        
        public static string viewNameCommunication {
            get {
                return ResourceManager.GetString("viewNameCommunication", resourceCulture);
            }
        }
        
        public static string viewNameDigitalOscilloscope {
            get {
                return ResourceManager.GetString("viewNameDigitalOscilloscope", resourceCulture);
            }
        }
        
        public static string viewNameDigitalStandardIO {
            get {
                return ResourceManager.GetString("viewNameDigitalStandardIO", resourceCulture);
            }
        }
        
        public static string viewNameFaultDisplay {
            get {
                return ResourceManager.GetString("viewNameFaultDisplay", resourceCulture);
            }
        }
        
        public static string viewNameFeedback {
            get {
                return ResourceManager.GetString("viewNameFeedback", resourceCulture);
            }
        }
        
        public static string viewNameMotionTask {
            get {
                return ResourceManager.GetString("viewNameMotionTask", resourceCulture);
            }
        }
        
        public static string viewNameMotorParameters {
            get {
                return ResourceManager.GetString("viewNameMotorParameters", resourceCulture);
            }
        }
        
        public static string viewNamePositionLoop {
            get {
                return ResourceManager.GetString("viewNamePositionLoop", resourceCulture);
            }
        }
        
        public static string viewNamePressureLoop {
            get {
                return ResourceManager.GetString("viewNamePressureLoop", resourceCulture);
            }
        }
        
        public static string viewNamePumpParameters {
            get {
                return ResourceManager.GetString("viewNamePumpParameters", resourceCulture);
            }
        }
        
        public static string viewNameVelocityLoop {
            get {
                return ResourceManager.GetString("viewNameVelocityLoop", resourceCulture);
            }
        }
        
        public static string WrongReadingADCcarrierX {
            get {
                return ResourceManager.GetString("WrongReadingADCcarrierX", resourceCulture);
            }
        }
        
        public static string WrongReadingADCchannelCosineX {
            get {
                return ResourceManager.GetString("WrongReadingADCchannelCosineX", resourceCulture);
            }
        }
        
        public static string WrongReadingADCchannelSineX {
            get {
                return ResourceManager.GetString("WrongReadingADCchannelSineX", resourceCulture);
            }
        }
        
        public static string WrongReadingCarrierValueX {
            get {
                return ResourceManager.GetString("WrongReadingCarrierValueX", resourceCulture);
            }
        }
        
        public static string WrongReadingCosineXValueCheckResolverConnector {
            get {
                return ResourceManager.GetString("WrongReadingCosineXValueCheckResolverConnector", resourceCulture);
            }
        }
        
        public static string WrongReadingSineXValueCheckResolverConnector {
            get {
                return ResourceManager.GetString("WrongReadingSineXValueCheckResolverConnector", resourceCulture);
            }
        }
    }
}
