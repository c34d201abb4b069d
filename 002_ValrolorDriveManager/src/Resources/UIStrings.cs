/*
 * Exposes named user-interface texts as static string properties, each resolved on demand through
 * ResourceManager.GetString with the shared resourceCulture. A caller reads a property such as
 * UIStrings.labelHz, the getter passes the literal key "labelHz" plus resourceCulture to
 * GetString, and whatever comes back is returned unchanged. Nothing is cached in these members, so
 * each read repeats the lookup and reflects the culture in effect at that moment. Every key
 * literal is spelled exactly as its property name, case included, which pairs each property with
 * one resource entry.
 */
namespace Valrolor.DriveManager.Resources {
    public partial class UIStrings {

        /// <summary>
        /// Every property below follows this shape: a get-only static accessor whose key literal
        /// copies the property name character for character. Keep the two in step when editing; the
        /// compiler checks the property name at call sites but not the literal, so a mistyped key
        /// still builds and only shows up as a wrong or absent text at run time.
        /// </summary>
        public static string groupBoxIdentityObjects {
            get {
                // Trace: reading UIStrings.groupBoxIdentityObjects runs
                // GetString("groupBoxIdentityObjects", resourceCulture) on that very access and
                // returns its result with no null check, default or trimming, so a null or empty
                // result reaches the caller as is. Any exception GetString throws also passes
                // straight out, since nothing here catches it.
                return ResourceManager.GetString("groupBoxIdentityObjects", resourceCulture);
            }
        }
        
        /// <summary>
        /// Shares the prefix groupBoxId with the entry above, yet the lookup uses the whole
        /// literal, so neither key can answer for the other.
        /// </summary>
        public static string groupBoxIdProfile {
            get {
                return ResourceManager.GetString("groupBoxIdProfile", resourceCulture);
            }
        }

        /// <summary>
        /// The value is a plain string returned per read. A caller that copies it into a caption
        /// keeps that copy after resourceCulture changes, and only a fresh read of this property
        /// picks up the new culture.
        /// </summary>
        public static string groupBoxInputVoltages {
            get {
                return ResourceManager.GetString("groupBoxInputVoltages", resourceCulture);
            }
        }

        /// <summary>
        /// Independent of groupBoxTimeZoom further down; each has its own key, so giving one a new
        /// text leaves the other unchanged.
        /// </summary>
        public static string groupBoxManualZoom {
            get {
                return ResourceManager.GetString("groupBoxManualZoom", resourceCulture);
            }
        }

        /// <summary>
        /// Member order in this class has no effect on lookup, because each getter names its key
        /// explicitly rather than deriving it from position.
        /// </summary>
        public static string groupBoxManufacturerParameters {
            get {
                return ResourceManager.GetString("groupBoxManufacturerParameters", resourceCulture);
            }
        }

        /// <summary>
        /// These are properties and not constants, so none of them can appear in an attribute
        /// argument or a switch case label; those places need a compile-time constant.
        /// </summary>
        public static string groupBoxMotorThermalProtection {
            get {
                return ResourceManager.GetString("groupBoxMotorThermalProtection", resourceCulture);
            }
        }

        /// <summary>
        /// Code that reads the same text many times, for instance inside a loop, repeats the
        /// GetString lookup on every pass, since no result is kept between reads.
        /// </summary>
        public static string groupBoxNodeConfiguration {
            get {
                return ResourceManager.GetString("groupBoxNodeConfiguration", resourceCulture);
            }
        }

        /// <summary>
        /// resourceCulture is the only input besides the key and is shared by all properties here,
        /// so one assignment to it changes what every later read returns.
        /// </summary>
        public static string groupBoxOptionCodes {
            get {
                return ResourceManager.GetString("groupBoxOptionCodes", resourceCulture);
            }
        }

        /// <summary>
        /// How a null resourceCulture is treated is left to GetString; these getters pass it
        /// through without inspecting it.
        /// </summary>
        public static string groupBoxParkingOption {
            get {
                return ResourceManager.GetString("groupBoxParkingOption", resourceCulture);
            }
        }

        /// <summary>
        /// C# names are case-sensitive, so callers must write PDO in capitals;
        /// groupBoxPdoConfiguration would not compile.
        /// </summary>
        public static string groupBoxPDOConfiguration {
            get {
                return ResourceManager.GetString("groupBoxPDOConfiguration", resourceCulture);
            }
        }

        /// <summary>
        /// Four properties start with groupBoxPressure; they resolve four separate entries, and
        /// none is built from another by adding a suffix.
        /// </summary>
        public static string groupBoxPressureConfigurations {
            get {
                return ResourceManager.GetString("groupBoxPressureConfigurations", resourceCulture);
            }
        }

        public static string groupBoxPressureMaxLimits {
            get {
                return ResourceManager.GetString("groupBoxPressureMaxLimits", resourceCulture);
            }
        }

        public static string groupBoxPressureSensorTuning {
            get {
                return ResourceManager.GetString("groupBoxPressureSensorTuning", resourceCulture);
            }
        }

        public static string groupBoxPressureThreshold {
            get {
                return ResourceManager.GetString("groupBoxPressureThreshold", resourceCulture);
            }
        }
        
        /// <summary>
        /// groupBoxProfile is a shorter key than groupBoxSpeedProfile or groupBoxTorqueProfile
        /// below; nothing here falls back from the longer keys to this one.
        /// </summary>
        public static string groupBoxProfile {
            get {
                return ResourceManager.GetString("groupBoxProfile", resourceCulture);
            }
        }

        /// <summary>
        /// The key is the full property name, however long, with no abbreviation between property
        /// and entry.
        /// </summary>
        public static string groupBoxRealtimeCommunicationConfiguration {
            get {
                return ResourceManager.GetString("groupBoxRealtimeCommunicationConfiguration", resourceCulture);
            }
        }

        public static string groupBoxReferenceSource {
            get {
                return ResourceManager.GetString("groupBoxReferenceSource", resourceCulture);
            }
        }

        /// <summary>
        /// The getter takes no parameter, so it cannot pick among channels; per-channel texts such
        /// as labelChannel1 to labelChannel4 are separate properties.
        /// </summary>
        public static string groupBoxSelectChannel {
            get {
                return ResourceManager.GetString("groupBoxSelectChannel", resourceCulture);
            }
        }

        /// <summary>
        /// The Sensorless keys here and labelActivateSensorless below are distinct entries; each
        /// lookup stands alone.
        /// </summary>
        public static string groupBoxSensorlessMode {
            get {
                return ResourceManager.GetString("groupBoxSensorlessMode", resourceCulture);
            }
        }

        /// <summary>
        /// Digits inside a name, as in X5, are part of the key and must appear identically in the
        /// property and the literal.
        /// </summary>
        public static string groupBoxSimulatedEncoderX5 {
            get {
                return ResourceManager.GetString("groupBoxSimulatedEncoderX5", resourceCulture);
            }
        }

        public static string groupBoxSpeedProfile {
            get {
                return ResourceManager.GetString("groupBoxSpeedProfile", resourceCulture);
            }
        }

        public static string groupBoxSwPositionLimits {
            get {
                return ResourceManager.GetString("groupBoxSwPositionLimits", resourceCulture);
            }
        }

        public static string groupBoxSyncManagerConfiguration {
            get {
                return ResourceManager.GetString("groupBoxSyncManagerConfiguration", resourceCulture);
            }
        }

        /// <summary>
        /// groupBoxTargetPositionReached and groupBoxTargetVelocityReached differ in one word; a
        /// caller choosing between them picks the property itself, since nothing here takes the
        /// quantity as an argument.
        /// </summary>
        public static string groupBoxTargetPositionReached {
            get {
                return ResourceManager.GetString("groupBoxTargetPositionReached", resourceCulture);
            }
        }

        public static string groupBoxTargetVelocityReached {
            get {
                return ResourceManager.GetString("groupBoxTargetVelocityReached", resourceCulture);
            }
        }

        public static string groupBoxThermalSensor {
            get {
                return ResourceManager.GetString("groupBoxThermalSensor", resourceCulture);
            }
        }

        public static string groupBoxTimeZoom {
            get {
                return ResourceManager.GetString("groupBoxTimeZoom", resourceCulture);
            }
        }

        public static string groupBoxTorqueProfile {
            get {
                return ResourceManager.GetString("groupBoxTorqueProfile", resourceCulture);
            }
        }

        /// <summary>
        /// groupBoxUnits and the three groupBoxUnits keys that follow are four entries; reading the
        /// shorter one never returns text stored under a longer one.
        /// </summary>
        public static string groupBoxUnits {
            get {
                return ResourceManager.GetString("groupBoxUnits", resourceCulture);
            }
        }

        /// <summary>
        /// Aux position feedback and plain position feedback each have their own key, so a caller
        /// showing both reads both properties.
        /// </summary>
        public static string groupBoxUnitsPositionAuxFeedback {
            get {
                return ResourceManager.GetString("groupBoxUnitsPositionAuxFeedback", resourceCulture);
            }
        }

        public static string groupBoxUnitsPositionFeedback {
            get {
                return ResourceManager.GetString("groupBoxUnitsPositionFeedback", resourceCulture);
            }
        }

        public static string groupBoxUnitsVelocityFeedback {
            get {
                return ResourceManager.GetString("groupBoxUnitsVelocityFeedback", resourceCulture);
            }
        }

        public static string groupBoxWindGenMode {
            get {
                return ResourceManager.GetString("groupBoxWindGenMode", resourceCulture);
            }
        }

        public static string groupBoxZeroVelocity {
            get {
                return ResourceManager.GetString("groupBoxZeroVelocity", resourceCulture);
            }
        }

        /// <summary>
        /// This member starts with grpbox rather than groupBox; callers reach it only under that
        /// exact spelling, and its key uses the same spelling.
        /// </summary>
        public static string grpboxProfilePositionMode {
            get {
                return ResourceManager.GetString("grpboxProfilePositionMode", resourceCulture);
            }
        }

        /// <summary>
        /// Name used as it stands; the key literal repeats it exactly, digits and underscore
        /// included, and callers must spell it the same way.
        /// </summary>
        public static string labeHAH1DRW_400 {
            get {
                return ResourceManager.GetString("labeHAH1DRW_400", resourceCulture);
            }
        }

        /// <summary>
        /// The label keys start here and keep the same one-to-one rule as the group box keys above,
        /// with resourceCulture as the only other input.
        /// </summary>
        public static string labelAcceleration {
            get {
                return ResourceManager.GetString("labelAcceleration", resourceCulture);
            }
        }
        
        /// <summary>
        /// labelAcceleration and the three names that extend it are separate entries; the longer
        /// texts are not composed at run time from the shorter one.
        /// </summary>
        public static string labelAccelerationFeedForward {
            get {
                return ResourceManager.GetString("labelAccelerationFeedForward", resourceCulture);
            }
        }
        
        public static string labelAccelerationToRecover {
            get {
                return ResourceManager.GetString("labelAccelerationToRecover", resourceCulture);
            }
        }
        
        public static string labelAccelerationUnits {
            get {
                return ResourceManager.GetString("labelAccelerationUnits", resourceCulture);
            }
        }

        public static string labelActivateSensorless {
            get {
                return ResourceManager.GetString("labelActivateSensorless", resourceCulture);
            }
        }

        public static string labelActiveFaultList {
            get {
                return ResourceManager.GetString("labelActiveFaultList", resourceCulture);
            }
        }

        public static string labelActualPosition {
            get {
                return ResourceManager.GetString("labelActualPosition", resourceCulture);
            }
        }

        public static string labelActualValue {
            get {
                return ResourceManager.GetString("labelActualValue", resourceCulture);
            }
        }
        
        public static string labelAddFileOnSD {
            get {
                return ResourceManager.GetString("labelAddFileOnSD", resourceCulture);
            }
        }
        
        public static string labelAddNode {
            get {
                return ResourceManager.GetString("labelAddNode", resourceCulture);
            }
        }
        
        /// <summary>
        /// Begins with an upper-case L, unlike its neighbours. C# names are case-sensitive, so
        /// callers must write LabelAdvancedMode; labelAdvancedMode would fail to compile, and the
        /// key literal carries the same capital.
        /// </summary>
        public static string LabelAdvancedMode {
            get {
                return ResourceManager.GetString("LabelAdvancedMode", resourceCulture);
            }
        }

        /// <summary>
        /// Its key starts with a lower-case l, so it and LabelAdvancedMode above differ in case as
        /// well as length; both literals must stay as written.
        /// </summary>
        public static string labelAdvancedModeDescription {
            get {
                return ResourceManager.GetString("labelAdvancedModeDescription", resourceCulture);
            }
        }
        
        public static string labelAlignmentResolution {
            get {
                return ResourceManager.GetString("labelAlignmentResolution", resourceCulture);
            }
        }

        public static string labelAmplitude {
            get {
                return ResourceManager.GetString("labelAmplitude", resourceCulture);
            }
        }

        public static string labelAmplitudeThreshold {
            get {
                return ResourceManager.GetString("labelAmplitudeThreshold", resourceCulture);
            }
        }

        public static string labelAnalogInput {
            get {
                return ResourceManager.GetString("labelAnalogInput", resourceCulture);
            }
        }
        
        public static string labelAngularStrokeEndPosition {
            get {
                return ResourceManager.GetString("labelAngularStrokeEndPosition", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returns a resource text only; no version value is read or computed in this getter.
        /// </summary>
        public static string labelAppVersion {
            get {
                return ResourceManager.GetString("labelAppVersion", resourceCulture);
            }
        }
        
        public static string labelAutoFsmBrake {
            get {
                return ResourceManager.GetString("labelAutoFsmBrake", resourceCulture);
            }
        }
        
        public static string labelAutomaticScanning {
            get {
                return ResourceManager.GetString("labelAutomaticScanning", resourceCulture);
            }
        }
        
        public static string labelAutophasingProcedureFeedback {
            get {
                return ResourceManager.GetString("labelAutophasingProcedureFeedback", resourceCulture);
            }
        }
        
        /// <summary>
        /// Aux1InSelect through Aux4InSelect and the Aux OutSelect entries are each separate keys;
        /// nothing builds a key from an index, so a caller selecting by number maps the number to a
        /// property itself.
        /// </summary>
        public static string labelAux1InSelect {
            get {
                return ResourceManager.GetString("labelAux1InSelect", resourceCulture);
            }
        }
        
        public static string labelAux1OutSelect {
            get {
                return ResourceManager.GetString("labelAux1OutSelect", resourceCulture);
            }
        }
        
        public static string labelAux2InSelect {
            get {
                return ResourceManager.GetString("labelAux2InSelect", resourceCulture);
            }
        }
        
        public static string labelAux2OutSelect {
            get {
                return ResourceManager.GetString("labelAux2OutSelect", resourceCulture);
            }
        }
        
        public static string labelAux3InSelect {
            get {
                return ResourceManager.GetString("labelAux3InSelect", resourceCulture);
            }
        }

        public static string labelAux4InSelect {
            get {
                return ResourceManager.GetString("labelAux4InSelect", resourceCulture);
            }
        }
       
        public static string labelAverageValue {
            get {
                return ResourceManager.GetString("labelAverageValue", resourceCulture);
            }
        }

        public static string labelAxis {
            get {
                return ResourceManager.GetString("labelAxis", resourceCulture);
            }
        }

        public static string labelAxisName {
            get {
                return ResourceManager.GetString("labelAxisName", resourceCulture);
            }
        }
        
        public static string labelAxisSelect {
            get {
                return ResourceManager.GetString("labelAxisSelect", resourceCulture);
            }
        }
        
        public static string labelBoostCurrent {
            get {
                return ResourceManager.GetString("labelBoostCurrent", resourceCulture);
            }
        }
       
        public static string labelBoostIGain {
            get {
                return ResourceManager.GetString("labelBoostIGain", resourceCulture);
            }
        }

        public static string labelBrakeClosingTime {
            get {
                return ResourceManager.GetString("labelBrakeClosingTime", resourceCulture);
            }
        }
        
        public static string labelBrakeCurrent {
            get {
                return ResourceManager.GetString("labelBrakeCurrent", resourceCulture);
            }
        }

        /// <summary>
        /// The b after label is lower-case here, unlike labelBrakeClosingTime and its other
        /// neighbours; callers and the key literal both use this exact casing.
        /// </summary>
        public static string labelbrakeDelay {
            get {
                return ResourceManager.GetString("labelbrakeDelay", resourceCulture);
            }
        }
        
        public static string labelBrakeNotPresent {
            get {
                return ResourceManager.GetString("labelBrakeNotPresent", resourceCulture);
            }
        }
       
        public static string labelBrakeOpeningTime {
            get {
                return ResourceManager.GetString("labelBrakeOpeningTime", resourceCulture);
            }
        }
        
        public static string labelBrakeOutput {
            get {
                return ResourceManager.GetString("labelBrakeOutput", resourceCulture);
            }
        }
        
        public static string labelBrakingTorque {
            get {
                return ResourceManager.GetString("labelBrakingTorque", resourceCulture);
            }
        }
       
        public static string labelBrowse {
            get {
                return ResourceManager.GetString("labelBrowse", resourceCulture);
            }
        }
        
        public static string labelBulk {
            get {
                return ResourceManager.GetString("labelBulk", resourceCulture);
            }
        }
        
        /// <summary>
        /// Underscores in these four names are part of the key literals too, so labelBusControl_KP
        /// and labelBusControl_KI stay distinct entries.
        /// </summary>
        public static string labelBusControl_BusMeasured {
            get {
                return ResourceManager.GetString("labelBusControl_BusMeasured", resourceCulture);
            }
        }
        
        public static string labelBusControl_DcBus {
            get {
                return ResourceManager.GetString("labelBusControl_DcBus", resourceCulture);
            }
        }
       
        public static string labelBusControl_KI {
            get {
                return ResourceManager.GetString("labelBusControl_KI", resourceCulture);
            }
        }
        
        public static string labelBusControl_KP {
            get {
                return ResourceManager.GetString("labelBusControl_KP", resourceCulture);
            }
        }
        
        public static string labelByPositionLoop {
            get {
                return ResourceManager.GetString("labelByPositionLoop", resourceCulture);
            }
        }
        
        public static string labelCableDelayCompensation {
            get {
                return ResourceManager.GetString("labelCableDelayCompensation", resourceCulture);
            }
        }
        
        /// <summary>
        /// labelChannel1 to labelChannel4 number from 1; each number is written into its own
        /// literal, so another channel text would need a new property and a new entry.
        /// </summary>
        public static string labelChannel1 {
            get {
                return ResourceManager.GetString("labelChannel1", resourceCulture);
            }
        }
       
        public static string labelChannel2 {
            get {
                return ResourceManager.GetString("labelChannel2", resourceCulture);
            }
        }

        public static string labelChannel3 {
            get {
                return ResourceManager.GetString("labelChannel3", resourceCulture);
            }
        }
        
        public static string labelChannel4 {
            get {
                return ResourceManager.GetString("labelChannel4", resourceCulture);
            }
        }
       
        public static string labelCode {
            get {
                return ResourceManager.GetString("labelCode", resourceCulture);
            }
        }
        
        /// <summary>
        /// labelCommand and labelCommands differ by one trailing letter, and each resolves only its
        /// own entry.
        /// </summary>
        public static string labelCommand {
            get {
                return ResourceManager.GetString("labelCommand", resourceCulture);
            }
        }
        
        public static string labelCommands {
            get {
                return ResourceManager.GetString("labelCommands", resourceCulture);
            }
        }

        /// <summary>
        /// The digits 22 belong to the key; they are not a parameter, and nothing here formats them
        /// into the text.
        /// </summary>
        public static string labelCommandSetType22 {
            get {
                return ResourceManager.GetString("labelCommandSetType22", resourceCulture);
            }
        }
       
        public static string labelCommandVelocity {
            get {
                return ResourceManager.GetString("labelCommandVelocity", resourceCulture);
            }
        }
        
        public static string labelCommCycle {
            get {
                return ResourceManager.GetString("labelCommCycle", resourceCulture);
            }
        }
        
        public static string labelCOMPort {
            get {
                return ResourceManager.GetString("labelCOMPort", resourceCulture);
            }
        }
        
        public static string labelConfigAutomaticParametersTuning {
            get {
                return ResourceManager.GetString("labelConfigAutomaticParametersTuning", resourceCulture);
            }
        }
        
        /// <summary>
        /// The filter labels number from 0 to 6, seven keys in all; the numbering lives only in the
        /// literals, so code that indexes filters from zero maps index 0 to labelConfigFilter0 and
        /// index 6 to labelConfigFilter6.
        /// </summary>
        public static string labelConfigFilter0 {
            get {
                return ResourceManager.GetString("labelConfigFilter0", resourceCulture);
            }
        }
        
        public static string labelConfigFilter1 {
            get {
                return ResourceManager.GetString("labelConfigFilter1", resourceCulture);
            }
        }
        
        public static string labelConfigFilter2 {
            get {
                return ResourceManager.GetString("labelConfigFilter2", resourceCulture);
            }
        }
        
        public static string labelConfigFilter3 {
            get {
                return ResourceManager.GetString("labelConfigFilter3", resourceCulture);
            }
        }
       
        public static string labelConfigFilter4 {
            get {
                return ResourceManager.GetString("labelConfigFilter4", resourceCulture);
            }
        }
        
        public static string labelConfigFilter5 {
            get {
                return ResourceManager.GetString("labelConfigFilter5", resourceCulture);
            }
        }
        
        public static string labelConfigFilter6 {
            get {
                return ResourceManager.GetString("labelConfigFilter6", resourceCulture);
            }
        }
       
        public static string labelConfigGainScheduling {
            get {
                return ResourceManager.GetString("labelConfigGainScheduling", resourceCulture);
            }
        }
        
        public static string labelConfigurationParameters {
            get {
                return ResourceManager.GetString("labelConfigurationParameters", resourceCulture);
            }
        }
        
        /// <summary>
        /// labelConnected and labelDisconnected further down are independent entries; neither is
        /// derived from the other.
        /// </summary>
        public static string labelConnected {
            get {
                return ResourceManager.GetString("labelConnected", resourceCulture);
            }
        }
        
        public static string labelConnectingDrive {
            get {
                return ResourceManager.GetString("labelConnectingDrive", resourceCulture);
            }
        }
        
        public static string labelConversionParameters {
            get {
                return ResourceManager.GetString("labelConversionParameters", resourceCulture);
            }
        }
        
        public static string labelCopyingData {
            get {
                return ResourceManager.GetString("labelCopyingData", resourceCulture);
            }
        }
        
        public static string labelCostPower {
            get {
                return ResourceManager.GetString("labelCostPower", resourceCulture);
            }
        }
        
        public static string labelCtrlWordBrake {
            get {
                return ResourceManager.GetString("labelCtrlWordBrake", resourceCulture);
            }
        }
        
        public static string labelCtrlWordBrakeTotal {
            get {
                return ResourceManager.GetString("labelCtrlWordBrakeTotal", resourceCulture);
            }
        }
        
        public static string labelCycleTime {
            get {
                return ResourceManager.GetString("labelCycleTime", resourceCulture);
            }
        }
        
        public static string labelDatumShift {
            get {
                return ResourceManager.GetString("labelDatumShift", resourceCulture);
            }
        }
        
        public static string labelDcBusCapacitance {
            get {
                return ResourceManager.GetString("labelDcBusCapacitance", resourceCulture);
            }
        }
        
        public static string labelDeadBand {
            get {
                return ResourceManager.GetString("labelDeadBand", resourceCulture);
            }
        }
        
        public static string labelDeceleration {
            get {
                return ResourceManager.GetString("labelDeceleration", resourceCulture);
            }
        }
        
        /// <summary>
        /// Three labelDeltaTemperature keys sit together and are read one by one, so changing one
        /// entry's text does not touch the others.
        /// </summary>
        public static string labelDeltaTemperatureFault {
            get {
                return ResourceManager.GetString("labelDeltaTemperatureFault", resourceCulture);
            }
        }
        
        public static string labelDeltaTemperatureValues {
            get {
                return ResourceManager.GetString("labelDeltaTemperatureValues", resourceCulture);
            }
        }
        
        public static string labelDeltaTemperatureWarning {
            get {
                return ResourceManager.GetString("labelDeltaTemperatureWarning", resourceCulture);
            }
        }
        
        public static string labelDerivativeFilterCoefficent {
            get {
                return ResourceManager.GetString("labelDerivativeFilterCoefficent", resourceCulture);
            }
        }
        
        public static string labelDerivativeFilterGain {
            get {
                return ResourceManager.GetString("labelDerivativeFilterGain", resourceCulture);
            }
        }
        
        public static string labelDerivativeFrequency {
            get {
                return ResourceManager.GetString("labelDerivativeFrequency", resourceCulture);
            }
        }

        public static string labelDerivativeGain {
            get {
                return ResourceManager.GetString("labelDerivativeGain", resourceCulture);
            }
        }


        public static string labelDescription {
            get {
                return ResourceManager.GetString("labelDescription", resourceCulture);
            }
        }

        public static string labelDetectSD {
            get {
                return ResourceManager.GetString("labelDetectSD", resourceCulture);
            }
        }
        
        public static string labelDeviceName {
            get {
                return ResourceManager.GetString("labelDeviceName", resourceCulture);
            }
        }
        
        /// <summary>
        /// labelDeviceNotFound and labelDeviceNotInstalled return texts only; these getters inspect
        /// no device state, so deciding which one applies is left to callers.
        /// </summary>
        public static string labelDeviceNotFound {
            get {
                return ResourceManager.GetString("labelDeviceNotFound", resourceCulture);
            }
        }
        
        public static string labelDeviceNotInstalled {
            get {
                return ResourceManager.GetString("labelDeviceNotInstalled", resourceCulture);
            }
        }
        
        public static string labelDigitalInput {
            get {
                return ResourceManager.GetString("labelDigitalInput", resourceCulture);
            }
        }
        
        public static string labelDigitalInputFilter {
            get {
                return ResourceManager.GetString("labelDigitalInputFilter", resourceCulture);
            }
        }
        
        /// <summary>
        /// The four DirCoeff keys carry a trailing 1 or 2 fixed in each literal; callers that need
        /// the first or second set read the properties with the matching digit.
        /// </summary>
        public static string labelDirCoeffDenominator1 {
            get {
                return ResourceManager.GetString("labelDirCoeffDenominator1", resourceCulture);
            }
        }
        
        public static string labelDirCoeffDenominator2 {
            get {
                return ResourceManager.GetString("labelDirCoeffDenominator2", resourceCulture);
            }
        }
        
        public static string labelDirCoeffNumerator1 {
            get {
                return ResourceManager.GetString("labelDirCoeffNumerator1", resourceCulture);
            }
        }
        
        public static string labelDirCoeffNumerator2 {
            get {
                return ResourceManager.GetString("labelDirCoeffNumerator2", resourceCulture);
            }
        }
        
        public static string labelDirection {
            get {
                return ResourceManager.GetString("labelDirection", resourceCulture);
            }
        }
        
        public static string labelDisableOperations {
            get {
                return ResourceManager.GetString("labelDisableOperations", resourceCulture);
            }
        }

        public static string labelDisconnected {
            get {
                return ResourceManager.GetString("labelDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        /// Five DLStep keys follow; the getters hold no state, so which DLStep text is shown at any
        /// moment is chosen entirely by the caller.
        /// </summary>
        public static string labelDLStepCancelledByUser {
            get {
                return ResourceManager.GetString("labelDLStepCancelledByUser", resourceCulture);
            }
        }
        
        public static string labelDLStepDownloading {
            get {
                return ResourceManager.GetString("labelDLStepDownloading", resourceCulture);
            }
        }
        
        public static string labelDLStepSampling {
            get {
                return ResourceManager.GetString("labelDLStepSampling", resourceCulture);
            }
        }
        
        public static string labelDLStepSaving {
            get {
                return ResourceManager.GetString("labelDLStepSaving", resourceCulture);
            }
        }
        
        public static string labelDLStepWaitingForTrigger {
            get {
                return ResourceManager.GetString("labelDLStepWaitingForTrigger", resourceCulture);
            }
        }
        
        /// <summary>
        /// labelDownloadEPCSContent and labelDownloadingEPCSCOntent are separate keys whose casing
        /// also differs inside the capital run; each literal must match its own property exactly.
        /// </summary>
        public static string labelDownloadEPCSContent {
            get {
                return ResourceManager.GetString("labelDownloadEPCSContent", resourceCulture);
            }
        }
        
        public static string labelDownloadFileFromSD {
            get {
                return ResourceManager.GetString("labelDownloadFileFromSD", resourceCulture);
            }
        }

        public static string labelDownloadingEPCSCOntent {
            get {
                return ResourceManager.GetString("labelDownloadingEPCSCOntent", resourceCulture);
            }
        }

        public static string labelDriveMemory {
            get {
                return ResourceManager.GetString("labelDriveMemory", resourceCulture);
            }
        }
        
        public static string labelDriveSize {
            get {
                return ResourceManager.GetString("labelDriveSize", resourceCulture);
            }
        }
        
        public static string labelDriveStatus {
            get {
                return ResourceManager.GetString("labelDriveStatus", resourceCulture);
            }
        }
        
        public static string labelEdge {
            get {
                return ResourceManager.GetString("labelEdge", resourceCulture);
            }
        }

        public static string labelElectricAngle {
            get {
                return ResourceManager.GetString("labelElectricAngle", resourceCulture);
            }
        }

        public static string labelEnableActiveCurrentLimits {
            get {
                return ResourceManager.GetString("labelEnableActiveCurrentLimits", resourceCulture);
            }
        }
       
        public static string labelEnableManualControl {
            get {
                return ResourceManager.GetString("labelEnableManualControl", resourceCulture);
            }
        }
       
        public static string labelEncoderMemory {
            get {
                return ResourceManager.GetString("labelEncoderMemory", resourceCulture);
            }
        }
        
        public static string labelEncoderTemperature {
            get {
                return ResourceManager.GetString("labelEncoderTemperature", resourceCulture);
            }
        }
        
        /// <summary>
        /// labelEndatPositionResolution and labelEndPoint differ in case after End as well as in
        /// length; each literal keeps its property's casing.
        /// </summary>
        public static string labelEndatPositionResolution {
            get {
                return ResourceManager.GetString("labelEndatPositionResolution", resourceCulture);
            }
        }

        public static string labelEndPoint {
            get {
                return ResourceManager.GetString("labelEndPoint", resourceCulture);
            }
        }

        public static string labelEraseParamsAndResetDrive {
            get {
                return ResourceManager.GetString("labelEraseParamsAndResetDrive", resourceCulture);
            }
        }

        /// <summary>
        /// Texts about errors are looked up the same way as any other label; the getter only
        /// returns the string and raises nothing itself.
        /// </summary>
        public static string labelErrorDownloadingEpcsMemory {
            get {
                return ResourceManager.GetString("labelErrorDownloadingEpcsMemory", resourceCulture);
            }
        }
        
        public static string labelESCRegisters {
            get {
                return ResourceManager.GetString("labelESCRegisters", resourceCulture);
            }
        }
        
        public static string labelExit {
            get {
                return ResourceManager.GetString("labelExit", resourceCulture);
            }
        }

        public static string labelExpandedThresholdFaultSignals {
            get {
                return ResourceManager.GetString("labelExpandedThresholdFaultSignals", resourceCulture);
            }
        }
        
        /// <summary>
        /// The getter returns only the label text and does no export work; CSV stays in capitals in
        /// both name and key.
        /// </summary>
        public static string labelExportToCSV {
            get {
                return ResourceManager.GetString("labelExportToCSV", resourceCulture);
            }
        }

        public static string labelFaultEnable {
            get {
                return ResourceManager.GetString("labelFaultEnable", resourceCulture);
            }
        }
       
        public static string labelFaultHistory {
            get {
                return ResourceManager.GetString("labelFaultHistory", resourceCulture);
            }
        }
        
        public static string labelFaultReaction {
            get {
                return ResourceManager.GetString("labelFaultReaction", resourceCulture);
            }
        }
        
        public static string labelFeedbackSelection {
            get {
                return ResourceManager.GetString("labelFeedbackSelection", resourceCulture);
            }
        }
        
        public static string labelFeedbackVelocity {
            get {
                return ResourceManager.GetString("labelFeedbackVelocity", resourceCulture);
            }
        }

        /// <summary>
        /// labelFieldWeakening is shorter than the IDLimit and Slope keys after it; each of the
        /// three names only its own entry.
        /// </summary>
        public static string labelFieldWeakening {
            get {
                return ResourceManager.GetString("labelFieldWeakening", resourceCulture);
            }
        }

        public static string labelFieldWeakeningIDLimit {
            get {
                return ResourceManager.GetString("labelFieldWeakeningIDLimit", resourceCulture);
            }
        }
       
        public static string labelFieldWeakeningSlope {
            get {
                return ResourceManager.GetString("labelFieldWeakeningSlope", resourceCulture);
            }
        }
        
        public static string labelFileChecksum {
            get {
                return ResourceManager.GetString("labelFileChecksum", resourceCulture);
            }
        }
        
        public static string labelFilterFreqAnalogSpeedReference {
            get {
                return ResourceManager.GetString("labelFilterFreqAnalogSpeedReference", resourceCulture);
            }
        }
        
        public static string labelFilterPressure {
            get {
                return ResourceManager.GetString("labelFilterPressure", resourceCulture);
            }
        }

        public static string labelFilterType {
            get {
                return ResourceManager.GetString("labelFilterType", resourceCulture);
            }
        }
        
        public static string labelFilterVelocity {
            get {
                return ResourceManager.GetString("labelFilterVelocity", resourceCulture);
            }
        }
       
        public static string labelFitToScreen {
            get {
                return ResourceManager.GetString("labelFitToScreen", resourceCulture);
            }
        }
       
        public static string labelFlagFlowFix {
            get {
                return ResourceManager.GetString("labelFlagFlowFix", resourceCulture);
            }
        }

        public static string labelFollowingError {
            get {
                return ResourceManager.GetString("labelFollowingError", resourceCulture);
            }
        }
       
        public static string labelFollowingErrorControl {
            get {
                return ResourceManager.GetString("labelFollowingErrorControl", resourceCulture);
            }
        }
       
        public static string labelFollowingErrorTimeout {
            get {
                return ResourceManager.GetString("labelFollowingErrorTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        /// labelFollowingErrorWindow is a prefix of labelFollowingErrorWindowDisabled; the whole
        /// literal is passed, so there is no partial matching between them.
        /// </summary>
        public static string labelFollowingErrorWindow {
            get {
                return ResourceManager.GetString("labelFollowingErrorWindow", resourceCulture);
            }
        }
       
        public static string labelFollowingErrorWindowDisabled {
            get {
                return ResourceManager.GetString("labelFollowingErrorWindowDisabled", resourceCulture);
            }
        }

        public static string labelFormatSD {
            get {
                return ResourceManager.GetString("labelFormatSD", resourceCulture);
            }
        }
        
        /// <summary>
        /// labelFreq, labelFreqFilter and labelFrequency are three keys; a read of labelFreq
        /// returns only its own entry, not text meant for the longer names.
        /// </summary>
        public static string labelFreq {
            get {
                return ResourceManager.GetString("labelFreq", resourceCulture);
            }
        }

        public static string labelFreqFilter {
            get {
                return ResourceManager.GetString("labelFreqFilter", resourceCulture);
            }
        }

        public static string labelFrequency {
            get {
                return ResourceManager.GetString("labelFrequency", resourceCulture);
            }
        }
        
        /// <summary>
        /// FrequencyMax and FrequencyMaxAcceleration likewise resolve separately, as do
        /// FrequencyMin, FrequencyScale and FrequencySlowAcceleration.
        /// </summary>
        public static string labelFrequencyMax {
            get {
                return ResourceManager.GetString("labelFrequencyMax", resourceCulture);
            }
        }
        
        public static string labelFrequencyMaxAcceleration {
            get {
                return ResourceManager.GetString("labelFrequencyMaxAcceleration", resourceCulture);
            }
        }
        
        public static string labelFrequencyMin {
            get {
                return ResourceManager.GetString("labelFrequencyMin", resourceCulture);
            }
        }
        
        public static string labelFrequencyScale {
            get {
                return ResourceManager.GetString("labelFrequencyScale", resourceCulture);
            }
        }

        public static string labelFrequencySlowAcceleration {
            get {
                return ResourceManager.GetString("labelFrequencySlowAcceleration", resourceCulture);
            }
        }
        
        public static string labelGain {
            get {
                return ResourceManager.GetString("labelGain", resourceCulture);
            }
        }
        
        /// <summary>
        /// The labelGantry_ keys keep their underscores and capital suffixes in the literals;
        /// labelGantry_KP and labelGantry_KV differ in one letter and resolve different entries.
        /// </summary>
        public static string labelGantry_KP {
            get {
                return ResourceManager.GetString("labelGantry_KP", resourceCulture);
            }
        }
        
        public static string labelGantry_KR {
            get {
                return ResourceManager.GetString("labelGantry_KR", resourceCulture);
            }
        }
        
        public static string labelGantry_KV {
            get {
                return ResourceManager.GetString("labelGantry_KV", resourceCulture);
            }
        }
        
        public static string labelGantry_TI {
            get {
                return ResourceManager.GetString("labelGantry_TI", resourceCulture);
            }
        }
        
        /// <summary>
        /// labelGantry_TMax_1 and labelGantry_TMax_2 number from 1, and each number is fixed in its
        /// literal.
        /// </summary>
        public static string labelGantry_TMax_1 {
            get {
                return ResourceManager.GetString("labelGantry_TMax_1", resourceCulture);
            }
        }
        
        public static string labelGantry_TMax_2 {
            get {
                return ResourceManager.GetString("labelGantry_TMax_2", resourceCulture);
            }
        }
        
        public static string labelGantryMaster {
            get {
                return ResourceManager.GetString("labelGantryMaster", resourceCulture);
            }
        }
        
        public static string labelGantryPositionFactor {
            get {
                return ResourceManager.GetString("labelGantryPositionFactor", resourceCulture);
            }
        }
        
        public static string labelGearRatio {
            get {
                return ResourceManager.GetString("labelGearRatio", resourceCulture);
            }
        }
        
        public static string labelGenerateSync {
            get {
                return ResourceManager.GetString("labelGenerateSync", resourceCulture);
            }
        }
        
        public static string labelGenModeAcceleration {
            get {
                return ResourceManager.GetString("labelGenModeAcceleration", resourceCulture);
            }
        }

        public static string labelGenModeVelocity {
            get {
                return ResourceManager.GetString("labelGenModeVelocity", resourceCulture);
            }
        }
        
        /// <summary>
        /// labelGenSpeed1 and labelGenSpeed2 are two fixed keys; no getter here accepts a speed
        /// index.
        /// </summary>
        public static string labelGenSpeed1 {
            get {
                return ResourceManager.GetString("labelGenSpeed1", resourceCulture);
            }
        }
        
        public static string labelGenSpeed2 {
            get {
                return ResourceManager.GetString("labelGenSpeed2", resourceCulture);
            }
        }

        public static string labelGuardTime {
            get {
                return ResourceManager.GetString("labelGuardTime", resourceCulture);
            }
        }

        public static string labelHallSensorType {
            get {
                return ResourceManager.GetString("labelHallSensorType", resourceCulture);
            }
        }

        public static string labelHalt {
            get {
                return ResourceManager.GetString("labelHalt", resourceCulture);
            }
        }
        
        public static string labelHardwareRelease {
            get {
                return ResourceManager.GetString("labelHardwareRelease", resourceCulture);
            }
        }

        public static string labelHeatSinkTemperature {
            get {
                return ResourceManager.GetString("labelHeatSinkTemperature", resourceCulture);
            }
        }
        
        public static string labelHomeAcceleration {
            get {
                return ResourceManager.GetString("labelHomeAcceleration", resourceCulture);
            }
        }
        
        public static string labelHomeOffset {
            get {
                return ResourceManager.GetString("labelHomeOffset", resourceCulture);
            }
        }
        
        public static string labelHomePosition {
            get {
                return ResourceManager.GetString("labelHomePosition", resourceCulture);
            }
        }

        /// <summary>
        /// labelHomingCompleted, labelHomingDisabled and labelHomingOnGoing are separate texts;
        /// these getters read no homing state, so which one applies is chosen by the caller.
        /// </summary>
        public static string labelHomingCompleted {
            get {
                return ResourceManager.GetString("labelHomingCompleted", resourceCulture);
            }
        }
        
        public static string labelHomingDisabled {
            get {
                return ResourceManager.GetString("labelHomingDisabled", resourceCulture);
            }
        }
        
        public static string labelHomingLinearCurrentLimit {
            get {
                return ResourceManager.GetString("labelHomingLinearCurrentLimit", resourceCulture);
            }
        }
        
        public static string labelHomingLinearSpeed {
            get {
                return ResourceManager.GetString("labelHomingLinearSpeed", resourceCulture);
            }
        }
        
        public static string labelHomingMethod {
            get {
                return ResourceManager.GetString("labelHomingMethod", resourceCulture);
            }
        }
        
        public static string labelHomingOnGoing {
            get {
                return ResourceManager.GetString("labelHomingOnGoing", resourceCulture);
            }
        }
        
        public static string labelHomingParameters {
            get {
                return ResourceManager.GetString("labelHomingParameters", resourceCulture);
            }
        }

        public static string labelHomingStatus {
            get {
                return ResourceManager.GetString("labelHomingStatus", resourceCulture);
            }
        }
        
        public static string labelHWConfiguration {
            get {
                return ResourceManager.GetString("labelHWConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        /// A read of UIStrings.labelHz becomes GetString("labelHz", resourceCulture); under two
        /// different resourceCulture values the same read can return two different texts.
        /// </summary>
        public static string labelHz {
            get {
                return ResourceManager.GetString("labelHz", resourceCulture);
            }
        }
        
        /// <summary>
        /// The digit in I2T is part of the key, as with every other name containing digits.
        /// </summary>
        public static string labelI2TProtection {
            get {
                return ResourceManager.GetString("labelI2TProtection", resourceCulture);
            }
        }

        /// <summary>
        /// Last member: like each getter above, it returns GetString's result for its own name and
        /// resourceCulture, unchanged and uncached; adding a member means a new get-only property
        /// plus a resource entry under the same name.
        /// </summary>
        public static string labelIdentificationParameters {
            get {
                return ResourceManager.GetString("labelIdentificationParameters", resourceCulture);
            }
        }
    }
}
