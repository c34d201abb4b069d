namespace Valrolor.DriveManager.Resources {
    using System;
    
    
    /// <summary>
    ///   Classe de recurso fortemente tipado para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Essa classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta, como ResGen ou Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen novamente
    // com a opção /str (como em /str:C#).
    public partial class UIStrings {

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Not Open COM Port.
        /// </summary>
        public static string DlgShowNotOpenCOMPortTitle {
            get {
                return ResourceManager.GetString("DlgShowNotOpenCOMPortTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Is not possible to open the incremental position sensor simulator xml file..
        /// </summary>
        public static string DlgShowNotOpenXmlFileText {
            get {
                return ResourceManager.GetString("DlgShowNotOpenXmlFileText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Not Open Xml File.
        /// </summary>
        public static string DlgShowNotOpenXmlFileTitle {
            get {
                return ResourceManager.GetString("DlgShowNotOpenXmlFileTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a The drive manager isn&apos;t connected.
        ///
        ///Do you want use the offline mode ?.
        /// </summary>
        public static string dlgShowOfflineModeText {
            get {
                return ResourceManager.GetString("dlgShowOfflineModeText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Drive Manager / Offline Mode.
        /// </summary>
        public static string dlgShowOfflineModeTitle {
            get {
                return ResourceManager.GetString("dlgShowOfflineModeTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a EEProm parameters loaded from drive that not includes commutation ones..
        /// </summary>
        public static string DlgShowParametersLoadedText {
            get {
                return ResourceManager.GetString("DlgShowParametersLoadedText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Parameters not Stored. Stop the Drive before to write and store..
        /// </summary>
        public static string DlgShowParametersNotStoredText {
            get {
                return ResourceManager.GetString("DlgShowParametersNotStoredText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Parameters permanently stored..
        /// </summary>
        public static string DlgShowParametersStoredText {
            get {
                return ResourceManager.GetString("DlgShowParametersStoredText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Drive Manager / Parameters Stored.
        /// </summary>
        public static string DlgShowParametersStoredTitle {
            get {
                return ResourceManager.GetString("DlgShowParametersStoredTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a The password can&apos;t be empty!
        ///Please enter your password..
        /// </summary>
        public static string DlgShowPassWordCantBeEmptyText {
            get {
                return ResourceManager.GetString("DlgShowPassWordCantBeEmptyText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Drive Manager / Password Can&apos;t be empty !.
        /// </summary>
        public static string DlgShowPassWordCantBeEmptyTitle {
            get {
                return ResourceManager.GetString("DlgShowPassWordCantBeEmptyTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Your PSU haven&apos;t reported any faults until now, but just in case you can try it again!.
        /// </summary>
        public static string DlgShowPsuFaultsResettedText {
            get {
                return ResourceManager.GetString("DlgShowPsuFaultsResettedText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Information.
        /// </summary>
        public static string DlgShowPsuFaultsResettedTitle {
            get {
                return ResourceManager.GetString("DlgShowPsuFaultsResettedTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Recording Error.
        /// </summary>
        public static string DlgShowRecordingError {
            get {
                return ResourceManager.GetString("DlgShowRecordingError", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Please save them to apply them permanently!.
        /// </summary>
        public static string DlgShowSaveThemToApplyPermanently {
            get {
                return ResourceManager.GetString("DlgShowSaveThemToApplyPermanently", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Please plug in a SD card to on Drive Data Logger and retry to configure..
        /// </summary>
        public static string DlgShowSDCardNotDetected {
            get {
                return ResourceManager.GetString("DlgShowSDCardNotDetected", resourceCulture);
            }
        }

        public static string DlgShowSDOText {
            get {
                return ResourceManager.GetString("DlgShowSDOText", resourceCulture);
            }
        }

        public static string DlgShowSDOTitle {
            get {
                return ResourceManager.GetString("DlgShowSDOTitle", resourceCulture);
            }
        }

        public static string DlgShowSelectLanguageText {
            get {
                return ResourceManager.GetString("DlgShowSelectLanguageText", resourceCulture);
            }
        }

        public static string DlgShowSelectLanguageTitle {
            get {
                return ResourceManager.GetString("DlgShowSelectLanguageTitle", resourceCulture);
            }
        }

        public static string DlgShowSmOutCycleTimeIsNotAMultipleText {
            get {
                return ResourceManager.GetString("DlgShowSmOutCycleTimeIsNotAMultipleText", resourceCulture);
            }
        }

        public static string DlgShowSmOutCycleTimeIsNotAMultipleTitle {
            get {
                return ResourceManager.GetString("DlgShowSmOutCycleTimeIsNotAMultipleTitle", resourceCulture);
            }
        }

        public static string DlgShowSmOutCycleTimeSmallerThanOthersText {
            get {
                return ResourceManager.GetString("DlgShowSmOutCycleTimeSmallerThanOthersText", resourceCulture);
            }
        }

        public static string DlgShowSmOutCycleTimeSmallerThanOthersTitle {
            get {
                return ResourceManager.GetString("DlgShowSmOutCycleTimeSmallerThanOthersTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Smount Min Cycle Time is greater than several parameters.&lt;br&gt;Every Smart Position Time must be reduced to don&apos;t overtake.&lt;br&gt;Hereby a list of parameters:&lt;br&gt;{0}.
        /// </summary>
        public static string DlgShowsmOutMinCycleTimeIsNotAMultipleText {
            get {
                return ResourceManager.GetString("DlgShowsmOutMinCycleTimeIsNotAMultipleText", resourceCulture);
            }
        }

        public static string DlgShowsmOutMinCycleTimeIsNotAMultipleTitle {
            get {
                return ResourceManager.GetString("DlgShowsmOutMinCycleTimeIsNotAMultipleTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Smount Min Cycle Time is greater than several parameters.&lt;br&gt;Every Smart Position Time must be reduced to don&apos;t overtake.&lt;br&gt;Hereby a list of parameters:&lt;br&gt;{0}.
        /// </summary>
        public static string DlgShowsmOutMinCycleTimeSmallerThanOthersText {
            get {
                return ResourceManager.GetString("DlgShowsmOutMinCycleTimeSmallerThanOthersText", resourceCulture);
            }
        }

        public static string DlgShowsmOutMinCycleTimeSmallerThanOthersTitle {
            get {
                return ResourceManager.GetString("DlgShowsmOutMinCycleTimeSmallerThanOthersTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Smout Shift Time is not a multiple of 3 Bldc Cycle Time.&lt;br&gt;It must be a multiple otherwise you can have the time counter of user program and internal UPE counter not synchronised..
        /// </summary>
        public static string DlgShowsmOutShiftTimeIsNotAMultipleText {
            get {
                return ResourceManager.GetString("DlgShowsmOutShiftTimeIsNotAMultipleText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Smount Min Cycle Time is not a multiple of 3*Smart Position Time.
        /// </summary>
        public static string DlgShowsmOutShiftTimeIsNotAMultipleTitle {
            get {
                return ResourceManager.GetString("DlgShowsmOutShiftTimeIsNotAMultipleTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Smout Shift Time is greater than several parameters.&lt;br&gt;Every 3 Bldc Cycle Time must be reduced to don&apos;t overtake.&lt;br&gt;Every 6 Bldc Cycle Time must be reduced to don&apos;t overtake.&lt;br&gt;So, desiCycle must obey this rule multiply for const enUSeriesPara.c_BLDC_SMOUT_CLOCKS_BASE.&lt;br&gt;Hereby a list of parameters:&lt;br&gt;{0}.
        /// </summary>
        public static string DlgShowsmOutShiftTimeSmallerThanOthersText {
            get {
                return ResourceManager.GetString("DlgShowsmOutShiftTimeSmallerThanOthersText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Smout Shift Time must be a multiple of 3.
        /// </summary>
        public static string DlgShowsmOutShiftTimeSmallerThanOthersTitle {
            get {
                return ResourceManager.GetString("DlgShowsmOutShiftTimeSmallerThanOthersTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a You can&apos;t switch to Online mode now. Stop For Disconnection firstly..
        /// </summary>
        public static string DlgShowStopForDisconnectionText {
            get {
                return ResourceManager.GetString("DlgShowStopForDisconnectionText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Are you sure to exit Drive Manager?
        ///If yes, drive will be reset and no more controlled.
        ///You may lose memory content if you have not saved it before!.
        /// </summary>
        public static string DlgShowSureToExitText {
            get {
                return ResourceManager.GetString("DlgShowSureToExitText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Drive Manger / Are you sure to exit.
        /// </summary>
        public static string DlgShowSureToExitTitle {
            get {
                return ResourceManager.GetString("DlgShowSureToExitTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a By pressing &apos;Yes&apos; you will save all parameters in SD-Card. Do you want to continue?.
        /// </summary>
        public static string dlgShowTextContinueToExecute {
            get {
                return ResourceManager.GetString("dlgShowTextContinueToExecute", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Oscilloscope type not recognized..
        /// </summary>
        public static string DlgShowTypeNotRecognizedOScopeText {
            get {
                return ResourceManager.GetString("DlgShowTypeNotRecognizedOScopeText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Data Acquisition.
        /// </summary>
        public static string DlgShowTypeNotRecognizedOScopeTitle {
            get {
                return ResourceManager.GetString("DlgShowTypeNotRecognizedOScopeTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a You don&apos;t have the privileges for this operation..
        /// </summary>
        public static string DlgShowUnAuthorizedAccessText {
            get {
                return ResourceManager.GetString("DlgShowUnAuthorizedAccessText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Error.
        /// </summary>
        public static string DlgShowUnAuthorizedAccessTitle {
            get {
                return ResourceManager.GetString("DlgShowUnAuthorizedAccessTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Sdo Response for incorrect index/subindex. Expected index/subindex [{0}:{1}]. Received index/subindex [{2}:{3}].
        /// </summary>
        public static string DlgShowUnexpectedSDOResponseText {
            get {
                return ResourceManager.GetString("DlgShowUnexpectedSDOResponseText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Drive Manager.
        /// </summary>
        public static string DlgShowUnexpectedSDOResponseTitle {
            get {
                return ResourceManager.GetString("DlgShowUnexpectedSDOResponseTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Procedure cancelled by user.
        ///EPCS reconfigured. Retry to upload..
        /// </summary>
        public static string dlgShowUploadEPCSContentCancelledByUserText {
            get {
                return ResourceManager.GetString("dlgShowUploadEPCSContentCancelledByUserText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Drive Manger / Drive Firmware Upload.
        /// </summary>
        public static string dlgShowUploadEPCSContentCancelledByUserTitle {
            get {
                return ResourceManager.GetString("dlgShowUploadEPCSContentCancelledByUserTitle", resourceCulture);
            }
        }

        public static string dlgShowUploadErrorEPCSContentText {
            get {
                return ResourceManager.GetString("dlgShowUploadErrorEPCSContentText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Drive Manger / Drive Firmware Upload.
        /// </summary>
        public static string dlgShowUploadErrorEPCSContentTitle {
            get {
                return ResourceManager.GetString("dlgShowUploadErrorEPCSContentTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a  There were errors while uploading the firmware file. (See An Error in the data is detected when the address....
        /// </summary>
        public static string dlgShowUploadErrorText {
            get {
                return ResourceManager.GetString("dlgShowUploadErrorText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Drive Manger / Drive Firmware Upload.
        /// </summary>
        public static string dlgShowUploadErrorTitle {
            get {
                return ResourceManager.GetString("dlgShowUploadErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Please choose a setting value that fits inside data type &apos;{0}&apos;. Available range is [{1} .. {2}]..
        /// </summary>
        public static string DlgShowValueTooBigText {
            get {
                return ResourceManager.GetString("DlgShowValueTooBigText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Value Too Big.
        /// </summary>
        public static string DlgShowValueTooBigTitle {
            get {
                return ResourceManager.GetString("DlgShowValueTooBigTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a DriveManager / Warning.
        /// </summary>
        public static string DlgShowWarningTitle {
            get {
                return ResourceManager.GetString("DlgShowWarningTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a By continuing the Drive will be stopped.&lt;br&gt;If you want to write all parameters without stopping the device, drive manager can write only parameters included in memory tree with Disable or Offline commom attribute setting.&lt;br&gt;This option will be enabled in the near future....
        /// </summary>
        public static string DlgShowWriteParameters {
            get {
                return ResourceManager.GetString("DlgShowWriteParameters", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a The password is wrong! Please enter your password in order to obtain the right privileges to modify the system or to turn it off. Right after 3 minutes you will be logged out automatically!.
        /// </summary>
        public static string dlgShowWrongPasswordText {
            get {
                return ResourceManager.GetString("dlgShowWrongPasswordText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Drive Manager / Password incorrect !.
        /// </summary>
        public static string dlgShowWrongPasswordTitle {
            get {
                return ResourceManager.GetString("dlgShowWrongPasswordTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a You entered a wrong incremental position sensor simulator file. The file that you have selected isn&apos;t a valid xml. Please select an xml file with the proper format..
        /// </summary>
        public static string DlgShowXmlFileNotValidText {
            get {
                return ResourceManager.GetString("DlgShowXmlFileNotValidText", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Thermal Model Configuration.
        /// </summary>
        public static string dlgThermalModelConfigurationTitle {
            get {
                return ResourceManager.GetString("dlgThermalModelConfigurationTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Drive does not respond. Probably drive is stopped because drive is disconnected, cables are moved..
        /// </summary>
        public static string DlgTimeOut {
            get {
                return ResourceManager.GetString("DlgTimeOut", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Torque Constant.
        /// </summary>
        public static string dlgTorqueConstant {
            get {
                return ResourceManager.GetString("dlgTorqueConstant", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Warning.
        /// </summary>
        public static string dlgWarning {
            get {
                return ResourceManager.GetString("dlgWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a ATTENTION if you proceed you will have some motor movements.&lt;br&gt;Please, first &lt;b&gt;Save Parameters&lt;/b&gt; to restore all previous settings at the end of identification.
        ///Do you want continue ?.
        /// </summary>
        public static string dlgWizardCoggingCompensationIdentification {
            get {
                return ResourceManager.GetString("dlgWizardCoggingCompensationIdentification", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Wrong data size : was expected .
        /// </summary>
        public static string dlgWrongDataSizeFor {
            get {
                return ResourceManager.GetString("dlgWrongDataSizeFor", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Invalid or Not Initialized property value for Drive Axis Object..
        /// </summary>
        public static string DriveAxisInvalidValue {
            get {
                return ResourceManager.GetString("DriveAxisInvalidValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Unable to find Drive Axis object in parameters tree..
        /// </summary>
        public static string DriveAxisObjectNotFound {
            get {
                return ResourceManager.GetString("DriveAxisObjectNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Unable to find Drive Axis Object&apos;s property name in parameters tree..
        /// </summary>
        public static string DriveAxisPropertyNameNotFound {
            get {
                return ResourceManager.GetString("DriveAxisPropertyNameNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Enabled.
        /// </summary>
        public static string EnableLUT {
            get {
                return ResourceManager.GetString("EnableLUT", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Enable offset also for commutation.
        /// </summary>
        public static string EnableOffsetAlsoForCommutation {
            get {
                return ResourceManager.GetString("EnableOffsetAlsoForCommutation", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Start/Stop control on deceleration.
        /// </summary>
        public static string EnableOnDeceleration {
            get {
                return ResourceManager.GetString("EnableOnDeceleration", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a 1 DigIn / 1 AuxOut.
        /// </summary>
        public static string enum1DigIn1AuxOut {
            get {
                return ResourceManager.GetString("enum1DigIn1AuxOut", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a 1 DigIn / 1 DigOut.
        /// </summary>
        public static string enum1DigIn1DigOut {
            get {
                return ResourceManager.GetString("enum1DigIn1DigOut", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a 1 DigOut / 1 AuxOut.
        /// </summary>
        public static string enum1DigOut1AuxOut {
            get {
                return ResourceManager.GetString("enum1DigOut1AuxOut", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a DigIn.
        /// </summary>
        public static string enum2DigIn {
            get {
                return ResourceManager.GetString("enum2DigIn", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a DigOut.
        /// </summary>
        public static string enum2DigOut {
            get {
                return ResourceManager.GetString("enum2DigOut", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Air.
        /// </summary>
        public static string enumAir {
            get {
                return ResourceManager.GetString("enumAir", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Analog Input 1.
        /// </summary>
        public static string enumAnalogInputsAI1 {
            get {
                return ResourceManager.GetString("enumAnalogInputsAI1", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Analog Input 2.
        /// </summary>
        public static string enumAnalogInputsAI2 {
            get {
                return ResourceManager.GetString("enumAnalogInputsAI2", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Analog Angular Reference.
        /// </summary>
        public static string enumAnalogInputsAnalogAngularReference {
            get {
                return ResourceManager.GetString("enumAnalogInputsAnalogAngularReference", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Anemometer.
        /// </summary>
        public static string enumAnalogInputsAnemometer {
            get {
                return ResourceManager.GetString("enumAnalogInputsAnemometer", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Flow Reference.
        /// </summary>
        public static string enumAnalogInputsFlowReference {
            get {
                return ResourceManager.GetString("enumAnalogInputsFlowReference", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Measured Pressure.
        /// </summary>
        public static string enumAnalogInputsMeasuredPressure {
            get {
                return ResourceManager.GetString("enumAnalogInputsMeasuredPressure", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Measured Pressure (2nd sensor).
        /// </summary>
        public static string enumAnalogInputsMeasuredPressure_2nd_Sensor {
            get {
                return ResourceManager.GetString("enumAnalogInputsMeasuredPressure_2nd_Sensor", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a None.
        /// </summary>
        public static string enumAnalogInputsNone {
            get {
                return ResourceManager.GetString("enumAnalogInputsNone", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Position Reference.
        /// </summary>
        public static string enumAnalogInputsPositionReference {
            get {
                return ResourceManager.GetString("enumAnalogInputsPositionReference", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Pressure Reference.
        /// </summary>
        public static string enumAnalogInputsPressureReference {
            get {
                return ResourceManager.GetString("enumAnalogInputsPressureReference", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a RCD Test.
        /// </summary>
        public static string enumAnalogInputsRCDTest {
            get {
                return ResourceManager.GetString("enumAnalogInputsRCDTest", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a SPD Test.
        /// </summary>
        public static string enumAnalogInputsSPDTest {
            get {
                return ResourceManager.GetString("enumAnalogInputsSPDTest", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Speed Reference.
        /// </summary>
        public static string enumAnalogInputsSpeedReference {
            get {
                return ResourceManager.GetString("enumAnalogInputsSpeedReference", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Torque Limit.
        /// </summary>
        public static string enumAnalogInputsTorqueLimit {
            get {
                return ResourceManager.GetString("enumAnalogInputsTorqueLimit", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Torque Reference.
        /// </summary>
        public static string enumAnalogInputsTorqueReference {
            get {
                return ResourceManager.GetString("enumAnalogInputsTorqueReference", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Position of Measured Pitch.
        /// </summary>
        public static string enumAnalogOutputMeasuredPosition {
            get {
                return ResourceManager.GetString("enumAnalogOutputMeasuredPosition", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Actual Speed.
        /// </summary>
        public static string enumAnalogOutputsActualSpeedMotor {
            get {
                return ResourceManager.GetString("enumAnalogOutputsActualSpeedMotor", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Cosine Ax1.
        /// </summary>
        public static string enumAnalogOutputsCosAx1 {
            get {
                return ResourceManager.GetString("enumAnalogOutputsCosAx1", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Current Position.
        /// </summary>
        public static string enumAnalogOutputsCurrentPosition {
            get {
                return ResourceManager.GetString("enumAnalogOutputsCurrentPosition", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Current Reference.
        /// </summary>
        public static string enumAnalogOutputsCurrentReference {
            get {
                return ResourceManager.GetString("enumAnalogOutputsCurrentReference", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Internal data of uPE framework.&lt;br&gt;(can be used by technical support service).
        /// </summary>
        public static string enumAnalogOutputsInternalData {
            get {
                return ResourceManager.GetString("enumAnalogOutputsInternalData", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Real Current.
        /// </summary>
        public static string enumAnalogOutputsIQCurrent {
            get {
                return ResourceManager.GetString("enumAnalogOutputsIQCurrent", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Real Current Phase U.
        /// </summary>
        public static string enumAnalogOutputsMeasuredCurrentPhaseU {
            get {
                return ResourceManager.GetString("enumAnalogOutputsMeasuredCurrentPhaseU", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Real Current Phase V.
        /// </summary>
        public static string enumAnalogOutputsMeasuredCurrentPhaseV {
            get {
                return ResourceManager.GetString("enumAnalogOutputsMeasuredCurrentPhaseV", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Measured pressure.
        /// </summary>
        public static string enumAnalogOutputsMeasuredPressure {
            get {
                return ResourceManager.GetString("enumAnalogOutputsMeasuredPressure", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a None.
        /// </summary>
        public static string enumAnalogOutputsNone {
            get {
                return ResourceManager.GetString("enumAnalogOutputsNone", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Sine Ax1.
        /// </summary>
        public static string enumAnalogOutputsSinAx1 {
            get {
                return ResourceManager.GetString("enumAnalogOutputsSinAx1", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a SPD Test.
        /// </summary>
        public static string enumAnalogOutputsSPDTest {
            get {
                return ResourceManager.GetString("enumAnalogOutputsSPDTest", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Vbus.
        /// </summary>
        public static string enumAnalogOutputsVBus {
            get {
                return ResourceManager.GetString("enumAnalogOutputsVBus", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Velocity Demand.
        /// </summary>
        public static string enumAnalogOutputsVelocityDemand {
            get {
                return ResourceManager.GetString("enumAnalogOutputsVelocityDemand", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Disable Drive.
        /// </summary>
        public static string enumApplicationParsDisableDrive {
            get {
                return ResourceManager.GetString("enumApplicationParsDisableDrive", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Quick Stop with Ramp.
        /// </summary>
        public static string enumApplicationParsQuickStopRamp {
            get {
                return ResourceManager.GetString("enumApplicationParsQuickStopRamp", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Quick Stop to 0 with Ramp and stay.
        /// </summary>
        public static string enumApplicationParsQuickStopRampAndStay {
            get {
                return ResourceManager.GetString("enumApplicationParsQuickStopRampAndStay", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Slow Down with Ramp.
        /// </summary>
        public static string enumApplicationParsSlowDownRamp {
            get {
                return ResourceManager.GetString("enumApplicationParsSlowDownRamp", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Slow Down to 0 with Ramp and stay.
        /// </summary>
        public static string enumApplicationParsSlowDownRampAndStay {
            get {
                return ResourceManager.GetString("enumApplicationParsSlowDownRampAndStay", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Busy Error.
        /// </summary>
        public static string enumdataLoggerErrorsBusyError {
            get {
                return ResourceManager.GetString("enumdataLoggerErrorsBusyError", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Configuration Error.
        /// </summary>
        public static string enumdataLoggerErrorsConfigurationError {
            get {
                return ResourceManager.GetString("enumdataLoggerErrorsConfigurationError", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Recording Error.
        /// </summary>
        public static string enumdataLoggerErrorsRecordingError {
            get {
                return ResourceManager.GetString("enumdataLoggerErrorsRecordingError", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a SD Card Not Detected.
        /// </summary>
        public static string enumdataLoggerErrorsSDCardNotDetected {
            get {
                return ResourceManager.GetString("enumdataLoggerErrorsSDCardNotDetected", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Digital Input 1.
        /// </summary>
        public static string enumDigitalInput1 {
            get {
                return ResourceManager.GetString("enumDigitalInput1", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Digital Input 2.
        /// </summary>
        public static string enumDigitalInput2 {
            get {
                return ResourceManager.GetString("enumDigitalInput2", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a CCW.
        /// </summary>
        public static string enumDigitalInputsCcw {
            get {
                return ResourceManager.GetString("enumDigitalInputsCcw", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a CCW Limit Switch.
        /// </summary>
        public static string enumDigitalInputsCcwLimitSwitch {
            get {
                return ResourceManager.GetString("enumDigitalInputsCcwLimitSwitch", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a CW.
        /// </summary>
        public static string enumDigitalInputsCw {
            get {
                return ResourceManager.GetString("enumDigitalInputsCw", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a CW Limit Switch.
        /// </summary>
        public static string enumDigitalInputsCwLimitSwitch {
            get {
                return ResourceManager.GetString("enumDigitalInputsCwLimitSwitch", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Drive Enable.
        /// </summary>
        public static string enumDigitalInputsDriveEnable {
            get {
                return ResourceManager.GetString("enumDigitalInputsDriveEnable", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a External Fault.
        /// </summary>
        public static string enumDigitalInputsExternalFault {
            get {
                return ResourceManager.GetString("enumDigitalInputsExternalFault", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Fault Reset.
        /// </summary>
        public static string enumDigitalInputsFaultReset {
            get {
                return ResourceManager.GetString("enumDigitalInputsFaultReset", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Halted Axis.
        /// </summary>
        public static string enumDigitalInputsHaltedAxis {
            get {
                return ResourceManager.GetString("enumDigitalInputsHaltedAxis", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a No Drive Enable.
        /// </summary>
        public static string enumDigitalInputsNoDriveEnable {
            get {
                return ResourceManager.GetString("enumDigitalInputsNoDriveEnable", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a None.
        /// </summary>
        public static string enumDigitalInputsNone {
            get {
                return ResourceManager.GetString("enumDigitalInputsNone", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a No Reference Signal Enable.
        /// </summary>
        public static string enumDigitalInputsNoReferenceSignalEnable {
            get {
                return ResourceManager.GetString("enumDigitalInputsNoReferenceSignalEnable", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Quick Stop.
        /// </summary>
        public static string enumDigitalInputsQuickStop {
            get {
                return ResourceManager.GetString("enumDigitalInputsQuickStop", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Reference Enable.
        /// </summary>
        public static string enumDigitalInputsReferenceEnable {
            get {
                return ResourceManager.GetString("enumDigitalInputsReferenceEnable", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Safety Feedforward.
        /// </summary>
        public static string enumDigitalInputsSafetyFeedForward {
            get {
                return ResourceManager.GetString("enumDigitalInputsSafetyFeedForward", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Wind Emergency.
        /// </summary>
        public static string enumDigitalInputsWindEmergency {
            get {
                return ResourceManager.GetString("enumDigitalInputsWindEmergency", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Bus Load.
        /// </summary>
        public static string enumDigitalOutputsBusLoad {
            get {
                return ResourceManager.GetString("enumDigitalOutputsBusLoad", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Closed Control Loop.
        /// </summary>
        public static string enumDigitalOutputsClosedControlLoop {
            get {
                return ResourceManager.GetString("enumDigitalOutputsClosedControlLoop", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Halt Is Active.
        /// </summary>
        public static string enumDigitalOutputsHaltIsActive {
            get {
                return ResourceManager.GetString("enumDigitalOutputsHaltIsActive", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Anti Clockwise Motor Direction.
        /// </summary>
        public static string enumDigitalOutputsMotorDirAntiClockWise {
            get {
                return ResourceManager.GetString("enumDigitalOutputsMotorDirAntiClockWise", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Clockwise Motor Direction.
        /// </summary>
        public static string enumDigitalOutputsMotorDirClockwise {
            get {
                return ResourceManager.GetString("enumDigitalOutputsMotorDirClockwise", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Null Speed.
        /// </summary>
        public static string enumDigitalOutputsMotorNullSpeed {
            get {
                return ResourceManager.GetString("enumDigitalOutputsMotorNullSpeed", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Motor Over Temperature.
        /// </summary>
        public static string enumDigitalOutputsMotorOverTemperature {
            get {
                return ResourceManager.GetString("enumDigitalOutputsMotorOverTemperature", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a None.
        /// </summary>
        public static string enumDigitalOutputsNone {
            get {
                return ResourceManager.GetString("enumDigitalOutputsNone", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Pitch Activation.
        /// </summary>
        public static string enumDigitalOutputsPitchActivation {
            get {
                return ResourceManager.GetString("enumDigitalOutputsPitchActivation", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Pressure Control Active.
        /// </summary>
        public static string enumDigitalOutputsPressureControlActive {
            get {
                return ResourceManager.GetString("enumDigitalOutputsPressureControlActive", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Resolver Marker.
        /// </summary>
        public static string enumDigitalOutputsResolverMarker {
            get {
                return ResourceManager.GetString("enumDigitalOutputsResolverMarker", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Stop Is Active.
        /// </summary>
        public static string enumDigitalOutputsStopIsActive {
            get {
                return ResourceManager.GetString("enumDigitalOutputsStopIsActive", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Turbine Status.
        /// </summary>
        public static string enumDigitalOutputsTurbineStatus {
            get {
                return ResourceManager.GetString("enumDigitalOutputsTurbineStatus", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Velocity Following Error.
        /// </summary>
        public static string enumDigitalOutputsvelocityFollowingError {
            get {
                return ResourceManager.GetString("enumDigitalOutputsvelocityFollowingError", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Active Emergency Stop.
        /// </summary>
        public static string enumDigitalsX5ActiveEmergencyStop {
            get {
                return ResourceManager.GetString("enumDigitalsX5ActiveEmergencyStop", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Ccw.
        /// </summary>
        public static string enumDigitalsX5Ccw {
            get {
                return ResourceManager.GetString("enumDigitalsX5Ccw", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Ccw Limit Switch.
        /// </summary>
        public static string enumDigitalsX5CcwLimitSwitch {
            get {
                return ResourceManager.GetString("enumDigitalsX5CcwLimitSwitch", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Cw.
        /// </summary>
        public static string enumDigitalsX5Cw {
            get {
                return ResourceManager.GetString("enumDigitalsX5Cw", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Cw Limit Switch.
        /// </summary>
        public static string enumDigitalsX5CwLimitSwitch {
            get {
                return ResourceManager.GetString("enumDigitalsX5CwLimitSwitch", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Drive Enable.
        /// </summary>
        public static string enumDigitalsX5DriveEnable {
            get {
                return ResourceManager.GetString("enumDigitalsX5DriveEnable", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a External Fault.
        /// </summary>
        public static string enumDigitalsX5ExternalFault {
            get {
                return ResourceManager.GetString("enumDigitalsX5ExternalFault", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Fault Reset.
        /// </summary>
        public static string enumDigitalsX5FaultReset {
            get {
                return ResourceManager.GetString("enumDigitalsX5FaultReset", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Halted Axis.
        /// </summary>
        public static string enumDigitalsX5HaltedAxis {
            get {
                return ResourceManager.GetString("enumDigitalsX5HaltedAxis", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a None.
        /// </summary>
        public static string enumDigitalsX5None {
            get {
                return ResourceManager.GetString("enumDigitalsX5None", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a No Reference Signal Enable.
        /// </summary>
        public static string enumDigitalsX5NoReferenceSignalEnable {
            get {
                return ResourceManager.GetString("enumDigitalsX5NoReferenceSignalEnable", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Quick Stop.
        /// </summary>
        public static string enumDigitalsX5QuickStop {
            get {
                return ResourceManager.GetString("enumDigitalsX5QuickStop", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Reference Enable.
        /// </summary>
        public static string enumDigitalsX5ReferenceEnable {
            get {
                return ResourceManager.GetString("enumDigitalsX5ReferenceEnable", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Wind Emergency.
        /// </summary>
        public static string enumDigitalsX5WindEmergency {
            get {
                return ResourceManager.GetString("enumDigitalsX5WindEmergency", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Disable Operation Command.
        /// </summary>
        public static string enumDisableOperationCommand {
            get {
                return ResourceManager.GetString("enumDisableOperationCommand", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Disable Voltage Command.
        /// </summary>
        public static string enumDisableVoltageCommand {
            get {
                return ResourceManager.GetString("enumDisableVoltageCommand", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Enable Operation Command.
        /// </summary>
        public static string enumEnableOperationCommand {
            get {
                return ResourceManager.GetString("enumEnableOperationCommand", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Active.
        /// </summary>
        public static string enumFaultReactionActive {
            get {
                return ResourceManager.GetString("enumFaultReactionActive", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Disable.
        /// </summary>
        public static string enumFaultReactionDisable {
            get {
                return ResourceManager.GetString("enumFaultReactionDisable", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Emergency.
        /// </summary>
        public static string enumFaultReactionEmergency {
            get {
                return ResourceManager.GetString("enumFaultReactionEmergency", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a None.
        /// </summary>
        public static string enumFaultReactionNone {
            get {
                return ResourceManager.GetString("enumFaultReactionNone", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Parking.
        /// </summary>
        public static string enumFaultReactionParking {
            get {
                return ResourceManager.GetString("enumFaultReactionParking", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Stop.
        /// </summary>
        public static string enumFaultReactionStop {
            get {
                return ResourceManager.GetString("enumFaultReactionStop", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Fault Reset Command.
        /// </summary>
        public static string enumFaultResetCommand {
            get {
                return ResourceManager.GetString("enumFaultResetCommand", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Fault State.
        /// </summary>
        public static string enumFaultState {
            get {
                return ResourceManager.GetString("enumFaultState", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Disabled.
        /// </summary>
        public static string enumFieldWeakeningDisabled {
            get {
                return ResourceManager.GetString("enumFieldWeakeningDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Enabled.
        /// </summary>
        public static string enumFieldWeakeningEnabled {
            get {
                return ResourceManager.GetString("enumFieldWeakeningEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Iq Limit Disabled.
        /// </summary>
        public static string enumFieldWeakeningIDLimitDisabled {
            get {
                return ResourceManager.GetString("enumFieldWeakeningIDLimitDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Iq Limit Enabled.
        /// </summary>
        public static string enumFieldWeakeningIDLimitEnabled {
            get {
                return ResourceManager.GetString("enumFieldWeakeningIDLimitEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Integrative.
        /// </summary>
        public static string enumFieldWeakeningIntegrative {
            get {
                return ResourceManager.GetString("enumFieldWeakeningIntegrative", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Slope High.
        /// </summary>
        public static string enumFieldWeakeningSlopeHigh {
            get {
                return ResourceManager.GetString("enumFieldWeakeningSlopeHigh", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Slope Low.
        /// </summary>
        public static string enumFieldWeakeningSlopeLow {
            get {
                return ResourceManager.GetString("enumFieldWeakeningSlopeLow", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Standard.
        /// </summary>
        public static string enumFieldWeakeningStandard {
            get {
                return ResourceManager.GetString("enumFieldWeakeningStandard", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a BQ.
        /// </summary>
        public static string enumFilterTypesBq {
            get {
                return ResourceManager.GetString("enumFilterTypesBq", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Double Pole Filter.
        /// </summary>
        public static string enumFilterTypesDbPole {
            get {
                return ResourceManager.GetString("enumFilterTypesDbPole", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Direct coefficients.
        /// </summary>
        public static string enumFilterTypesDircoef {
            get {
                return ResourceManager.GetString("enumFilterTypesDircoef", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Disabled.
        /// </summary>
        public static string enumFilterTypesDisabled {
            get {
                return ResourceManager.GetString("enumFilterTypesDisabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Lag Filter.
        /// </summary>
        public static string enumFilterTypesLag {
            get {
                return ResourceManager.GetString("enumFilterTypesLag", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Notch filter.
        /// </summary>
        public static string enumFilterTypesNotch {
            get {
                return ResourceManager.GetString("enumFilterTypesNotch", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Single Pole Filter.
        /// </summary>
        public static string enumFilterTypesPole {
            get {
                return ResourceManager.GetString("enumFilterTypesPole", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Jog.
        /// </summary>
        public static string enumFunctionTypeFunctionJog {
            get {
                return ResourceManager.GetString("enumFunctionTypeFunctionJog", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Off.
        /// </summary>
        public static string enumFunctionTypeFunctionOff {
            get {
                return ResourceManager.GetString("enumFunctionTypeFunctionOff", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Profile.
        /// </summary>
        public static string enumFunctionTypeFunctionProfile {
            get {
                return ResourceManager.GetString("enumFunctionTypeFunctionProfile", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Saw.
        /// </summary>
        public static string enumFunctionTypeFunctionSaw {
            get {
                return ResourceManager.GetString("enumFunctionTypeFunctionSaw", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Sinus.
        /// </summary>
        public static string enumFunctionTypeFunctionSinus {
            get {
                return ResourceManager.GetString("enumFunctionTypeFunctionSinus", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Square.
        /// </summary>
        public static string enumFunctionTypeFunctionSquare {
            get {
                return ResourceManager.GetString("enumFunctionTypeFunctionSquare", resourceCulture);
            }
        }

        /// <summary>
        ///   Pesquisa uma cadeia de caracteres localizada semelhante a Trapeziod.
        /// </summary>
        public static string enumFunctionTypeFunctionTrapeziod {
            get {
                return ResourceManager.GetString("enumFunctionTypeFunctionTrapeziod", resourceCulture);
            }
        }
    }
}
