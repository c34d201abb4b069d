namespace Valrolor.DriveManager.Resources {
    public partial class UIStrings {
        
        public static string labelRateLimit2 {
            get {
                return ResourceManager.GetString("labelRateLimit2", resourceCulture);
            }
        }
        
        public static string labelRatioStrokeUnit {
            get {
                return ResourceManager.GetString("labelRatioStrokeUnit", resourceCulture);
            }
        }
        
        public static string LabelReadOnlyMode {
            get {
                return ResourceManager.GetString("LabelReadOnlyMode", resourceCulture);
            }
        }
        
        public static string labelReceiveSync {
            get {
                return ResourceManager.GetString("labelReceiveSync", resourceCulture);
            }
        }
        
        public static string labelRecordTime {
            get {
                return ResourceManager.GetString("labelRecordTime", resourceCulture);
            }
        }
        
        public static string labelReferenceAmplitude {
            get {
                return ResourceManager.GetString("labelReferenceAmplitude", resourceCulture);
            }
        }
        
        public static string labelReferenceValue {
            get {
                return ResourceManager.GetString("labelReferenceValue", resourceCulture);
            }
        }
        
        public static string labelReload {
            get {
                return ResourceManager.GetString("labelReload", resourceCulture);
            }
        }
        
        public static string labelReloadParameters {
            get {
                return ResourceManager.GetString("labelReloadParameters", resourceCulture);
            }
        }
        
        public static string labelReluctanceAngleMax {
            get {
                return ResourceManager.GetString("labelReluctanceAngleMax", resourceCulture);
            }
        }
        
        public static string labelReluctanceILimit {
            get {
                return ResourceManager.GetString("labelReluctanceILimit", resourceCulture);
            }
        }
        
        public static string labelRemoveFileOnSD {
            get {
                return ResourceManager.GetString("labelRemoveFileOnSD", resourceCulture);
            }
        }
        
        public static string labelResetDrive {
            get {
                return ResourceManager.GetString("labelResetDrive", resourceCulture);
            }
        }
        
        public static string labelResetFaults {
            get {
                return ResourceManager.GetString("labelResetFaults", resourceCulture);
            }
        }
        
        public static string labelResettingPsuFaults {
            get {
                return ResourceManager.GetString("labelResettingPsuFaults", resourceCulture);
            }
        }
        
        public static string labelResolution {
            get {
                return ResourceManager.GetString("labelResolution", resourceCulture);
            }
        }
        
        public static string labelResolverPoles {
            get {
                return ResourceManager.GetString("labelResolverPoles", resourceCulture);
            }
        }
        
        public static string labelResolverState {
            get {
                return ResourceManager.GetString("labelResolverState", resourceCulture);
            }
        }
        
        public static string labelReverseCountingDirection {
            get {
                return ResourceManager.GetString("labelReverseCountingDirection", resourceCulture);
            }
        }
        
        public static string labelRevision {
            get {
                return ResourceManager.GetString("labelRevision", resourceCulture);
            }
        }
        
        public static string labelRotorInertia {
            get {
                return ResourceManager.GetString("labelRotorInertia", resourceCulture);
            }
        }
        
        public static string labelSafety {
            get {
                return ResourceManager.GetString("labelSafety", resourceCulture);
            }
        }
        
        public static string labelSamplingFrequency {
            get {
                return ResourceManager.GetString("labelSamplingFrequency", resourceCulture);
            }
        }
        
        public static string labelSamplingFrequencyToRecover {
            get {
                return ResourceManager.GetString("labelSamplingFrequencyToRecover", resourceCulture);
            }
        }
        
        public static string labelSaveParameters {
            get {
                return ResourceManager.GetString("labelSaveParameters", resourceCulture);
            }
        }
        
        public static string labelSaveParametersToRecover {
            get {
                return ResourceManager.GetString("labelSaveParametersToRecover", resourceCulture);
            }
        }
        
        public static string labelSCDataLength {
            get {
                return ResourceManager.GetString("labelSCDataLength", resourceCulture);
            }
        }
        
        public static string labelSDFormattedSuccessfullyText {
            get {
                return ResourceManager.GetString("labelSDFormattedSuccessfullyText", resourceCulture);
            }
        }
        
        public static string labelSDFormattedSuccessfullyTitle {
            get {
                return ResourceManager.GetString("labelSDFormattedSuccessfullyTitle", resourceCulture);
            }
        }
        
        public static string labelSDNotFormattedText {
            get {
                return ResourceManager.GetString("labelSDNotFormattedText", resourceCulture);
            }
        }
        
        public static string labelSDNotFormattedTitle {
            get {
                return ResourceManager.GetString("labelSDNotFormattedTitle", resourceCulture);
            }
        }
        
        public static string labelSDViewerExit {
            get {
                return ResourceManager.GetString("labelSDViewerExit", resourceCulture);
            }
        }
        
        public static string labelSecondProcedure {
            get {
                return ResourceManager.GetString("labelSecondProcedure", resourceCulture);
            }
        }
        
        public static string labelSelectChannel {
            get {
                return ResourceManager.GetString("labelSelectChannel", resourceCulture);
            }
        }
        
        public static string labelSelectCurve {
            get {
                return ResourceManager.GetString("labelSelectCurve", resourceCulture);
            }
        }
        
        public static string labelSelectDesiredFamily {
            get {
                return ResourceManager.GetString("labelSelectDesiredFamily", resourceCulture);
            }
        }
        
        public static string labelSelectDesiredModel {
            get {
                return ResourceManager.GetString("labelSelectDesiredModel", resourceCulture);
            }
        }
        
        public static string labelSelectItemOScope {
            get {
                return ResourceManager.GetString("labelSelectItemOScope", resourceCulture);
            }
        }
        
        public static string labelSelectOutput {
            get {
                return ResourceManager.GetString("labelSelectOutput", resourceCulture);
            }
        }
        
        public static string labelSensorSelect {
            get {
                return ResourceManager.GetString("labelSensorSelect", resourceCulture);
            }
        }
        
        public static string labelSerialNumber {
            get {
                return ResourceManager.GetString("labelSerialNumber", resourceCulture);
            }
        }
        
        public static string labelShowAdvancedParametersForLinearMotors {
            get {
                return ResourceManager.GetString("labelShowAdvancedParametersForLinearMotors", resourceCulture);
            }
        }
        
        public static string labelShowDigOutTempSettings {
            get {
                return ResourceManager.GetString("labelShowDigOutTempSettings", resourceCulture);
            }
        }
        
        public static string labelShowMotorCurve {
            get {
                return ResourceManager.GetString("labelShowMotorCurve", resourceCulture);
            }
        }
        
        public static string labelShowMotorsDatabase {
            get {
                return ResourceManager.GetString("labelShowMotorsDatabase", resourceCulture);
            }
        }
        
        public static string labelShowsAuxPositionSettings {
            get {
                return ResourceManager.GetString("labelShowsAuxPositionSettings", resourceCulture);
            }
        }
        
        public static string labelShowsBrakeWindow {
            get {
                return ResourceManager.GetString("labelShowsBrakeWindow", resourceCulture);
            }
        }
        
        public static string labelShowsEEPRomManagmentWindow {
            get {
                return ResourceManager.GetString("labelShowsEEPRomManagmentWindow", resourceCulture);
            }
        }
        
        public static string labelShowsEnergyWindow {
            get {
                return ResourceManager.GetString("labelShowsEnergyWindow", resourceCulture);
            }
        }
        
        public static string labelShowsEPCSWindow {
            get {
                return ResourceManager.GetString("labelShowsEPCSWindow", resourceCulture);
            }
        }
        
        public static string labelShowsI2TManagementWindow {
            get {
                return ResourceManager.GetString("labelShowsI2TManagementWindow", resourceCulture);
            }
        }
        
        public static string labelShowsOffsetCalibrationWindowX1 {
            get {
                return ResourceManager.GetString("labelShowsOffsetCalibrationWindowX1", resourceCulture);
            }
        }
        
        public static string labelShowsOffsetCalibrationWindowX1X2 {
            get {
                return ResourceManager.GetString("labelShowsOffsetCalibrationWindowX1X2", resourceCulture);
            }
        }
        
        public static string labelShowsOffsetCalibrationWindowX3X4 {
            get {
                return ResourceManager.GetString("labelShowsOffsetCalibrationWindowX3X4", resourceCulture);
            }
        }
        
        public static string labelShowsPumpTuning {
            get {
                return ResourceManager.GetString("labelShowsPumpTuning", resourceCulture);
            }
        }
        
        public static string labelShowsThermalModelConfiguration {
            get {
                return ResourceManager.GetString("labelShowsThermalModelConfiguration", resourceCulture);
            }
        }
        
        public static string labelShutdown {
            get {
                return ResourceManager.GetString("labelShutdown", resourceCulture);
            }
        }
        
        public static string labelSimulatedEncoderDisabled {
            get {
                return ResourceManager.GetString("labelSimulatedEncoderDisabled", resourceCulture);
            }
        }
        
        public static string labelSin2Cos2CustomLimits {
            get {
                return ResourceManager.GetString("labelSin2Cos2CustomLimits", resourceCulture);
            }
        }
        
        public static string labelSin2Cos2Filtering {
            get {
                return ResourceManager.GetString("labelSin2Cos2Filtering", resourceCulture);
            }
        }
        
        public static string labelSin2Cos2Threshold {
            get {
                return ResourceManager.GetString("labelSin2Cos2Threshold", resourceCulture);
            }
        }
        
        public static string labelSinesPerMotorTurns {
            get {
                return ResourceManager.GetString("labelSinesPerMotorTurns", resourceCulture);
            }
        }
        
        public static string labelSingleTurnResolution {
            get {
                return ResourceManager.GetString("labelSingleTurnResolution", resourceCulture);
            }
        }
        
        public static string labelSlipFrequency {
            get {
                return ResourceManager.GetString("labelSlipFrequency", resourceCulture);
            }
        }
        
        public static string labelSmCommunicationCycle {
            get {
                return ResourceManager.GetString("labelSmCommunicationCycle", resourceCulture);
            }
        }
        
        public static string labelSmInShift {
            get {
                return ResourceManager.GetString("labelSmInShift", resourceCulture);
            }
        }
        
        public static string labelSmOutShiftTime {
            get {
                return ResourceManager.GetString("labelSmOutShiftTime", resourceCulture);
            }
        }
        
        public static string labelSmSyncType {
            get {
                return ResourceManager.GetString("labelSmSyncType", resourceCulture);
            }
        }
        
        public static string labelSpeed1 {
            get {
                return ResourceManager.GetString("labelSpeed1", resourceCulture);
            }
        }
        
        public static string labelSpeed2 {
            get {
                return ResourceManager.GetString("labelSpeed2", resourceCulture);
            }
        }
        
        public static string labelSpeedReference {
            get {
                return ResourceManager.GetString("labelSpeedReference", resourceCulture);
            }
        }
        
        public static string labelSpeedSwitch {
            get {
                return ResourceManager.GetString("labelSpeedSwitch", resourceCulture);
            }
        }
        
        public static string labelSpeedZero {
            get {
                return ResourceManager.GetString("labelSpeedZero", resourceCulture);
            }
        }
        
        public static string labelStandardProcedure {
            get {
                return ResourceManager.GetString("labelStandardProcedure", resourceCulture);
            }
        }
        
        public static string labelStandardReadProcedure {
            get {
                return ResourceManager.GetString("labelStandardReadProcedure", resourceCulture);
            }
        }
        
        public static string labelStartPoint {
            get {
                return ResourceManager.GetString("labelStartPoint", resourceCulture);
            }
        }
        
        public static string labelStatoCorrente {
            get {
                return ResourceManager.GetString("labelStatoCorrente", resourceCulture);
            }
        }
        
        public static string labelStatus {
            get {
                return ResourceManager.GetString("labelStatus", resourceCulture);
            }
        }
        
        public static string labelStringLenghtWrong {
            get {
                return ResourceManager.GetString("labelStringLenghtWrong", resourceCulture);
            }
        }
        
        public static string labelStrokeLeght {
            get {
                return ResourceManager.GetString("labelStrokeLeght", resourceCulture);
            }
        }
        
        public static string labelStrokePositionLeftExceeded {
            get {
                return ResourceManager.GetString("labelStrokePositionLeftExceeded", resourceCulture);
            }
        }
        
        public static string labelStrokePositionOk {
            get {
                return ResourceManager.GetString("labelStrokePositionOk", resourceCulture);
            }
        }
        
        public static string labelStrokePositionRightExceeded {
            get {
                return ResourceManager.GetString("labelStrokePositionRightExceeded", resourceCulture);
            }
        }
        
        public static string labelStrokePositionStatus {
            get {
                return ResourceManager.GetString("labelStrokePositionStatus", resourceCulture);
            }
        }
        
        public static string labelStrokeRatio {
            get {
                return ResourceManager.GetString("labelStrokeRatio", resourceCulture);
            }
        }
        
        public static string labelSwPositionLimitsControl {
            get {
                return ResourceManager.GetString("labelSwPositionLimitsControl", resourceCulture);
            }
        }
        
        public static string labelSWRelease {
            get {
                return ResourceManager.GetString("labelSWRelease", resourceCulture);
            }
        }
        
        public static string labelTargetPositionReachedControl {
            get {
                return ResourceManager.GetString("labelTargetPositionReachedControl", resourceCulture);
            }
        }
        
        public static string labelTargetPressure {
            get {
                return ResourceManager.GetString("labelTargetPressure", resourceCulture);
            }
        }
        
        public static string labelTargetPressureGS {
            get {
                return ResourceManager.GetString("labelTargetPressureGS", resourceCulture);
            }
        }
        
        public static string labelTargetVelocity {
            get {
                return ResourceManager.GetString("labelTargetVelocity", resourceCulture);
            }
        }
        
        public static string labelTargetVelocityGS {
            get {
                return ResourceManager.GetString("labelTargetVelocityGS", resourceCulture);
            }
        }
        
        public static string labelTargetVelocityReachedControl {
            get {
                return ResourceManager.GetString("labelTargetVelocityReachedControl", resourceCulture);
            }
        }
        
        public static string labelTemperatureEstimationAlgorithm {
            get {
                return ResourceManager.GetString("labelTemperatureEstimationAlgorithm", resourceCulture);
            }
        }
        
        public static string labelThermicFeedback {
            get {
                return ResourceManager.GetString("labelThermicFeedback", resourceCulture);
            }
        }
        
        public static string labelThetaAngle {
            get {
                return ResourceManager.GetString("labelThetaAngle", resourceCulture);
            }
        }
        
        public static string labelThirdProcedure {
            get {
                return ResourceManager.GetString("labelThirdProcedure", resourceCulture);
            }
        }
        
        public static string labelTiCostPower {
            get {
                return ResourceManager.GetString("labelTiCostPower", resourceCulture);
            }
        }
        
        public static string labelTime1 {
            get {
                return ResourceManager.GetString("labelTime1", resourceCulture);
            }
        }
        
        public static string labelTime2 {
            get {
                return ResourceManager.GetString("labelTime2", resourceCulture);
            }
        }
        
        public static string labelTimeConstant {
            get {
                return ResourceManager.GetString("labelTimeConstant", resourceCulture);
            }
        }
        
        public static string labelTimeConstant2 {
            get {
                return ResourceManager.GetString("labelTimeConstant2", resourceCulture);
            }
        }
        
        public static string labelTimeOutError {
            get {
                return ResourceManager.GetString("labelTimeOutError", resourceCulture);
            }
        }
        
        public static string labelTimePhasing {
            get {
                return ResourceManager.GetString("labelTimePhasing", resourceCulture);
            }
        }
        
        public static string labelTorqueConstant {
            get {
                return ResourceManager.GetString("labelTorqueConstant", resourceCulture);
            }
        }
        
        public static string labelTorqueNoise {
            get {
                return ResourceManager.GetString("labelTorqueNoise", resourceCulture);
            }
        }
        
        public static string labelTorqueRef {
            get {
                return ResourceManager.GetString("labelTorqueRef", resourceCulture);
            }
        }
        
        public static string labelTorqueStep {
            get {
                return ResourceManager.GetString("labelTorqueStep", resourceCulture);
            }
        }
        
        public static string labelTrigger {
            get {
                return ResourceManager.GetString("labelTrigger", resourceCulture);
            }
        }
        
        public static string labelTuningBandPass {
            get {
                return ResourceManager.GetString("labelTuningBandPass", resourceCulture);
            }
        }
        
        public static string labelTuningDamping {
            get {
                return ResourceManager.GetString("labelTuningDamping", resourceCulture);
            }
        }
        
        public static string labelTuningInertia {
            get {
                return ResourceManager.GetString("labelTuningInertia", resourceCulture);
            }
        }
        
        public static string labelType {
            get {
                return ResourceManager.GetString("labelType", resourceCulture);
            }
        }
        
        public static string labelTypeCooling {
            get {
                return ResourceManager.GetString("labelTypeCooling", resourceCulture);
            }
        }
        
        public static string labelTypeProperty {
            get {
                return ResourceManager.GetString("labelTypeProperty", resourceCulture);
            }
        }
        
        public static string labelUnableToConnect {
            get {
                return ResourceManager.GetString("labelUnableToConnect", resourceCulture);
            }
        }
        
        public static string labelUnderVoltage {
            get {
                return ResourceManager.GetString("labelUnderVoltage", resourceCulture);
            }
        }
        
        public static string labelUnformattedMemoryCard {
            get {
                return ResourceManager.GetString("labelUnformattedMemoryCard", resourceCulture);
            }
        }
        
        public static string labelUnrecognisedVersion {
            get {
                return ResourceManager.GetString("labelUnrecognisedVersion", resourceCulture);
            }
        }
        
        public static string labelUploadEPCSContent {
            get {
                return ResourceManager.GetString("labelUploadEPCSContent", resourceCulture);
            }
        }
        
        public static string labelUploadingFlashContent {
            get {
                return ResourceManager.GetString("labelUploadingFlashContent", resourceCulture);
            }
        }
        
        public static string labelUploadingParameters {
            get {
                return ResourceManager.GetString("labelUploadingParameters", resourceCulture);
            }
        }
        
        public static string labelUplodingEPCSContent {
            get {
                return ResourceManager.GetString("labelUplodingEPCSContent", resourceCulture);
            }
        }
        
        public static string labelUpTime {
            get {
                return ResourceManager.GetString("labelUpTime", resourceCulture);
            }
        }
        
        public static string labelVariable {
            get {
                return ResourceManager.GetString("labelVariable", resourceCulture);
            }
        }
        
        public static string labelVBusGain {
            get {
                return ResourceManager.GetString("labelVBusGain", resourceCulture);
            }
        }
        
        public static string labelVbusMin {
            get {
                return ResourceManager.GetString("labelVbusMin", resourceCulture);
            }
        }
        
        public static string labelVBusOffset {
            get {
                return ResourceManager.GetString("labelVBusOffset", resourceCulture);
            }
        }
        
        public static string labelVbusOn {
            get {
                return ResourceManager.GetString("labelVbusOn", resourceCulture);
            }
        }
        
        public static string labelVbusOvervoltage {
            get {
                return ResourceManager.GetString("labelVbusOvervoltage", resourceCulture);
            }
        }
        
        public static string labelVbusRecOff {
            get {
                return ResourceManager.GetString("labelVbusRecOff", resourceCulture);
            }
        }
        
        public static string labelVbusRecOn {
            get {
                return ResourceManager.GetString("labelVbusRecOn", resourceCulture);
            }
        }
        
        public static string labelVbusUndervoltage {
            get {
                return ResourceManager.GetString("labelVbusUndervoltage", resourceCulture);
            }
        }
        
        public static string labelVelCostPower {
            get {
                return ResourceManager.GetString("labelVelCostPower", resourceCulture);
            }
        }
        
        public static string labelVelocityCommutationFeedback {
            get {
                return ResourceManager.GetString("labelVelocityCommutationFeedback", resourceCulture);
            }
        }
        
        public static string labelVelocityDelay {
            get {
                return ResourceManager.GetString("labelVelocityDelay", resourceCulture);
            }
        }
        
        public static string labelVelocityDemand {
            get {
                return ResourceManager.GetString("labelVelocityDemand", resourceCulture);
            }
        }
        
        public static string labelVelocityFeedForward {
            get {
                return ResourceManager.GetString("labelVelocityFeedForward", resourceCulture);
            }
        }
        
        public static string labelVelocityLimit {
            get {
                return ResourceManager.GetString("labelVelocityLimit", resourceCulture);
            }
        }
        
        public static string labelVelocityNise {
            get {
                return ResourceManager.GetString("labelVelocityNise", resourceCulture);
            }
        }
        
        public static string labelVelocityPGain {
            get {
                return ResourceManager.GetString("labelVelocityPGain", resourceCulture);
            }
        }
        
        public static string labelVelocityPGain2 {
            get {
                return ResourceManager.GetString("labelVelocityPGain2", resourceCulture);
            }
        }
        
        public static string labelVelocityThreshold {
            get {
                return ResourceManager.GetString("labelVelocityThreshold", resourceCulture);
            }
        }
        
        public static string labelVelocityThresholdTime {
            get {
                return ResourceManager.GetString("labelVelocityThresholdTime", resourceCulture);
            }
        }
        
        public static string labelVelocityToRecover {
            get {
                return ResourceManager.GetString("labelVelocityToRecover", resourceCulture);
            }
        }
        
        public static string labelVelocityTrackingErrorControl {
            get {
                return ResourceManager.GetString("labelVelocityTrackingErrorControl", resourceCulture);
            }
        }
        
        public static string labelVelocityTrackingErrorThreshold {
            get {
                return ResourceManager.GetString("labelVelocityTrackingErrorThreshold", resourceCulture);
            }
        }
        
        public static string labelVelocityTrackingErrorTimeout {
            get {
                return ResourceManager.GetString("labelVelocityTrackingErrorTimeout", resourceCulture);
            }
        }
        
        public static string labelVelocityTrackingErrorWindow {
            get {
                return ResourceManager.GetString("labelVelocityTrackingErrorWindow", resourceCulture);
            }
        }
        
        public static string labelVelocityTrackingErrorWindowDisabled {
            get {
                return ResourceManager.GetString("labelVelocityTrackingErrorWindowDisabled", resourceCulture);
            }
        }
        
        public static string labelVelocityUnits {
            get {
                return ResourceManager.GetString("labelVelocityUnits", resourceCulture);
            }
        }
        
        public static string labelVelocityWindow {
            get {
                return ResourceManager.GetString("labelVelocityWindow", resourceCulture);
            }
        }
        
        public static string labelVelocityWindowTime {
            get {
                return ResourceManager.GetString("labelVelocityWindowTime", resourceCulture);
            }
        }
        
        public static string labelVendorID {
            get {
                return ResourceManager.GetString("labelVendorID", resourceCulture);
            }
        }
        
        public static string labelVersion2x {
            get {
                return ResourceManager.GetString("labelVersion2x", resourceCulture);
            }
        }
        
        public static string labelVoltage1 {
            get {
                return ResourceManager.GetString("labelVoltage1", resourceCulture);
            }
        }
        
        public static string labelVoltage2 {
            get {
                return ResourceManager.GetString("labelVoltage2", resourceCulture);
            }
        }
        
        public static string labelVoltageHomePosition {
            get {
                return ResourceManager.GetString("labelVoltageHomePosition", resourceCulture);
            }
        }
        
        public static string labelVoltageStrokeEndPosition {
            get {
                return ResourceManager.GetString("labelVoltageStrokeEndPosition", resourceCulture);
            }
        }
        
        public static string labelWindSpeedConversionFactor {
            get {
                return ResourceManager.GetString("labelWindSpeedConversionFactor", resourceCulture);
            }
        }
        
        public static string labelWindSpeedThreeshold {
            get {
                return ResourceManager.GetString("labelWindSpeedThreeshold", resourceCulture);
            }
        }
        
        public static string labelWorkingMode {
            get {
                return ResourceManager.GetString("labelWorkingMode", resourceCulture);
            }
        }
        
        public static string labelWorkingStatusAmplitudeControl {
            get {
                return ResourceManager.GetString("labelWorkingStatusAmplitudeControl", resourceCulture);
            }
        }
        
        public static string labelWorkingStatusAmplitudeIdentification {
            get {
                return ResourceManager.GetString("labelWorkingStatusAmplitudeIdentification", resourceCulture);
            }
        }
        
        public static string labelWorkingStatusBraking {
            get {
                return ResourceManager.GetString("labelWorkingStatusBraking", resourceCulture);
            }
        }
        
        public static string labelWorkingStatusBraking2 {
            get {
                return ResourceManager.GetString("labelWorkingStatusBraking2", resourceCulture);
            }
        }
        
        public static string labelWorkingStatusIdle {
            get {
                return ResourceManager.GetString("labelWorkingStatusIdle", resourceCulture);
            }
        }
        
        public static string labelX4DSSlotConfig {
            get {
                return ResourceManager.GetString("labelX4DSSlotConfig", resourceCulture);
            }
        }
        
        public static string labelX5SlotConfig {
            get {
                return ResourceManager.GetString("labelX5SlotConfig", resourceCulture);
            }
        }
        
        public static string labelZeroDamping {
            get {
                return ResourceManager.GetString("labelZeroDamping", resourceCulture);
            }
        }
        
        public static string labelZeroFrequency {
            get {
                return ResourceManager.GetString("labelZeroFrequency", resourceCulture);
            }
        }
        
        public static string labelZeroInputPhase {
            get {
                return ResourceManager.GetString("labelZeroInputPhase", resourceCulture);
            }
        }
        
        public static string labelZeroVelocityControl {
            get {
                return ResourceManager.GetString("labelZeroVelocityControl", resourceCulture);
            }
        }
        
        public static string lblAuxPosition0 {
            get {
                return ResourceManager.GetString("lblAuxPosition0", resourceCulture);
            }
        }
        
        public static string lblAuxPosition1 {
            get {
                return ResourceManager.GetString("lblAuxPosition1", resourceCulture);
            }
        }
        
        public static string lblCopyActualPosition {
            get {
                return ResourceManager.GetString("lblCopyActualPosition", resourceCulture);
            }
        }
        
        public static string lblDampingRedLimits {
            get {
                return ResourceManager.GetString("lblDampingRedLimits", resourceCulture);
            }
        }
        
        public static string lblDigOutTempTh0 {
            get {
                return ResourceManager.GetString("lblDigOutTempTh0", resourceCulture);
            }
        }
        
        public static string lblDigOutTempTh1 {
            get {
                return ResourceManager.GetString("lblDigOutTempTh1", resourceCulture);
            }
        }
        
        public static string lblIgbtI2T {
            get {
                return ResourceManager.GetString("lblIgbtI2T", resourceCulture);
            }
        }
        
        public static string lblOffsetManualActivation {
            get {
                return ResourceManager.GetString("lblOffsetManualActivation", resourceCulture);
            }
        }
        
        public static string lblOffsetValue {
            get {
                return ResourceManager.GetString("lblOffsetValue", resourceCulture);
            }
        }
        
        public static string lblPositioningType {
            get {
                return ResourceManager.GetString("lblPositioningType", resourceCulture);
            }
        }
        
        public static string lblPositioningTypeComplete {
            get {
                return ResourceManager.GetString("lblPositioningTypeComplete", resourceCulture);
            }
        }
        
        public static string lblPositioningTypeImmediate {
            get {
                return ResourceManager.GetString("lblPositioningTypeImmediate", resourceCulture);
            }
        }
        
        public static string lblProfileAcceleration {
            get {
                return ResourceManager.GetString("lblProfileAcceleration", resourceCulture);
            }
        }
        
        public static string lblProfileDeceleration {
            get {
                return ResourceManager.GetString("lblProfileDeceleration", resourceCulture);
            }
        }
        
        public static string lblProfileVelocity {
            get {
                return ResourceManager.GetString("lblProfileVelocity", resourceCulture);
            }
        }
        
        public static string lblSaveOffsetCalibration {
            get {
                return ResourceManager.GetString("lblSaveOffsetCalibration", resourceCulture);
            }
        }
        
        public static string lblSetAuxPositions {
            get {
                return ResourceManager.GetString("lblSetAuxPositions", resourceCulture);
            }
        }
        
        public static string lblSetDigOutTempTh {
            get {
                return ResourceManager.GetString("lblSetDigOutTempTh", resourceCulture);
            }
        }
        
        public static string lblStartOffsetCalibration {
            get {
                return ResourceManager.GetString("lblStartOffsetCalibration", resourceCulture);
            }
        }
        
        public static string lblTargetPosition {
            get {
                return ResourceManager.GetString("lblTargetPosition", resourceCulture);
            }
        }
        
        public static string lblTransducerPosition {
            get {
                return ResourceManager.GetString("lblTransducerPosition", resourceCulture);
            }
        }
        
        public static string miAdv {
            get {
                return ResourceManager.GetString("miAdv", resourceCulture);
            }
        }
        
        public static string miAppAbout {
            get {
                return ResourceManager.GetString("miAppAbout", resourceCulture);
            }
        }
        
        public static string miBase {
            get {
                return ResourceManager.GetString("miBase", resourceCulture);
            }
        }
        
        public static string miConnect {
            get {
                return ResourceManager.GetString("miConnect", resourceCulture);
            }
        }
        
        public static string miContextHelp {
            get {
                return ResourceManager.GetString("miContextHelp", resourceCulture);
            }
        }
        
        public static string miDisableAxisItem {
            get {
                return ResourceManager.GetString("miDisableAxisItem", resourceCulture);
            }
        }
        
        public static string miDisconnect {
            get {
                return ResourceManager.GetString("miDisconnect", resourceCulture);
            }
        }
        
        public static string miEnableAxisItem {
            get {
                return ResourceManager.GetString("miEnableAxisItem", resourceCulture);
            }
        }
        
        public static string miEraseParameters {
            get {
                return ResourceManager.GetString("miEraseParameters", resourceCulture);
            }
        }
        
        public static string miEraseParameters_Gen4 {
            get {
                return ResourceManager.GetString("miEraseParameters_Gen4", resourceCulture);
            }
        }
        
        public static string miExit {
            get {
                return ResourceManager.GetString("miExit", resourceCulture);
            }
        }
        
        public static string miHelp {
            get {
                return ResourceManager.GetString("miHelp", resourceCulture);
            }
        }
        
        public static string miLng {
            get {
                return ResourceManager.GetString("miLng", resourceCulture);
            }
        }
        
        public static string miLoadParametersFromFile {
            get {
                return ResourceManager.GetString("miLoadParametersFromFile", resourceCulture);
            }
        }
        
        public static string miLoadParametersFromFile_Gen4 {
            get {
                return ResourceManager.GetString("miLoadParametersFromFile_Gen4", resourceCulture);
            }
        }
        
        public static string miMode {
            get {
                return ResourceManager.GetString("miMode", resourceCulture);
            }
        }
        
        public static string miNew {
            get {
                return ResourceManager.GetString("miNew", resourceCulture);
            }
        }
        
        public static string miNodeDisconnect {
            get {
                return ResourceManager.GetString("miNodeDisconnect", resourceCulture);
            }
        }
        
        public static string miNodeReconnect {
            get {
                return ResourceManager.GetString("miNodeReconnect", resourceCulture);
            }
        }
        
        public static string miNodeRemove {
            get {
                return ResourceManager.GetString("miNodeRemove", resourceCulture);
            }
        }
        
        public static string miOpen {
            get {
                return ResourceManager.GetString("miOpen", resourceCulture);
            }
        }
        
        public static string miOpt {
            get {
                return ResourceManager.GetString("miOpt", resourceCulture);
            }
        }
        
        public static string miParameterManagment {
            get {
                return ResourceManager.GetString("miParameterManagment", resourceCulture);
            }
        }
        
        public static string miParametersManagement {
            get {
                return ResourceManager.GetString("miParametersManagement", resourceCulture);
            }
        }
        
        public static string miParametersManagement_Gen4 {
            get {
                return ResourceManager.GetString("miParametersManagement_Gen4", resourceCulture);
            }
        }
        
        public static string miReloadConfiguration {
            get {
                return ResourceManager.GetString("miReloadConfiguration", resourceCulture);
            }
        }
        
        public static string miReloadConfiguration_Gen4 {
            get {
                return ResourceManager.GetString("miReloadConfiguration_Gen4", resourceCulture);
            }
        }
        
        public static string miResetDevice {
            get {
                return ResourceManager.GetString("miResetDevice", resourceCulture);
            }
        }
        
        public static string miResetDevice_Gen4 {
            get {
                return ResourceManager.GetString("miResetDevice_Gen4", resourceCulture);
            }
        }
        
        public static string miRmiLoadFactoryParametersFromFile {
            get {
                return ResourceManager.GetString("miRmiLoadFactoryParametersFromFile", resourceCulture);
            }
        }
        
        public static string miRmiSaveFactoryParametersOnFile {
            get {
                return ResourceManager.GetString("miRmiSaveFactoryParametersOnFile", resourceCulture);
            }
        }
        
        public static string miRO {
            get {
                return ResourceManager.GetString("miRO", resourceCulture);
            }
        }
        
        public static string miSave {
            get {
                return ResourceManager.GetString("miSave", resourceCulture);
            }
        }
    }
}
