/*
 * Keeps two parallel sets of conversion factors for a drive axis, suffixed _trdVel and _trdPos,
 * and uses them to translate drive object-dictionary values between raw drive units (increments,
 * rpm, rad/s) and the units the user selected. Unit, resolution, revolution and Feed setters store
 * the choice, usually write it through UpdateObjectDictionary, and then cascade: position factors
 * are recomputed, and that re-runs the velocity and acceleration unit setters, which recompute
 * their own factors and refresh the unit labels. The _trdVel velocity and acceleration setters
 * also re-read the dependent drive parameters through the SDO handler. The _itf members and the
 * conversion-factor methods pick the _trdPos set only when IsVelocityAndPositionFeedbackDifferent
 * and UnitsForPositionFbAvailable are both true. Parameter setters scale user input by the current
 * factor and download it, while the OnValueUpdated handlers read the entry back and convert it for
 * display.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xceed.Wpf.Toolkit;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.Model;
using Valrolor.IO.CANopen;

namespace Valrolor.DriveManager.ViewModel.UnitConversion
{
    /// <summary>
    /// view model holding the unit conversion factors of a drive axis
    /// </summary>
    public class FactorGroup : AbstractViewModel
    {
        #region Constants and Variables

        #region constant feed

        /// <summary>
        /// Raw increment count that scales every factor formula. The velocity and acceleration
        /// formulas treat it as increments per motor revolution, because 2π/Feed turns incs/s into
        /// rad/s and 60/Feed turns incs/s into rpm. A value of zero makes those divisions give
        /// infinity on one side of each pair and zero on the other.
        /// </summary>
        private uint feed = 2097152;

        #endregion

        #region resolution/motorRevolutions

        /// <summary>
        /// Together these defaults form the ratio positionResolution / motorRevolutions, which
        /// every position factor and every pos_s or pos_s2 factor divides by. With these defaults
        /// and the default Feed the ratio equals Feed, so user units and increments map one to one
        /// until the setters assign other values.
        /// </summary>
        private float positionResolution_trdVel = 2097152f;
        private float positionResolution_trdPos = 2097152f;
        /// <summary>
        /// A revolutions value of zero turns the float ratio into infinity. The User2Incs factors
        /// then become zero and the Incs2User factors become infinity.
        /// </summary>
        private float motorRevolutions_trdVel = 1f;
        private float motorRevolutions_trdPos = 1f;

        #endregion

        #region CAN variables

        /// <summary>
        /// the CAN handler
        /// </summary>
        private SDOhandler sdoHandler;

        #endregion

        /// <summary>
        /// Set in the constructor only when the drvtrdunit2 objects exist. Together with
        /// isVelocityAndPositionFeedbackDifferent, it decides whether the _itf members and the
        /// conversion-factor lookups use the _trdPos set.
        /// </summary>
        private bool unitsForPositionFbAvailable;
        /// <summary>
        /// Records that RefreshContent or ReloadViewSync cleared writeEnabled, so the flag is set
        /// again only when it was on when the method started.
        /// </summary>
        private bool restore;

        /// <summary>
        /// Combined with unitsForPositionFbAvailable by logical AND in every _itf getter and in the
        /// active-set cases of both conversion-factor switches.
        /// </summary>
        private bool isVelocityAndPositionFeedbackDifferent;
        /// <summary>
        /// When true, the _trdPos factor methods multiply Feed by auxFactor, and the _trdPos
        /// velocity and acceleration setters force pos_s and pos_s2 whatever value they are given.
        /// </summary>
        private bool isPositionFeedbackAux;

        #region position 

        #region angle position

        #region trdVel

        /// <summary>
        /// position unit
        /// </summary>
        private PositionUnitsEnum positionUnits_trdVel;

        /// <summary>
        /// Increments per user position unit on the velocity-feedback set: Feed divided by the
        /// resolution ratio. The next field holds its reciprocal, and both are written only by
        /// ReloadPositionFactors_trdVel.
        /// </summary>
        private double positionUser2Incs_trdVel;
        private double positionIncs2User_trdVel;
        /// <summary>
        /// Increments per degree, Feed / 360. For Feed 2097152 this is about 5825.42, whatever the
        /// resolution or unit.
        /// </summary>
        private double positionDeg2Incs_trdVel;

        #endregion

        #region trdPos

        /// <summary>
        /// position unit
        /// </summary>
        private PositionUnitsEnum positionUnits_trdPos;

        /// <summary>
        /// Same meaning as the _trdVel trio, except that Feed is multiplied by auxFactor first when
        /// position feedback is aux.
        /// </summary>
        private double positionUser2Incs_trdPos;
        private double positionIncs2User_trdPos;
        private double positionDeg2Incs_trdPos;

        #endregion

        #endregion

        #region linear position

        #region trdPos

        /// <summary>
        /// Multiplier applied to Feed in all _trdPos formulas while IsPositionFeedbackAux is true.
        /// The _trdVel formulas never use it.
        /// </summary>
        private const double auxFactor = 0.042724609375;

        #endregion

        #endregion

        #endregion

        #region velocity

        #region angle velocity

        #region trdVel

        /// <summary>
        /// velocity unit
        /// </summary>
        private VelocityUnitsEnum velocityUnits_trdVel;

        /// <summary>
        /// Each pair holds a factor and its reciprocal. User2X multiplies a value in the selected
        /// velocity unit to give X, and X2User converts X back into the selected unit. The pair
        /// that matches the selected unit is 1, except under pos_s, where all three pairs depend on
        /// the resolution ratio.
        /// </summary>
        private double velocityUser2Rads_trdVel;
        private double velocityRads2User_trdVel;
        private double velocityUser2Rpm_trdVel;
        private double velocityRpm2User_trdVel;
        private double velocityUser2Incs_trdVel;
        private double velocityIncs2User_trdVel;

        #endregion

        #region trdPos

        /// <summary>
        /// velocity unit
        /// </summary>
        private VelocityUnitsEnum velocityUnits_trdPos;

        /// <summary>
        /// Same layout as the _trdVel velocity pairs. Feed is multiplied by auxFactor wherever
        /// increments enter a formula while position feedback is aux.
        /// </summary>
        private double velocityUser2Rads_trdPos;
        private double velocityRads2User_trdPos;
        private double velocityUser2Rpm_trdPos;
        private double velocityRpm2User_trdPos;
        private double velocityUser2Incs_trdPos;
        private double velocityIncs2User_trdPos;

        #endregion

        #endregion

        #endregion

        #region acceleration

        #region angle acceleration

        #region trdVel

        /// <summary>
        /// acceleration unit
        /// </summary>
        private AccelerationUnitsEnum accelerationUnits_trdVel;

        /// <summary>
        /// The acceleration pairs follow the velocity pairs per second. rad/s² and rpm/s convert
        /// through π/30 and 30/π, and increments enter through Feed or the resolution ratio.
        /// </summary>
        private double accelerationUser2Rads_trdVel;
        private double accelerationRads2User_trdVel;
        private double accelerationUser2Rpm_trdVel;
        private double accelerationRpm2User_trdVel;
        private double accelerationUser2Incs_trdVel;
        private double accelerationIncs2User_trdVel;

        #endregion

        #region trdPos

        /// <summary>
        /// acceleration unit
        /// </summary>
        private AccelerationUnitsEnum accelerationUnits_trdPos;

        /// <summary>
        /// Same as the _trdVel acceleration pairs, with Feed multiplied by auxFactor wherever
        /// increments appear while feedback is aux.
        /// </summary>
        private double accelerationUser2Rads_trdPos;
        private double accelerationRads2User_trdPos;
        private double accelerationUser2Rpm_trdPos;
        private double accelerationRpm2User_trdPos;
        private double accelerationUser2Incs_trdPos;
        private double accelerationIncs2User_trdPos;

        #endregion

        #endregion

        #endregion

        #region homing velocity

        /// <summary>
        /// entry for the homing velocity parameter
        /// </summary>
        private ODEntry homingVelocityEntry;

        /// <summary>
        /// homing velocity
        /// </summary>
        private double homingVelocity;

        #endregion

        #region function function

        /// <summary>
        /// entry for the function offset parameter
        /// </summary>
        private ODEntry functionOffsetEntry;
        /// <summary>
        /// function velocity offset in rpm
        /// </summary>
        private double functionOffset;
        /// <summary>
        /// Current-mode view of the same fcnofs raw value. It is read as raw / √2 rounded to a
        /// whole number and written back as value × √2 truncated.
        /// </summary>
        private double functionOffsetCurr;

        /// <summary>
        /// entry for the function magnitude parameter
        /// </summary>
        private ODEntry functionMagnitudeEntry;
        /// <summary>
        /// function velocity magnitude in rpm
        /// </summary>
        private double functionMagnitude;
        /// <summary>
        /// Current-mode view of the raw fcnmag value, converted with the same √2 rule as the
        /// offset.
        /// </summary>
        private double functionMagnitudeCurr;

        /// <summary>
        /// entry for the function speed 1 parameter
        /// </summary>
        private ODEntry functionSpeed1Entry;
        /// <summary>
        /// entry for the function speed 2 parameter
        /// </summary>
        private ODEntry functionSpeed2Entry;
        /// <summary>
        /// function speed 1
        /// </summary>
        private double functionSpeed1;
        /// <summary>
        /// function speed 2
        /// </summary>
        private double functionSpeed2;

        /// <summary>
        /// entry for the function acceleration parameter
        /// </summary>
        private ODEntry functionAccelerationEntry;
        /// <summary>
        /// entry for the function deceleration parameter
        /// </summary>
        private ODEntry functionDecelerationEntry;
        /// <summary>
        /// function acceleration
        /// </summary>
        private double functionAcceleration;
        /// <summary>
        /// function deceleration
        /// </summary>
        private double functionDeceleration;

        #endregion

        #region max acceleration

        /// <summary>
        /// entry for the maximum acceleration parameter
        /// </summary>
        private ODEntry maximumAccelerationEntry;
        /// <summary>
        /// maximum acceleration
        /// </summary>
        private double maxAcceleration;

        #endregion

        #region deceleration

        /// <summary>
        /// entry for the profile deceleration
        /// </summary>
        private ODEntry profileDecelerationEntry;
        /// <summary>
        /// deceleration
        /// </summary>
        private double deceleration;

        #endregion

        #region max velocity

        /// <summary>
        /// entry for the maximum velocity parameter
        /// </summary>
        private ODEntry maximumVelocityEntry;
        /// <summary>
        /// maximum velocity
        /// </summary>
        private double maxVelocity;

        #endregion

        #region min velocity

        /// <summary>
        /// entry for the minimum velocity parameter
        /// </summary>
        private ODEntry minimumVelocityEntry;
        /// <summary>
        /// minimum velocity
        /// </summary>
        private double minVelocity;

        #endregion

        #region BindingLists

        /// <summary>
        /// list to show as labels above the velocity text boxes.
        /// </summary>
        private BindingList<VelocityElement> velocityLabelsList_trdVel;
        /// <summary>
        /// Holds the same four entries as the velocity-feedback list. Its fourth item, at index 3,
        /// is relabelled from the _trdPos position unit unless feedback is aux.
        /// </summary>
        private BindingList<VelocityElement> velocityLabelsList_trdPos;
        /// <summary>
        /// Single pos_s entry, matching the unit that the _trdPos velocity setter forces while
        /// feedback is aux. UpdatePositionLabels_trdPos relabels its index 0.
        /// </summary>
        private BindingList<VelocityElement> velocityFromAuxLabelsList;

        /// <summary>
        /// list to show as labels above the acceleration text boxes.
        /// </summary>
        private BindingList<AccelerationElement> accelerationLabelsList_trdVel;
        /// <summary>
        /// Position-feedback acceleration list. Its index 3 entry, pos_s2, is relabelled from the
        /// _trdPos position unit.
        /// </summary>
        private BindingList<AccelerationElement> accelerationLabelsList_trdPos;
        /// <summary>
        /// Single pos_s2 entry, matching the unit that the _trdPos acceleration setter forces while
        /// feedback is aux.
        /// </summary>
        private BindingList<AccelerationElement> accelerationFromAuxLabelsList;

        #endregion

        #region labels

        /// <summary>
        /// The unit for position as string.
        /// </summary>
        private string positionUnitsLabel_trdVel = null;
        /// <summary>
        /// The unit for velocity as string.
        /// </summary>
        private string velocityUnitsLabel_trdVel = null;
        /// <summary>
        /// The unit for acceleration as string.
        /// </summary>
        private string accelerationUnitsLabel_trdVel = null;

        /// <summary>
        /// Unit strings for the position-feedback set. They stay null until
        /// UpdatePositionLabels_trdPos first runs, and the pos_s and pos_s2 label builders call
        /// that method when they find null.
        /// </summary>
        private string positionUnitsLabel_trdPos = null;
        private string velocityUnitsLabel_trdPos = null;
        private string accelerationUnitsLabel_trdPos = null;

        #endregion

        #endregion Constants and Variables

        #region Constructors

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="axis">The drive axis that holds all configuration information.</param>
        public FactorGroup(DriveAxis axis) : base(axis)
        {
            // Captured once. Every parameter setter and the current-mode setters download through
            // this handler.
            this.sdoHandler = axis.Handler;

            // The unit and scaling properties are paired with drive objects only when the
            // inherited version flag tested here is false.
            if (!IsWindGridVersion)
            {
                // Each call pairs a property of this class, by string, with a drive object name.
                // The setters pass the same property-name strings to UpdateObjectDictionary, so
                // renaming a property means changing both literals.
                this.AddProperty("PositionUnits_trdVel", "drvtrdunit[0]");
                this.AddProperty("VelocityUnits_trdVel", "drvtrdunit[1]");
                this.AddProperty("AccelerationUnits_trdVel", "drvtrdunit[2]");
                this.AddProperty("PositionResolution_trdVel", "positionRevs");
                this.AddProperty("MotorRevolutions_trdVel", "motorRevs");
                this.AddProperty("Feed", "feed");
                // The second unit set is registered only if the dictionary contains
                // drvtrdunit2[0]. Its presence is also what turns on UnitsForPositionFbAvailable
                // and with it the _trdPos selections.
                if (axis.OD.findObject("drvtrdunit2[0]") != null)
                {
                    this.AddProperty("PositionUnits_trdPos", "drvtrdunit2[0]");
                    this.AddProperty("VelocityUnits_trdPos", "drvtrdunit2[1]");
                    this.AddProperty("AccelerationUnits_trdPos", "drvtrdunit2[2]");
                    this.AddProperty("PositionResolution_trdPos", "positionRevs2");
                    this.AddProperty("MotorRevolutions_trdPos", "motorRevs2");
                    // Assigned through the property rather than the field, so its change
                    // notifications are raised, including the two helper names.
                    UnitsForPositionFbAvailable = true;
                }
            }

            #region get mandatory objects

            // Lookups may return null; the subscriptions below test each entry first.
            // ReloadHomingVelocity returns on a null entry and the velocity-limit reloads test for
            // maximumVelocity, while the function, deceleration and maximum-acceleration reloads
            // expect their entries to exist.
            this.functionSpeed1Entry = axis.OD.findObject("fcnvel1");
            this.functionSpeed2Entry = axis.OD.findObject("fcnvel2");
            this.functionAccelerationEntry = axis.OD.findObject("fcnacc");
            this.functionDecelerationEntry = axis.OD.findObject("fcndec");
            this.functionOffsetEntry = axis.OD.findObject("fcnofs");
            this.functionMagnitudeEntry = axis.OD.findObject("fcnmag");

            this.profileDecelerationEntry = axis.OD.findObject("profileDeceleration");
            this.maximumAccelerationEntry = axis.OD.findObject("maximumAcceleration");
            
            //not incl. in platform version
            if (axis.OD.findObject("maximumVelocity")!=null)
            {
                // Both velocity-limit entries are fetched only when maximumVelocity exists. The
                // two velocity-limit reloads repeat that same test before reading either entry.
                this.maximumVelocityEntry = axis.OD.findObject("maximumVelocity");
                this.minimumVelocityEntry = axis.OD.findObject("minimumVelocity");
            }
            // Homing velocity entry. ReloadHomingVelocity returns early when this is null.
            this.homingVelocityEntry = axis.OD.findObject("lm_homing_linear_speed");

            // Each subscription makes a value update of the entry re-run the matching reload, so
            // the displayed user-unit value follows the drive value. The null tests skip entries
            // that the dictionary lacks.
            if (profileDecelerationEntry != null) profileDecelerationEntry.OnValueUpdated += new ODEntry.ChangedEventHandler(profileDeceleration_OnValueUpdated);
            if (maximumAccelerationEntry != null) maximumAccelerationEntry.OnValueUpdated += new ODEntry.ChangedEventHandler(maximumAcceleration_OnValueUpdated);
            if (functionMagnitudeEntry != null) this.functionMagnitudeEntry.OnValueUpdated += new ODEntry.ChangedEventHandler(functionMagnitude_OnValueUpdated);
            if (functionOffsetEntry != null) this.functionOffsetEntry.OnValueUpdated += new ODEntry.ChangedEventHandler(functionOffset_OnValueUpdated);
            // Both speed entries share one handler that reloads both values, so an update of
            // either refreshes FunctionSpeed1 and FunctionSpeed2 together.
            if (functionSpeed1Entry != null) this.functionSpeed1Entry.OnValueUpdated += new ODEntry.ChangedEventHandler(functionSpeedEntry_OnValueUpdated);
            if (functionSpeed2Entry != null) this.functionSpeed2Entry.OnValueUpdated += new ODEntry.ChangedEventHandler(functionSpeedEntry_OnValueUpdated);
            // Acceleration and deceleration share one handler that reloads both, just as the two
            // speeds do.
            if (functionAccelerationEntry != null) this.functionAccelerationEntry.OnValueUpdated += new ODEntry.ChangedEventHandler(functionAccelerationEntry_OnValueUpdated);
            if (functionDecelerationEntry != null) this.functionDecelerationEntry.OnValueUpdated += new ODEntry.ChangedEventHandler(functionAccelerationEntry_OnValueUpdated);
            if (maximumVelocityEntry != null) maximumVelocityEntry.OnValueUpdated += new ODEntry.ChangedEventHandler(maximumVelocity_OnValueUpdated);
            if (minimumVelocityEntry != null) minimumVelocityEntry.OnValueUpdated += new ODEntry.ChangedEventHandler(minimumVelocity_OnValueUpdated);
            if (homingVelocityEntry != null) homingVelocityEntry.OnValueUpdated += new ODEntry.ChangedEventHandler(homingVelocity_OnValueUpdated);

			#endregion

            #region fill binding lists

            //velocityLabelsList_trdVel
            velocityLabelsList_trdVel = new BindingList<VelocityElement>();
            // Insertion order matters: the label updaters address the pos_s element as index 3, so
            // the posunit entry must stay the fourth Add.
            velocityLabelsList_trdVel.Add(new VelocityElement() { Display = "rad/sec", Item = Model.VelocityUnitsEnum.rad_s });
            velocityLabelsList_trdVel.Add(new VelocityElement() { Display = "rpm", Item = Model.VelocityUnitsEnum.rpm });
            velocityLabelsList_trdVel.Add(new VelocityElement() { Display = "incs/sec", Item = Model.VelocityUnitsEnum.incs_s });
            velocityLabelsList_trdVel.Add(new VelocityElement() { Display = "posunit/sec", Item = Model.VelocityUnitsEnum.pos_s });

            velocityLabelsList_trdPos = new BindingList<VelocityElement>();
            velocityLabelsList_trdPos.Add(new VelocityElement() { Display = "rad/sec", Item = Model.VelocityUnitsEnum.rad_s });
            velocityLabelsList_trdPos.Add(new VelocityElement() { Display = "rpm", Item = Model.VelocityUnitsEnum.rpm });
            velocityLabelsList_trdPos.Add(new VelocityElement() { Display = "incs/sec", Item = Model.VelocityUnitsEnum.incs_s });
            velocityLabelsList_trdPos.Add(new VelocityElement() { Display = "posunit/sec", Item = Model.VelocityUnitsEnum.pos_s });

            // Aux list with a single element. UpdatePositionLabels_trdPos relabels it at index 0
            // while feedback is aux.
            velocityFromAuxLabelsList = new BindingList<VelocityElement>();
            velocityFromAuxLabelsList.Add(new VelocityElement() { Display = "posunit/sec", Item = Model.VelocityUnitsEnum.pos_s });

            //accelerationLabelsList_trdVel
            accelerationLabelsList_trdVel = new BindingList<AccelerationElement>();
            // As with the velocity list, the posunit entry must stay at index 3, because
            // UpdatePositionLabels_trdVel rewrites that position.
            accelerationLabelsList_trdVel.Add(new AccelerationElement() { Display = "rad/sec²", Item = Model.AccelerationUnitsEnum.rad_s2 });
            accelerationLabelsList_trdVel.Add(new AccelerationElement() { Display = "rpm/sec", Item = Model.AccelerationUnitsEnum.rpm_s });
            accelerationLabelsList_trdVel.Add(new AccelerationElement() { Display = "incs/sec²", Item = Model.AccelerationUnitsEnum.incs_s2 });
            accelerationLabelsList_trdVel.Add(new AccelerationElement() { Display = "posunit/sec²", Item = Model.AccelerationUnitsEnum.pos_s2 });

            accelerationLabelsList_trdPos = new BindingList<AccelerationElement>();
            accelerationLabelsList_trdPos.Add(new AccelerationElement() { Display = "rad/sec²", Item = Model.AccelerationUnitsEnum.rad_s2 });
            accelerationLabelsList_trdPos.Add(new AccelerationElement() { Display = "rpm/sec", Item = Model.AccelerationUnitsEnum.rpm_s });
            accelerationLabelsList_trdPos.Add(new AccelerationElement() { Display = "incs/sec²", Item = Model.AccelerationUnitsEnum.incs_s2 });
            accelerationLabelsList_trdPos.Add(new AccelerationElement() { Display = "posunit/sec²", Item = Model.AccelerationUnitsEnum.pos_s2 });

            accelerationFromAuxLabelsList = new BindingList<AccelerationElement>();
            // Single pos_s2 element. Its Display is rewritten at index 0 when feedback is aux.
            accelerationFromAuxLabelsList.Add(new AccelerationElement() { Display = "posunit/sec²", Item = Model.AccelerationUnitsEnum.pos_s2 });

			#endregion
        }

        #endregion Constructors

        #region auxBool

        /// <summary>
        /// gets or sets the bool if motor feedback is on and has a feedback with units that can be changed
        /// </summary>
        public bool UnitsForPositionFbAvailable
        {
            get { return unitsForPositionFbAvailable; }
            set
            {
                unitsForPositionFbAvailable = value;
                this.OnPropertyChanged("UnitsForPositionFbAvailable");
                //needed for xaml, to have a possibility to activate ('&&' etc. not possible and I don't want to add an helper)
                this.OnPropertyChanged("PosFbIsAvailabelAndIsAux");
                this.OnPropertyChanged("PosFbIsAvailabelAndIsNotAux");
            }
        }

        #endregion auxBool

        #region ViewModel update methodes

        /// <summary>
        /// After the base refresh, recomputes only the _trdVel acceleration, position and velocity
        /// factors. ReloadPositionFactors_trdVel reassigns both _trdVel unit properties, so their
        /// setters run and re-read the dependent drive parameters.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();

            //workaround: writeEnabled is switched off while the factors are reloaded and restored afterwards
            if (writeEnabled)
            {
                // Cleared before the reloads because they re-enter unit setters that call
                // UpdateObjectDictionary. The restore field remembers that the flag has to be set
                // again.
                writeEnabled = false;
                restore = true;
            }

            ReloadAccelerationFactors_trdVel();
            ReloadPositionFactors_trdVel();
            ReloadVelocityFactors_trdVel();

            // Restores the flag only if this method cleared it, so a writeEnabled that was false
            // on entry stays false.
            if (restore)
            {
                restore = false;
                writeEnabled = true;
            }
        }

        /// <summary>
        /// Same sequence as RefreshContent, run after the base class's synchronous reload.
        /// </summary>
        public override void ReloadViewSync()
        {
            base.ReloadViewSync();

            //workaround: writeEnabled is switched off while the factors are reloaded and restored afterwards
            if (writeEnabled)
            {
                writeEnabled = false;
                restore = true;
            }

            ReloadAccelerationFactors_trdVel();
            ReloadPositionFactors_trdVel();
            ReloadVelocityFactors_trdVel();

            if (restore)
            {
                restore = false;
                writeEnabled = true;
            }
        }

        #endregion

        #region IsVelocityAndPositionFeedbackDifferent

        /// <summary>
        /// gets or sets the bool that indicates if velocity and position feedback have the same unit (true) or different units (false)
        /// </summary>
        public bool IsVelocityAndPositionFeedbackDifferent
        {
            get { return isVelocityAndPositionFeedbackDifferent; }
            set
            {
                isVelocityAndPositionFeedbackDifferent = value;
                this.OnPropertyChanged("IsVelocityAndPositionFeedbackDifferent");
            }
        }

        #endregion IsVelocityAndPositionFeedbackDifferent

        #region IsPositionFeedbackAux

        /// <summary>
        /// gets or sets the bool that indicates if position feedback is aux
        /// </summary>
        public bool IsPositionFeedbackAux
        {
            get { return isPositionFeedbackAux; }
            set
            {                              
                isPositionFeedbackAux = value;
                this.OnPropertyChanged("IsPositionFeedbackAux");
            }
        }

        #endregion IsPositionFeedbackAux

        #region PositionUnits_intf

        /// <summary>
        /// Position unit of the active set: the _trdPos unit only when the feedback units differ
        /// and the second set exists, otherwise the _trdVel unit. Every _itf member uses this same
        /// selection.
        /// </summary>
        public PositionUnitsEnum PositionUnits_itf
        {
            get 
            {
                if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                {//different
                    //only motor feedback available
                    return positionUnits_trdPos;
                }
                else
                {
                    return positionUnits_trdVel;
                }
            }
        }

        #endregion PositionUnits_intf

        #region PositionUnits_trdVel

        /// <summary>
        /// gets or sets the position unit
        /// </summary>
        public PositionUnitsEnum PositionUnits_trdVel
        {
            get
            {
                return positionUnits_trdVel;
            }
            // Order: store the value, write it to the drive object unless PUMP_DS, notify,
            // recompute the position factors, then rebuild the position label and the posunit list
            // texts. Recomputing the position factors also re-runs the velocity and acceleration
            // unit setters and their drive reloads.
            set
            {
                positionUnits_trdVel = value;
                // PUMP_DS skips only the drive write. The field, the notification, the factor
                // reload and the labels still update.
                if (Axis.SWVersion.Configuration != SoftwareConfiguration.PUMP_DS)
                {
                    //not needed since there is no velocity feedback on PUMP_DS
                    UpdateObjectDictionary("PositionUnits_trdVel", value);
                }
                this.OnPropertyChanged("PositionUnits_trdVel");
                ReloadPositionFactors_trdVel();
                this.UpdatePositionLabels_trdVel();
            } 
        }

        #endregion PositionUnits_trdVel

        #region PositionUnits_trdPos

        /// <summary>
        /// gets or sets the position unit
        /// </summary>
        public PositionUnitsEnum PositionUnits_trdPos
        {
            get
            {
                return positionUnits_trdPos;
            }
            set
            {
                // Stored first because the PositionResolution_trdPos and MotorRevolutions_trdPos
                // setters below read positionUnits_trdPos to decide whether to force 1.
                positionUnits_trdPos = value;
                //if position feedback is aux, the only unit possible is volt
                //to ensure this is set, the resolution and revolutions are also set to one
                if (IsPositionFeedbackAux && positionUnits_trdPos == PositionUnitsEnum.Volt)
                {
                    // Both go through their property setters, so each one writes its own drive
                    // object and recomputes the _trdPos factors before the unit itself is written.
                    PositionResolution_trdPos = 1;
                    MotorRevolutions_trdPos = 1;
                }
                UpdateObjectDictionary("PositionUnits_trdPos", value);
                this.OnPropertyChanged("PositionUnits_trdPos");
                // Recomputing the position factors also reassigns the _trdPos velocity and
                // acceleration units. With aux feedback the aux rule turns those into pos_s and
                // pos_s2.
                ReloadPositionFactors_trdPos();
                this.UpdatePositionLabels_trdPos();
            }
        }

        #endregion PositionUnits_trdPos

        #region VelocityUnits_intf

        /// <summary>
        /// Velocity unit of the active set, chosen by the same AND of both flags as
        /// PositionUnits_itf.
        /// </summary>
        public VelocityUnitsEnum VelocityUnits_itf
        {
            get
            {
                if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                {//different
                    //only motor feedback available
                    return velocityUnits_trdPos;
                }
                else
                {
                    return velocityUnits_trdVel;
                }
            }
        }

        #endregion VelocityUnits_intf

        #region VelocityUnits_trdVel

        /// <summary>
        /// gets or sets the velocity unit
        /// </summary>
        public VelocityUnitsEnum VelocityUnits_trdVel
        {
            get
            {
                return velocityUnits_trdVel;
            }
            set
            {
                // Stored before the drive write and the reloads, because each reload reads the
                // field to pick its conversion branch.
                velocityUnits_trdVel = value;
                if (Axis.SWVersion.Configuration != SoftwareConfiguration.PUMP_DS)
                {
                    //not needed since there is no velocity feedback on PUMP_DS
                    UpdateObjectDictionary("VelocityUnits_trdVel", velocityUnits_trdVel);
                }
                this.OnPropertyChanged("VelocityUnits_trdVel");
                // Velocity factors must be recomputed before the reloads below, since each reload
                // converts its raw drive value with the new Rpm2User or Rads2User factor.
                ReloadVelocityFactors_trdVel();
                // Each reload only reads its entry and reconverts it, so the displayed numbers
                // switch units while the drive values stay as they were.
                ReloadFunctionMagnitude();
                ReloadFunctionOffset();
                ReloadFunctionSpeeds();
                ReloadMaximumVelocity();
                ReloadMinimumVelocity();
                this.UpdateVelocityLabels_trdVel();
                ReloadHomingVelocity();
            }
        }

        #endregion VelocityUnits_trdVel

        #region VelocityUnits_trdPos

        /// <summary>
        /// gets or sets the velocity unit
        /// </summary>
        public VelocityUnitsEnum VelocityUnits_trdPos
        {
            get
            {
                return velocityUnits_trdPos;
            }
            set
            {
                // With aux position feedback the incoming value is ignored and pos_s is forced.
                // The forced value is the one written and reported.
                if (IsPositionFeedbackAux)
                {
                    velocityUnits_trdPos = Model.VelocityUnitsEnum.pos_s;
                }
                else
                {
                    velocityUnits_trdPos = value;
                }
                UpdateObjectDictionary("VelocityUnits_trdPos", velocityUnits_trdPos);
                this.OnPropertyChanged("VelocityUnits_trdPos");
                ReloadVelocityFactors_trdPos();
                this.UpdateVelocityLabels_trdPos();
            }
        }

        #endregion VelocityUnits_trdPos

        #region AccelerationUnits_trdVel

        /// <summary>
        /// gets or sets the acceleration unit
        /// </summary>
        public AccelerationUnitsEnum AccelerationUnits_trdVel
        {
            get
            {
                return accelerationUnits_trdVel;
            }
            set
            {
                // Stored first, because ReloadAccelerationFactors_trdVel switches on this field.
                accelerationUnits_trdVel = value;
                if (Axis.SWVersion.Configuration != SoftwareConfiguration.PUMP_DS)
                {
                    //not needed since there is no velocity feedback on PUMP_DS
                    UpdateObjectDictionary("AccelerationUnits_trdVel", accelerationUnits_trdVel);
                }
                this.OnPropertyChanged("AccelerationUnits_trdVel");
                // Acceleration factors come first, then deceleration, maximum acceleration and the
                // function accelerations are reconverted from the drive using them.
                ReloadAccelerationFactors_trdVel();
                ReloadDeceleration();
                ReloadMaximumAcceleration();
                ReloadFunctionAccelerations();
                this.UpdateAccelerationLabels_trdVel();
            }
        }

        #endregion AccelerationUnits_trdVel

        #region AccelerationUnits_trdPos

        /// <summary>
        /// gets or sets the acceleration unit
        /// </summary>
        public AccelerationUnitsEnum AccelerationUnits_trdPos
        {
            get
            {
                return accelerationUnits_trdPos;
            }
            set
            {
                // With aux feedback the incoming value is ignored and pos_s2 is stored, written
                // and reported instead.
                if (IsPositionFeedbackAux)
                {
                    accelerationUnits_trdPos = Model.AccelerationUnitsEnum.pos_s2;                    
                }
                else
                {
                    accelerationUnits_trdPos = value;
                }
                UpdateObjectDictionary("AccelerationUnits_trdPos", accelerationUnits_trdPos);
                this.OnPropertyChanged("AccelerationUnits_trdPos");
                ReloadAccelerationFactors_trdPos();
                this.UpdateAccelerationLabels_trdPos();
            }
        }

        #endregion AccelerationUnits_trdPos

        #region generic conversion factor

        /// <summary>
        /// sets the conversion factor for the texbox if its defined
        /// </summary>
        /// <param name="entry">entry to set the conversion factor for</param>
        public void SetConversionFactor(ODEntry entry)
        {
            // Null entries are ignored. IDs not listed below leave the entry's existing
            // ConversionFactor untouched, whereas GetConversionFactor answers 1 for them.
            if (entry == null) return;

            switch (entry.ID)
            {
                #region velocities

                // These velocity entries always take the velocity-feedback factor, whichever set
                // is active; so do controlEffort and targetVelocity below.
                case "velSensorActualValue": entry.ConversionFactor = velocityIncs2User_trdVel; ; break;
                case "velocityError": entry.ConversionFactor = velocityIncs2User_trdVel; ; break;

                case "velocityDemandValue": entry.ConversionFactor = velocityIncs2User_trdVel; ; break;

                // Profile acceleration and deceleration follow the active set and use the
                // Incs2User factor. Example: with rpm_s on _trdVel and Feed 2097152, the factor is
                // 60/2097152, so a raw 2097152 becomes 60 rpm/s.
                case "profileAcceleration":
                case "profileDeceleration":
                    {
                        if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                        {//different
                            //only motor feedback available
                            entry.ConversionFactor = accelerationIncs2User_trdPos;
                        }
                        else
                        {
                            entry.ConversionFactor = accelerationIncs2User_trdVel;
                        }
                    }
                    break;

                // Actual velocity and profile velocity follow the active set. The other velocity
                // entries in this switch stay on _trdVel.
                case "velocityActualValue":
                case "profileVelocity":
                    {
                        if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                        {//different
                            //only motor feedback available
                            entry.ConversionFactor = velocityIncs2User_trdPos;
                        }
                        else
                        {
                            entry.ConversionFactor = velocityIncs2User_trdVel;
                        }
                    }
                    break;

                case "controlEffort": entry.ConversionFactor = velocityIncs2User_trdVel; ; break;

                case "targetVelocity": entry.ConversionFactor = velocityIncs2User_trdVel; ; break;

                #endregion

                #region positions

                // Position entries take PositionIncs2User_itf, which applies the same active-set
                // test that the acceleration and velocity cases spell out.
                case "positionDemandValue": entry.ConversionFactor = PositionIncs2User_itf; ; break;

                case "positionActualValue": entry.ConversionFactor = PositionIncs2User_itf; ; break;

                case "targetPosition": entry.ConversionFactor = PositionIncs2User_itf; ; break;

                case "follErrorActualValue": entry.ConversionFactor = PositionIncs2User_itf; ; break;

                    #endregion positions
            }
            return;
        }
        /// <summary>
        /// sets the default conversion factor for the texbox if its defined
        /// </summary>
        /// <param name="entry">entry to set the default conversion factor for</param>
        public void SetDefaultConversionFactor(ODEntry entry)
        {
            // Resets the factor of any non-null entry to 1, regardless of its ID, so that entry's
            // value passes through unscaled.
            if (entry == null) return;

            entry.ConversionFactor = 1;
            return;
        }

        #endregion generic conversion factor

        #region generic conversion factor

        #region GetConversionFactor

        /// <summary>
        /// Returns the factor that SetConversionFactor would assign, with the same mapping from ID
        /// to factor; the active-set test for positions is written out inline. Null entries and
        /// unlisted IDs give 1 instead of leaving anything unchanged.
        /// </summary>
        public double GetConversionFactor(ODEntry entry)
        {
            // The initial 0 never survives: the null branch, every case and the default all assign
            // a value.
            double factor = 0;

            if (entry == null) factor = 1;
            else
            {
                switch (entry.ID)
                {
                    #region velocities

                    case "velSensorActualValue": factor = velocityIncs2User_trdVel; ; break;
                    case "velocityError": factor = velocityIncs2User_trdVel; ; break;

                    case "velocityDemandValue": factor = velocityIncs2User_trdVel; ; break;

                    case "profileAcceleration":
                    case "profileDeceleration":
                        {
                            if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                            {//different
                                //only motor feedback available
                                factor = accelerationIncs2User_trdPos;
                            }
                            else
                            {
                                factor = accelerationIncs2User_trdVel;
                            }
                        }
                        break;

                    case "velocityActualValue":
                    case "profileVelocity":
                        {
                            if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                            {//different
                                //only motor feedback available
                                factor = velocityIncs2User_trdPos;
                            }
                            else
                            {
                                factor = velocityIncs2User_trdVel;
                            }
                        }
                        break;

                    case "controlEffort": factor = velocityIncs2User_trdVel; ; break;

                    case "targetVelocity": factor = velocityIncs2User_trdVel; ; break;

                    #endregion

                    #region positions

                    // Same choice as PositionIncs2User_itf, written out inline for each position
                    // ID.
                    case "positionDemandValue":
                        {
                            if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                            {//different
                                //only motor feedback available
                                factor = positionIncs2User_trdPos;
                            }
                            else
                            {
                                factor = positionIncs2User_trdVel;
                            }
                        }
                        break;

                    case "positionActualValue":
                        { 
                            if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                            {//different
                                //only motor feedback available
                                factor = positionIncs2User_trdPos;
                            }
                            else
                            {
                                factor = positionIncs2User_trdVel;
                            }
                        }
                        break;

                    case "targetPosition":
                        {
                            if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                            {//different
                                //only motor feedback available
                                factor = positionIncs2User_trdPos;
                            }
                            else
                            {
                                factor = positionIncs2User_trdVel;
                            }
                        }
                        break;

                    case "follErrorActualValue": 
                        {
                            if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                            {//different
                                //only motor feedback available
                                factor = positionIncs2User_trdPos;
                            }
                            else
                            {
                                factor = positionIncs2User_trdVel;
                            }
                        }
                        break;

                        #endregion positions

                    // Unknown IDs convert one to one, so callers can multiply by the result
                    // without checking the ID first.
                    default: factor = 1; break;
                }
            }
            return factor;
        }

        #endregion GetConversionFactor
        #endregion generic conversion factor

        #region PositionUser2Incs_itf

        /// <summary>
        /// Converts a user-unit position to increments for the active set by multiplication.
        /// Example: Feed 2097152, resolution 10 and revolutions 2 give 419430.4, so 2.5 units
        /// become 1048576 incs.
        /// </summary>
        public double PositionUser2Incs_itf
        {
            get
            {
                if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                {//different
                    //only motor feedback available
                    return positionUser2Incs_trdPos;
                }
                else
                {
                    return positionUser2Incs_trdVel;
                }
            }
        }

        #endregion PositionUser2Incs_itf
        #region PositionIncs2User_itf

        /// <summary>
        /// Reciprocal of PositionUser2Incs_itf for the same set. It turns raw increments into the
        /// selected position unit.
        /// </summary>
        public double PositionIncs2User_itf
        {
            get
            {
                if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                {//different
                    //only motor feedback available
                    return positionIncs2User_trdPos;
                }
                else
                {
                    return positionIncs2User_trdVel;
                }
            }
        }

        #endregion PositionIncs2User_itf

        #region PositionUnitsLabel_itf

        /// <summary>
        /// Both position-label setters raise PositionUnitsLabel_itf, so bindings to this getter
        /// refresh when either set's label changes.
        /// </summary>
        public string PositionUnitsLabel_itf
        {
            get
            {
                if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                {//different
                    //only motor feedback available
                    return positionUnitsLabel_trdPos;
                }
                else
                {
                    return positionUnitsLabel_trdVel;
                }
            }
        }

        #endregion PositionUnitsLabel_itf

        #region PositionDeg2Incs_itf

        /// <summary>
        /// Increments per degree for the active set. The _trdPos value includes auxFactor while
        /// feedback is aux.
        /// </summary>
        public double PositionDeg2Incs_itf
        {
            get
            {
                if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                {//different
                    //only motor feedback available
                    return positionDeg2Incs_trdPos;
                }
                else
                {
                    return positionDeg2Incs_trdVel;
                }
            }
        }

        #endregion PositionDeg2Incs_itf

        #region PositionUser2Incs_trdVel

        /// <summary>
        /// Read-only. The value changes only when ReloadPositionFactors_trdVel runs.
        /// </summary>
        public double PositionUser2Incs_trdVel
        {
            get { return positionUser2Incs_trdVel; }
        }

        #endregion PositionUser2Incs_trdVel

        #region PositionIncs2User_trdVel

        public double PositionIncs2User_trdVel
        {
            get { return positionIncs2User_trdVel; }
        }

        #endregion PositionIncs2User_trdVel

        #region PositionDeg2Incs_trdVel
        
        public double PositionDeg2Incs_trdVel
        {
            get { return positionDeg2Incs_trdVel; }
        }

        #endregion PositionDeg2Incs_trdVel

        #region PositionUser2Incs_trdPos

        /// <summary>
        /// Read-only. The value changes only when ReloadPositionFactors_trdPos runs, and it
        /// includes auxFactor while feedback is aux.
        /// </summary>
        public double PositionUser2Incs_trdPos
        {
            get { return positionUser2Incs_trdPos; }
        }

        #endregion PositionUser2Incs_trdPos

        #region PositionIncs2User_trdPos

        public double PositionIncs2User_trdPos
        {
            get { return positionIncs2User_trdPos; }
        }

        #endregion PositionIncs2User_trdPos

        #region PositionDeg2Incs_trdPos

        public double PositionDeg2Incs_trdPos
        {
            get { return positionDeg2Incs_trdPos; }
        }

        #endregion PositionDeg2Incs_trdPos

        #region Feed

        /// <summary>
        /// gets or sets the configured sensor feed
        /// </summary>
        public uint Feed
        {
            get { return feed; }
            // No drive write happens here. A change recomputes all six factor groups, velocity set
            // first. The position reloads already re-run the velocity and acceleration unit
            // setters, so those factors are computed more than once from the same inputs.
            set
            {
                feed = value;
                this.OnPropertyChanged("Feed");
                ReloadPositionFactors_trdVel();
                ReloadVelocityFactors_trdVel();
                ReloadAccelerationFactors_trdVel();
                ReloadPositionFactors_trdPos();
                ReloadVelocityFactors_trdPos();
                ReloadAccelerationFactors_trdPos();
            }
        }

        #endregion Feed

        #region PositionResolution_trdVel

        /// <summary>
        /// gets or sets the position resolution
        /// </summary>
        public float PositionResolution_trdVel
        {
            get { return positionResolution_trdVel; }
            // Writes the resolution to its drive object and recomputes the position factors. That
            // re-runs the _trdVel velocity and acceleration unit setters, so the pos_s and pos_s2
            // factors pick up the new ratio.
            set
            {
                positionResolution_trdVel = value;
                UpdateObjectDictionary("PositionResolution_trdVel", value);
                this.OnPropertyChanged("PositionResolution_trdVel");
                ReloadPositionFactors_trdVel();
            }
        }

        #endregion PositionResolution_trdVel

        #region PositionResolution_trdPos

        /// <summary>
        /// gets or sets the position resolution
        /// </summary>
        public float PositionResolution_trdPos
        {
            get { return positionResolution_trdPos; }
            set
            {
                //if position feedback is aux, the only unit possible is volt
                //to ensure this is set, the resolution and revolutions are also set to one
                if (IsPositionFeedbackAux && positionUnits_trdPos == PositionUnitsEnum.Volt)
                {
                    // The incoming value is discarded and 1 is stored and written. Together with
                    // the same rule on MotorRevolutions_trdPos, this keeps the ratio at 1 for
                    // Volt.
                    positionResolution_trdPos = 1;
                }
                else
                {
                    positionResolution_trdPos = value;
                }
                UpdateObjectDictionary("PositionResolution_trdPos", positionResolution_trdPos);
                this.OnPropertyChanged("PositionResolution_trdPos");
                ReloadPositionFactors_trdPos();
            }
        }

        #endregion PositionResolution_trdPos

        #region MotorRevolutions_trdVel

        /// <summary>
        /// gets or sets the number of motor revolutions
        /// </summary>
        public float MotorRevolutions_trdVel
        {
            get { return motorRevolutions_trdVel; }
            set
            {
                // Revolutions divide the resolution, so doubling them halves the ratio and doubles
                // every User2Incs factor. Example: resolution 10 with revolutions 1 gives 209715.2
                // incs per unit at Feed 2097152, and revolutions 2 gives 419430.4.
                motorRevolutions_trdVel = value;
                UpdateObjectDictionary("MotorRevolutions_trdVel", value);
                this.OnPropertyChanged("MotorRevolutions_trdVel");
                ReloadPositionFactors_trdVel();
            }
        }

        #endregion MotorRevolutions_trdVel

        #region MotorRevolutions_trdPos

        /// <summary>
        /// gets or sets the number of motor revolutions
        /// </summary>
        public float MotorRevolutions_trdPos
        {
            get { return motorRevolutions_trdPos; }
            set
            {
                //if position feedback is aux, the only unit possible is volt
                //to ensure this is set, the resolution and revolutions are also set to one
                if (IsPositionFeedbackAux && positionUnits_trdPos == PositionUnitsEnum.Volt)
                {
                    motorRevolutions_trdPos = 1;
                }
                else
                {
                    motorRevolutions_trdPos = value;
                }
                // The stored value, forced or not, is the one that reaches the drive object.
                UpdateObjectDictionary("MotorRevolutions_trdPos", motorRevolutions_trdPos);
                this.OnPropertyChanged("MotorRevolutions_trdPos");
                ReloadPositionFactors_trdPos();
            }
        }

        #endregion MotorRevolutions_trdPos

        #region methodes

        #region ReloadPositionFactors_trdVel

        /// <summary>
        /// reloads the position factors based on 'PositionUnits_trdVel', 'PositionResolution_trdVel' and 'MotorRevolutions_trdVel'
        /// </summary>
        public void ReloadPositionFactors_trdVel()
        {
            // No factor is computed for GRID_TROUGH_MASTER axes. If the axis has that type from
            // construction on, the factor fields keep their default of 0.
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }

            #region angle

            // Computed in float: Feed and the ratio are single precision, and the quotient is
            // widened to double only afterwards. Example: Feed 2097152, resolution 10 and
            // revolutions 2 give ratio 5, so about 419430.4 incs per unit and about 2.384e-6 units
            // per increment.
            positionUser2Incs_trdVel = (((float)Feed) / (positionResolution_trdVel / motorRevolutions_trdVel));
            positionIncs2User_trdVel = (((positionResolution_trdVel / motorRevolutions_trdVel) / (float)Feed));
            // Independent of resolution and unit: one Feed counts as 360 degrees.
            positionDeg2Incs_trdVel = ((double)Feed / 360.0);

            #endregion angle

            // Self-assignments that re-run the setters, so the velocity and acceleration factors,
            // the dependent drive values and the labels follow the new position scaling. Each
            // setter also writes its unit through UpdateObjectDictionary again, except on PUMP_DS.
            VelocityUnits_trdVel = velocityUnits_trdVel;
            AccelerationUnits_trdVel = accelerationUnits_trdVel;
        }

        #endregion ReloadPositionFactors_trdVel

        #region ReloadPositionFactors_trdPos

        /// <summary>
        /// reloads the position factors based on 'PositionUnits_trdPos', 'PositionResolution_trdPos' and 'MotorRevolutions_trdPos'
        /// </summary>
        public void ReloadPositionFactors_trdPos()
        {
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }

            // Stays 1 normally and becomes auxFactor with aux feedback. It scales Feed in all
            // three position factors below.
            double auxMultiplicator = 1;

            if (IsPositionFeedbackAux)
            {
                auxMultiplicator = auxFactor;
            }

            #region angle

            // Computed in double because Feed is cast to double first. Example with aux off, Feed
            // 2097152, resolution 1 and revolutions 1: 2097152 incs per unit; with aux on, the
            // numerator becomes Feed × auxFactor.
            positionUser2Incs_trdPos = (((double)Feed * auxMultiplicator) / (positionResolution_trdPos / motorRevolutions_trdPos));
            positionIncs2User_trdPos = (((positionResolution_trdPos / motorRevolutions_trdPos) / ((double)Feed * auxMultiplicator)));
            positionDeg2Incs_trdPos = ((double)Feed * auxMultiplicator) / 360.0;

            #endregion angle

            // Re-running these setters applies the aux rule, so with aux feedback both units
            // become pos_s and pos_s2 here.
            VelocityUnits_trdPos = velocityUnits_trdPos;
            AccelerationUnits_trdPos = accelerationUnits_trdPos;
        }

        #endregion ReloadPositionFactors_trdPos

        #region VelocityUser2Incs_itf

        /// <summary>
        /// Active-set factor for turning a user-unit velocity into raw increments per second.
        /// </summary>
        public double VelocityUser2Incs_itf
        {
            get
            {
                if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                {//different
                    //only motor feedback available
                    return velocityUser2Incs_trdPos;
                }
                else
                {
                    return velocityUser2Incs_trdVel;
                }
            }
        }

        #endregion VelocityUser2Incs_itf

        #region VelocityIncs2User_itf

        /// <summary>
        /// Active-set factor for turning raw increments per second into the selected velocity unit.
        /// </summary>
        public double VelocityIncs2User_itf
        {
            get
            {
                if (IsVelocityAndPositionFeedbackDifferent && UnitsForPositionFbAvailable)
                {//different
                    //only motor feedback available
                    return velocityIncs2User_trdPos;
                }
                else
                {
                    return velocityIncs2User_trdVel;
                }
            }
        }

        #endregion VelocityIncs2User_itf

        #region VelocityUser2Rads_trdVel

        /// <summary>
        /// Read-only views of the fields filled by ReloadVelocityFactors_trdVel. They keep their
        /// last computed values between reloads.
        /// </summary>
        public double VelocityUser2Rads_trdVel
        {
            get { return velocityUser2Rads_trdVel; }
        }

        #endregion VelocityUser2Rads_trdVel

        #region VelocityRads2User_trdVel

        public double VelocityRads2User_trdVel
        {
            get { return velocityRads2User_trdVel; }
        }

        #endregion VelocityRads2User_trdVel

        #region VelocityUser2Rpm_trdVel

        public double VelocityUser2Rpm_trdVel
        {
            get { return velocityUser2Rpm_trdVel; }
        }

        #endregion VelocityUser2Rpm_trdVel

        #region VelocityRpm2User_trdVel

        public double VelocityRpm2User_trdVel
        {
            get { return velocityRpm2User_trdVel; }
        }

        #endregion VelocityRpm2User_trdVel

        #region VelocityUser2Incs_trdVel

        public double VelocityUser2Incs_trdVel
        {
            get { return velocityUser2Incs_trdVel; }
        }

        #endregion VelocityUser2Incs_trdVel

        #region VelocityIncs2User_trdVel

        public double VelocityIncs2User_trdVel
        {
            get { return velocityIncs2User_trdVel; }
        }

        #endregion VelocityIncs2User_trdVel

        #region VelocityUser2Rads_trdPos

        public double VelocityUser2Rads_trdPos
        {
            get { return velocityUser2Rads_trdPos; }
        }

        #endregion VelocityUser2Rads_trdPos

        #region VelocityRads2User_trdPos

        public double VelocityRads2User_trdPos
        {
            get { return velocityRads2User_trdPos; }
        }

        #endregion VelocityRads2User_trdPos

        #region VelocityUser2Rpm_trdPos

        public double VelocityUser2Rpm_trdPos
        {
            get { return velocityUser2Rpm_trdPos; }
        }

        #endregion VelocityUser2Rpm_trdPos

        #region VelocityRpm2User_trdPos

        public double VelocityRpm2User_trdPos
        {
            get { return velocityRpm2User_trdPos; }
        }

        #endregion VelocityRpm2User_trdPos

        #region VelocityUser2Incs_trdPos

        public double VelocityUser2Incs_trdPos
        {
            get { return velocityUser2Incs_trdPos; }
        }

        #endregion VelocityUser2Incs_trdPos

        #region VelocityIncs2User_trdPos

        public double VelocityIncs2User_trdPos
        {
            get { return velocityIncs2User_trdPos; }
        }

        #endregion VelocityIncs2User_trdPos

        #region ReloadVelocityFactors_trdVel

        /// <summary>
        /// reloads the velocity factors based on 'PositionUnits_trdVel', 'PositionResolution_trdVel' and 'MotorRevolutions_trdVel'
        /// </summary>
        public void ReloadVelocityFactors_trdVel()
        {
            // The result depends on velocityUnits_trdVel and, for pos_s only, on the resolution
            // ratio. The position unit itself enters no formula.
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }

            // Every branch fills all six fields, so no factor from an earlier unit survives a
            // switch.
            switch (velocityUnits_trdVel)
            {
                #region angle

                case VelocityUnitsEnum.rad_s:
                    this.velocityRads2User_trdVel = this.velocityUser2Rads_trdVel = 1;
                    // With Feed 2097152, one revolution is 2097152 incs and also 2π rad, so 1
                    // incs/s equals 2π/2097152, about 2.996e-6 rad/s.
                    this.velocityIncs2User_trdVel = ((2 * Math.PI)
                        / Feed);
                    this.velocityUser2Incs_trdVel = Feed
                        / (2 * Math.PI);
                    // Converts rpm into rad/s: 60 rpm × π/30 gives 2π rad/s.
                    this.velocityRpm2User_trdVel = (Math.PI / 30.0);
                    this.velocityUser2Rpm_trdVel = (30 / Math.PI);
                    break;

                case VelocityUnitsEnum.rpm:
                    this.velocityRpm2User_trdVel = this.velocityUser2Rpm_trdVel = 1;
                    this.velocityRads2User_trdVel = (30 / Math.PI);
                    this.velocityUser2Rads_trdVel = (Math.PI / 30.0);
                    // Example: a raw 1048576 incs/s × 60/2097152 gives 30 rpm.
                    this.velocityIncs2User_trdVel = 60.0
                        / (Feed);
                    this.velocityUser2Incs_trdVel = Feed
                        / (60.0);
                    break;

                case VelocityUnitsEnum.incs_s:
                    // With increments as the user unit, the rad and rpm pairs carry the Feed
                    // scaling instead. Example: 60 rpm × 2097152/60 gives 2097152 incs/s.
                    this.velocityRads2User_trdVel = Feed
                        / (2 * Math.PI);
                    this.velocityUser2Rads_trdVel = ((2 * Math.PI)
                        / Feed);
                    this.velocityIncs2User_trdVel = this.velocityUser2Incs_trdVel = 1;
                    this.velocityRpm2User_trdVel = (Feed / 60.0);
                    this.velocityUser2Rpm_trdVel = (60.0 / Feed);
                    break;

                case VelocityUnitsEnum.pos_s:
                    // The resolution ratio takes Feed's place as user units per revolution.
                    // Example: with ratio 5, 1 rad/s gives about 0.796 units/s and 60 rpm gives 5
                    // units/s.
                    this.velocityRads2User_trdVel = ((positionResolution_trdVel / motorRevolutions_trdVel)
                        / (2 * Math.PI));
                    this.velocityUser2Rads_trdVel = ((2 * Math.PI)
                        / (positionResolution_trdVel / motorRevolutions_trdVel));
                    // Mixed precision: the ratio and (float)Feed are divided in single precision
                    // before the result is widened.
                    this.velocityIncs2User_trdVel = ((positionResolution_trdVel / motorRevolutions_trdVel)
                        / ((float)Feed));
                    this.velocityUser2Incs_trdVel = ((float)Feed
                        / (positionResolution_trdVel / motorRevolutions_trdVel));
                    this.velocityRpm2User_trdVel = ((positionResolution_trdVel / motorRevolutions_trdVel) / 60.0);
                    this.velocityUser2Rpm_trdVel = (60.0 / (positionResolution_trdVel / motorRevolutions_trdVel));
                    break;

                #endregion angle

                default:
                    // Any unit outside the four handled ones throws. The exception leaves the
                    // calling unit setter after the unit was already stored, written and notified.
                    throw new Exception("Invalid Velocity Unit");
            }
        }

        #endregion ReloadVelocityFactors_trdVel

        #region ReloadVelocityFactors_trdPos

        /// <summary>
        /// reloads the velocity factors based on 'PositionUnits_trdPos', 'PositionResolution_trdPos' and 'MotorRevolutions_trdPos'
        /// </summary>
        public void ReloadVelocityFactors_trdPos()
        {
            // Same branches as the _trdVel version, with Feed multiplied by auxFactor while
            // position feedback is aux.
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }

            // In the pos_s branch only the increments side is scaled: the rad and rpm pairs use
            // the plain ratio, while the incs pair uses Feed × auxMultiplicator.
            double auxMultiplicator = 1;

            if (IsPositionFeedbackAux)
            {
                auxMultiplicator = auxFactor;
            }

            switch (velocityUnits_trdPos)
            {
                #region angle

                case VelocityUnitsEnum.rad_s:
                    this.velocityRads2User_trdPos = this.velocityUser2Rads_trdPos = 1;
                    // Example with aux off and Feed 2097152: this equals the _trdVel value, about
                    // 2.996e-6 rad/s per increment per second.
                    this.velocityIncs2User_trdPos = ((2 * Math.PI)
                        / (Feed * auxMultiplicator));
                    this.velocityUser2Incs_trdPos = (Feed * auxMultiplicator)
                        / (2 * Math.PI);
                    this.velocityRpm2User_trdPos = (Math.PI / 30.0);
                    this.velocityUser2Rpm_trdPos = (30 / Math.PI);
                    break;

                case VelocityUnitsEnum.rpm:
                    this.velocityRpm2User_trdPos = this.velocityUser2Rpm_trdPos = 1;
                    this.velocityRads2User_trdPos = (30 / Math.PI);
                    this.velocityUser2Rads_trdPos = (Math.PI / 30.0);
                    this.velocityIncs2User_trdPos = 60.0
                        / (Feed * auxMultiplicator);
                    this.velocityUser2Incs_trdPos = (Feed * auxMultiplicator)
                        / (60.0);
                    break;

                case VelocityUnitsEnum.incs_s:
                    this.velocityRads2User_trdPos = (Feed * auxMultiplicator)
                        / (2 * Math.PI);
                    this.velocityUser2Rads_trdPos = ((2 * Math.PI)
                        / (Feed * auxMultiplicator));
                    this.velocityIncs2User_trdPos = this.velocityUser2Incs_trdPos = 1;
                    this.velocityRpm2User_trdPos = ((Feed * auxMultiplicator) / 60.0);
                    this.velocityUser2Rpm_trdPos = (60.0 / (Feed * auxMultiplicator));
                    break;

                case VelocityUnitsEnum.pos_s:
                    this.velocityRads2User_trdPos = ((positionResolution_trdPos / motorRevolutions_trdPos)
                        / (2 * Math.PI));
                    this.velocityUser2Rads_trdPos = ((2 * Math.PI)
                        / (positionResolution_trdPos / motorRevolutions_trdPos));
                    this.velocityIncs2User_trdPos = ((positionResolution_trdPos / motorRevolutions_trdPos)
                        / (Feed * auxMultiplicator));
                    this.velocityUser2Incs_trdPos = ((Feed * auxMultiplicator)
                        / (positionResolution_trdPos / motorRevolutions_trdPos));
                    this.velocityRpm2User_trdPos = ((positionResolution_trdPos / motorRevolutions_trdPos) / 60.0);
                    this.velocityUser2Rpm_trdPos = (60.0 / (positionResolution_trdPos / motorRevolutions_trdPos));
                    break;

                #endregion angle

                default:
                    throw new Exception("Invalid Velocity Unit");
            }
        }

        #endregion ReloadVelocityFactors_trdPos

        #region AccelerationUser2Rads_trdVel

        /// <summary>
        /// Read-only views of the fields filled by ReloadAccelerationFactors_trdVel. They change
        /// only when that method runs.
        /// </summary>
        public double AccelerationUser2Rads_trdVel
        {
            get { return accelerationUser2Rads_trdVel; }
        }

        #endregion AccelerationUser2Rads_trdVel

        #region AccelerationRads2User_trdVel
        
        public double AccelerationRads2User_trdVel
        {
            get { return accelerationRads2User_trdVel; }
        }

        #endregion AccelerationRads2User_trdVel

        #region AccelerationUser2Rpm_trdVel
        
        public double AccelerationUser2Rpm_trdVel
        {
            get { return accelerationUser2Rpm_trdVel; }
        }

        #endregion AccelerationUser2Rpm_trdVel

        #region AccelerationRpm2User_trdVel

        public double AccelerationRpm2User_trdVel
        {
            get { return accelerationRpm2User_trdVel; }
        }

        #endregion AccelerationRpm2User_trdVel

        #region AccelerationUser2Incs_trdVel

        public double AccelerationUser2Incs_trdVel
        {
            get { return accelerationUser2Incs_trdVel; }
        }

        #endregion AccelerationUser2Incs_trdVel

        #region AccelerationIncs2User_trdVel

        public double AccelerationIncs2User_trdVel
        {
            get { return accelerationIncs2User_trdVel; }
        }

        #endregion AccelerationIncs2User_trdVel

        #region AccelerationUser2Rads_trdPos

        /// <summary>
        /// Read-only views of the fields filled by ReloadAccelerationFactors_trdPos, aux scaling
        /// included.
        /// </summary>
        public double AccelerationUser2Rads_trdPos
        {
            get { return accelerationUser2Rads_trdPos; }
        }

        #endregion AccelerationUser2Rads_trdPos

        #region AccelerationRads2User_trdPos

        public double AccelerationRads2User_trdPos
        {
            get { return accelerationRads2User_trdPos; }
        }

        #endregion AccelerationRads2User_trdPos

        #region AccelerationUser2Rpm_trdPos

        public double AccelerationUser2Rpm_trdPos
        {
            get { return accelerationUser2Rpm_trdPos; }
        }

        #endregion AccelerationUser2Rpm_trdPos

        #region AccelerationRpm2User_trdPos

        public double AccelerationRpm2User_trdPos
        {
            get { return accelerationRpm2User_trdPos; }
        }

        #endregion AccelerationRpm2User_trdPos

        #region AccelerationUser2Incs_trdPos

        public double AccelerationUser2Incs_trdPos
        {
            get { return accelerationUser2Incs_trdPos; }
        }

        #endregion AccelerationUser2Incs_trdPos

        #region AccelerationIncs2User_trdPos

        public double AccelerationIncs2User_trdPos
        {
            get { return accelerationIncs2User_trdPos; }
        }

        #endregion AccelerationIncs2User_trdPos

        #region ReloadAccelerationFactors_trdVel

        /// <summary>
        /// reloads the acceleration factors based on 'PositionUnits_trdVel', 'PositionResolution_trdVel' and 'MotorRevolutions_trdVel'
        /// </summary>
        public void ReloadAccelerationFactors_trdVel()
        {
            // Mirrors ReloadVelocityFactors_trdVel per second. The constants and the Feed scaling
            // match, so for the same unit family the velocity and acceleration factors hold the
            // same values.
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }

            switch (accelerationUnits_trdVel)
            {
                #region angle

                case AccelerationUnitsEnum.rad_s2:
                    this.accelerationRads2User_trdVel = this.accelerationUser2Rads_trdVel = 1;
                    // Example: 1 incs/s² with Feed 2097152 is 2π/2097152, about 2.996e-6 rad/s².
                    this.accelerationIncs2User_trdVel = ((2 * Math.PI) / Feed);
                    this.accelerationUser2Incs_trdVel = Feed / (2 * Math.PI);
                    this.accelerationRpm2User_trdVel = (Math.PI / 30);
                    this.accelerationUser2Rpm_trdVel = (30 / Math.PI);
                    break;
                case AccelerationUnitsEnum.rpm_s:
                    this.accelerationRpm2User_trdVel = this.accelerationUser2Rpm_trdVel = 1;
                    this.accelerationRads2User_trdVel = (30 / Math.PI);
                    this.accelerationUser2Rads_trdVel = (Math.PI / 30);
                    // Example: a raw 2097152 incs/s² becomes 60 rpm/s.
                    this.accelerationIncs2User_trdVel = 60.0 / (Feed);
                    this.accelerationUser2Incs_trdVel = Feed / 60.0;
                    break;
                case AccelerationUnitsEnum.incs_s2:
                    this.accelerationRads2User_trdVel = ((Feed) / (2 * Math.PI));
                    this.accelerationUser2Rads_trdVel = ((2 * Math.PI) / (Feed));
                    this.accelerationIncs2User_trdVel = this.accelerationUser2Incs_trdVel = 1;
                    this.accelerationRpm2User_trdVel = (Feed / 60.0);
                    this.accelerationUser2Rpm_trdVel = (60.0 / (Feed));
                    break;
                case AccelerationUnitsEnum.pos_s2:
                    this.accelerationRads2User_trdVel = ((positionResolution_trdVel / motorRevolutions_trdVel) / (2 * Math.PI));
                    this.accelerationUser2Rads_trdVel = ((2 * Math.PI) / (positionResolution_trdVel / motorRevolutions_trdVel));
                    // As in the velocity pos_s branch, these are computed in float and then
                    // widened to double.
                    this.accelerationIncs2User_trdVel = ((positionResolution_trdVel / motorRevolutions_trdVel) / ((float)Feed));
                    this.accelerationUser2Incs_trdVel = ((float)Feed / (positionResolution_trdVel / motorRevolutions_trdVel));
                    this.accelerationRpm2User_trdVel = ((positionResolution_trdVel / motorRevolutions_trdVel) / 60.0);
                    this.accelerationUser2Rpm_trdVel = (60.0 / (positionResolution_trdVel / motorRevolutions_trdVel));
                    break;
                #endregion angle

                default:
                    // An unhandled unit throws out of the calling unit setter after the new unit
                    // was already stored and written.
                    throw new Exception("Invalid Acceleration Unit");
            }
        }

        #endregion ReloadAccelerationFactors_trdVel

        #region ReloadAccelerationFactors_trdPos

        /// <summary>
        /// reloads the acceleration factors based on 'PositionUnits_trdPos', 'PositionResolution_trdPos' and 'MotorRevolutions_trdPos'
        /// </summary>
        public void ReloadAccelerationFactors_trdPos()
        {
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }

            // Aux scaling on Feed, the same as in the other _trdPos factor methods.
            double auxMultiplicator = 1;

            if (IsPositionFeedbackAux)
            {
                auxMultiplicator = auxFactor;
            }

            switch (accelerationUnits_trdPos)
            {
                #region angle

                case AccelerationUnitsEnum.rad_s2:
                    this.accelerationRads2User_trdPos = this.accelerationUser2Rads_trdPos = 1;
                    this.accelerationIncs2User_trdPos = ((2 * Math.PI) / (Feed * auxMultiplicator));
                    this.accelerationUser2Incs_trdPos = (Feed * auxMultiplicator) / (2 * Math.PI);
                    this.accelerationRpm2User_trdPos = (Math.PI / 30);
                    this.accelerationUser2Rpm_trdPos = (30 / Math.PI);
                    break;
                case AccelerationUnitsEnum.rpm_s:
                    this.accelerationRpm2User_trdPos = this.accelerationUser2Rpm_trdPos = 1;
                    this.accelerationRads2User_trdPos = (30 / Math.PI);
                    this.accelerationUser2Rads_trdPos = (Math.PI / 30);
                    // This is double division, because auxMultiplicator is double, so the integer
                    // literal 60 causes no truncation.
                    this.accelerationIncs2User_trdPos = 60 / (Feed * auxMultiplicator);
                    this.accelerationUser2Incs_trdPos = ((Feed * auxMultiplicator) / 60);
                    break;
                case AccelerationUnitsEnum.incs_s2:
                    this.accelerationRads2User_trdPos = ((Feed * auxMultiplicator) / (2 * Math.PI));
                    this.accelerationUser2Rads_trdPos = ((2 * Math.PI) / (Feed * auxMultiplicator));
                    this.accelerationIncs2User_trdPos = this.accelerationUser2Incs_trdPos = 1;
                    this.accelerationRpm2User_trdPos = ((Feed * auxMultiplicator) / 60);
                    this.accelerationUser2Rpm_trdPos = (60 / (Feed * auxMultiplicator));
                    break;
                case AccelerationUnitsEnum.pos_s2:
                    this.accelerationRads2User_trdPos = ((positionResolution_trdPos / motorRevolutions_trdPos) / (2 * Math.PI));
                    this.accelerationUser2Rads_trdPos = ((2 * Math.PI) / (positionResolution_trdPos / motorRevolutions_trdPos));
                    this.accelerationIncs2User_trdPos = ((positionResolution_trdPos / motorRevolutions_trdPos) / (Feed * auxMultiplicator));
                    this.accelerationUser2Incs_trdPos = ((Feed * auxMultiplicator) / (positionResolution_trdPos / motorRevolutions_trdPos));
                    this.accelerationRpm2User_trdPos = ((positionResolution_trdPos / motorRevolutions_trdPos) / 60.0);
                    this.accelerationUser2Rpm_trdPos = (60 / (positionResolution_trdPos / motorRevolutions_trdPos));
                    break;
                #endregion angle

                default:
                    throw new Exception("Invalid Acceleration Unit");
            }
        }

        #endregion ReloadAccelerationFactors_trdPos
        #endregion methodes

        #region HomingVelocity

        /// <summary>
        /// gets or sets the homing velocity
        /// </summary>
        public double HomingVelocity
        {
            get { return homingVelocity; }
            set
            {
                // Stores the user value, downloads it converted and then notifies. The stored
                // number is not rounded, unlike the value that ReloadHomingVelocity sets.
                homingVelocity = value;
                UpdateHomingVelocity();
                this.OnPropertyChanged("HomingVelocity");
            }
        }

        /// <summary>
        /// gets triggered when the eeprom is changed
        /// </summary>
        private void homingVelocity_OnValueUpdated(object sender, EventArgs e)
        {
            ReloadHomingVelocity();
        }

        /// <summary>
        /// updates the homing velocity
        /// </summary>
        private void UpdateHomingVelocity()
        {
            // User velocity × User2Rpm, truncated toward zero by the int cast. Example with rad_s:
            // 10 rad/s × 30/π is about 95.49, so 95 is written.
            int value = (int)(homingVelocity * velocityUser2Rpm_trdVel);
            sdoHandler.SDODownload(homingVelocityEntry, value);
        }

        /// <summary>
        /// reloads the homingVelocity
        /// </summary>
        public void ReloadHomingVelocity()
        {
            if (homingVelocityEntry == null) return;
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }
            // Convert.ToInt32 rounds a fractional value to the nearest integer, ties to even,
            // before the rpm value is converted. Example with rad_s: 95 × π/30 is about 9.948 and
            // is shown as 9.95.
            int value = Convert.ToInt32(homingVelocityEntry.getValue());
            homingVelocity = value * velocityRpm2User_trdVel;
            // Math.Round with two decimals uses round-half-to-even by default.
            homingVelocity = Math.Round(homingVelocity, 2);
            // Raised directly because the field, not the property, was changed. Going through the
            // setter would download the value back to the drive.
            this.OnPropertyChanged("HomingVelocity");
        }

        #endregion HomingVelocity

        #region FunctionOffset

        /// <summary>
        /// gets or sets the function offset
        /// </summary>
        public double FunctionOffset
        {
            get { return functionOffset; }
            set
            {
                // The same fcnofs entry also backs FunctionOffsetCurr. Writing here sends the
                // rpm-converted number, and the next reload recomputes both views from it.
                functionOffset = value;
                UpdateFunctionOffset();
                this.OnPropertyChanged("FunctionOffset");
            }
        }

        public double FunctionOffsetCurr
        {
            get { return functionOffsetCurr; }
            set 
            {
                // Current-mode write: value × √2 truncated, so 10 becomes 14.142 and then 14. This
                // path neither tests the axis type nor uses a velocity factor.
                functionOffsetCurr = value;

                // for offset and magnitude, we need to convert from arms to peak, i.e. multiply by sqrt(2)
                int eepromValue = (int)(functionOffsetCurr*Math.Sqrt(2.0));

                this.sdoHandler.SDODownload(functionOffsetEntry, eepromValue);

                this.OnPropertyChanged("FunctionOffsetCurr");
            }
        }

        /// <summary>
        /// event triggered when the offset is changed
        /// </summary>
        private void functionOffset_OnValueUpdated(object sender, EventArgs e)
        {
            ReloadFunctionOffset();
        }

        /// <summary>
        /// updates the function offset
        /// </summary>
        private void UpdateFunctionOffset()
        {
            // Example with rpm selected: User2Rpm is 1, so 12.9 is written as 12.
            int value = (int)(functionOffset * velocityUser2Rpm_trdVel);
            sdoHandler.SDODownload(functionOffsetEntry, value);
        }

        /// <summary>
        /// reloads the eepromValue
        /// </summary>
        public void ReloadFunctionOffset()
        {
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }
            // One raw value feeds both the velocity view and the current view below.
            int value = (int)functionOffsetEntry.getValue();
            functionOffset = value * velocityRpm2User_trdVel;
            functionOffset = Math.Round(functionOffset, 2);
            // Current view: raw / √2 rounded to a whole number. Example: raw 14 gives 9.899 and
            // then 10, so a written 10 reads back as 10.
            functionOffsetCurr = value * (1.0 / Math.Sqrt(2.0));
            functionOffsetCurr = Math.Round(functionOffsetCurr);
            // Both names are raised because both fields were set directly, bypassing the setters
            // and their downloads.
            this.OnPropertyChanged("FunctionOffsetCurr");
            this.OnPropertyChanged("FunctionOffset");
        }

        #endregion FunctionOffset

        #region FunctionMagnitude

        public double FunctionMagnitude
        {
            get { return functionMagnitude; }
            set
            {
                // Like FunctionOffset, this value shares its fcnmag entry with the current-mode
                // view.
                functionMagnitude = value;
                UpdateFunctionMagnitude();
                this.OnPropertyChanged("FunctionMagnitude");
            }
        }

        public double FunctionMagnitudeCurr
        {
            get { return functionMagnitudeCurr; }
            set
            {
                // Multiplied by √2 and truncated before download, e.g. 5 becomes 7.07 and then 7.
                functionMagnitudeCurr = value;

                // for offset and magnitude, we need to convert from arms to peak, i.e. multiply by sqrt(2)
                int eepromValue = (int)(functionMagnitudeCurr*Math.Sqrt(2.0));

                this.sdoHandler.SDODownload(functionMagnitudeEntry, eepromValue);

                this.OnPropertyChanged("FunctionMagnitudeCurr");
            }
        }

        /// <summary>
        /// event triggered when the magnitude is changed
        /// </summary>
        private void functionMagnitude_OnValueUpdated(object sender, EventArgs e)
        {
            ReloadFunctionMagnitude();
        }

        /// <summary>
        /// updates the function magnitude
        /// </summary>
        private void UpdateFunctionMagnitude()
        {
            // Converted to rpm and truncated toward zero before download.
            int value = (int)(functionMagnitude * velocityUser2Rpm_trdVel);
            sdoHandler.SDODownload(functionMagnitudeEntry, value);
        }

        /// <summary>
        /// reloads the function magnitude
        /// </summary>
        public void ReloadFunctionMagnitude()
        {
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }
            // Both magnitude views are recomputed from this one raw value, as with the offset.
            int value = (int)functionMagnitudeEntry.getValue();
            functionMagnitude = value * velocityRpm2User_trdVel;
            functionMagnitude = Math.Round(functionMagnitude, 2);
            // Example: raw 7 / √2 is 4.95, which rounds to 5.
            functionMagnitudeCurr = value * (1.0/Math.Sqrt(2.0));
            functionMagnitudeCurr = Math.Round(functionMagnitudeCurr);
            this.OnPropertyChanged("FunctionMagnitudeCurr");
            this.OnPropertyChanged("FunctionMagnitude");
        }

        #endregion FunctionMagnitude

        #region FunctionSpeed1

        public double FunctionSpeed1
        {
            get { return functionSpeed1; }
            set
            {
                functionSpeed1 = value;
                // Converted to rpm and narrowed to float, so no int truncation happens. Example
                // with rad_s: 2 rad/s × 30/π is about 19.099 rpm.
                float driveValue = (float)(functionSpeed1 * velocityUser2Rpm_trdVel);
                sdoHandler.SDODownload(functionSpeed1Entry, driveValue);
                this.OnPropertyChanged("FunctionSpeed1");
            }
        }

        #endregion FunctionSpeed1

        #region FunctionSpeed2

        public double FunctionSpeed2
        {
            get { return functionSpeed2; }
            set
            {
                functionSpeed2 = value;
                // Same rpm conversion as FunctionSpeed1, sent to the second speed entry.
                float driveValue = (float)(functionSpeed2 * velocityUser2Rpm_trdVel);
                sdoHandler.SDODownload(functionSpeed2Entry, driveValue);
                this.OnPropertyChanged("FunctionSpeed2");
            }
        }

        #endregion FunctionSpeed2

        #region FunctionSpeedEntry_OnValueUpdated

        /// <summary>
        /// event triggered when the speeds are changed
        /// </summary>
        private void functionSpeedEntry_OnValueUpdated(object sender, EventArgs e)
        {
            ReloadFunctionSpeeds();
        }

        #endregion FunctionSpeedEntry_OnValueUpdated

        #region ReloadFunctionSpeeds

        /// <summary>
        /// reloads the function speeds
        /// </summary>
        public void ReloadFunctionSpeeds()
        {
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }
            // Both speeds are reloaded together. Each is converted from float rpm to the selected
            // unit and rounded to two decimals.
            float driveSpeed1 = (float)functionSpeed1Entry.getValue();
            float driveSpeed2 = (float)functionSpeed2Entry.getValue();
            functionSpeed1 = driveSpeed1 * velocityRpm2User_trdVel;
            functionSpeed1 = Math.Round(functionSpeed1, 2);
            functionSpeed2 = driveSpeed2 * velocityRpm2User_trdVel;
            functionSpeed2 = Math.Round(functionSpeed2, 2);
            this.OnPropertyChanged("FunctionSpeed1");
            this.OnPropertyChanged("FunctionSpeed2");
        }

        #endregion ReloadFunctionSpeeds

        #region FunctionAcceleration

        public double FunctionAcceleration
        {
            get { return functionAcceleration; }
            set
            {
                functionAcceleration = value;
                // Uses the acceleration User2Rpm factor, so the drive receives rpm/s. Example: 1
                // rad/s² becomes about 9.549.
                float driveValue = (float)(functionAcceleration * accelerationUser2Rpm_trdVel);
                sdoHandler.SDODownload(functionAccelerationEntry, driveValue);
                this.OnPropertyChanged("FunctionAcceleration");
            }
        }

        #endregion FunctionAcceleration

        #region FunctionDeceleration

        public double FunctionDeceleration
        {
            get { return functionDeceleration; }
            set
            {
                functionDeceleration = value;
                // Same rpm/s conversion as FunctionAcceleration, sent to the deceleration entry.
                float driveValue = (float)(functionDeceleration * accelerationUser2Rpm_trdVel);
                sdoHandler.SDODownload(functionDecelerationEntry, driveValue);
                this.OnPropertyChanged("FunctionDeceleration");
            }
        }

        #endregion FunctionDeceleration

        #region functionAccelerationEntry_OnValueUpdated

        /// <summary>
        /// event triggered when accelerations are changed
        /// </summary>
        private void functionAccelerationEntry_OnValueUpdated(object sender, EventArgs e)
        {
            ReloadFunctionAccelerations();
        }

        #endregion functionAccelerationEntry_OnValueUpdated

        #region ReloadFunctionAccelerations

        /// <summary>
        /// reloads the function accelerations
        /// </summary>
        public void ReloadFunctionAccelerations()
        {
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }
            // Both values come from float rpm/s and are converted with the current Rpm2User
            // factor.
            float driveAcceleration = (float)functionAccelerationEntry.getValue();
            float driveDeceleration = (float)functionDecelerationEntry.getValue();
            functionAcceleration = driveAcceleration * accelerationRpm2User_trdVel;
            functionAcceleration = Math.Round(functionAcceleration, 2);
            functionDeceleration = driveDeceleration * accelerationRpm2User_trdVel;
            functionDeceleration = Math.Round(functionDeceleration, 2);
            this.OnPropertyChanged("FunctionAcceleration");
            this.OnPropertyChanged("FunctionDeceleration");
        }

        #endregion ReloadFunctionAccelerations

        #region MaxAcceleration

        /// <summary>
        /// gets or sets the maximum acceleration
        /// </summary>
        public double MaxAcceleration
        {
            get { return maxAcceleration; }
            set
            {
                maxAcceleration = value;
                UpdateMaximumAcceleration();
                this.OnPropertyChanged("MaxAcceleration");
            }
        }

        /// <summary>
        /// gets triggered when the maximum acceleration changes
        /// </summary>
        private void maximumAcceleration_OnValueUpdated(object sender, EventArgs e)
        {
            ReloadMaximumAcceleration();
        }

        /// <summary>
        /// updates the maximum acceleration
        /// </summary>
        private void UpdateMaximumAcceleration()
        {
            // Converted into rad/s², unlike the function accelerations, which use rpm/s. Example
            // with rpm_s: 600 rpm/s × π/30 is about 62.83 rad/s².
            float value = (float)(maxAcceleration * AccelerationUser2Rads_trdVel);
            sdoHandler.SDODownload(maximumAccelerationEntry, value);
        }

        /// <summary>
        /// reloads the maximum acceleration
        /// </summary>
        public void ReloadMaximumAcceleration()
        {
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }
            float value = (float)maximumAccelerationEntry.getValue();
            // Rad/s² back into the selected unit, rounded to two decimals.
            maxAcceleration = value * accelerationRads2User_trdVel;
            maxAcceleration = Math.Round(maxAcceleration, 2);
            this.OnPropertyChanged("MaxAcceleration");
        }

        #endregion MaxAcceleration

        #region Deceleration

        /// <summary>
        /// gets or sets the deceleration
        /// </summary>
        public double Deceleration
        {
            get { return deceleration; }
            set
            {
                deceleration = value;
                UpdateDeceleration();
                this.OnPropertyChanged("Deceleration");
            }
        }

        /// <summary>
        /// gets triggered when the deceleration changes
        /// </summary>
        private void profileDeceleration_OnValueUpdated(object sender, EventArgs e)
        {
            ReloadDeceleration();
        }

        /// <summary>
        /// updates the maximum deceleration
        /// </summary>
        private void UpdateDeceleration()
        {
            // GRID_TROUGH_MASTER axes skip the download entirely.
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }
            // Converted to increments and held in a ulong, so values beyond the uint range can be
            // caught before narrowing. Example with rpm_s and Feed 2097152: 100 rpm/s × 2097152/60
            // is about 3495253.3, truncated to 3495253.
            ulong deceleration_ = (ulong)(deceleration * AccelerationUser2Incs_trdVel);
            if (deceleration_ > uint.MaxValue)
            {
                // When the value is too large, a warning dialog appears over the main window.
                // ReloadDeceleration then puts the drive's current value back into the field,
                // discarding the input.
                MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowValueTooBigText, UIStrings.DlgShowValueTooBigTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                ReloadDeceleration();
            }
            else
            {
                sdoHandler.SDODownload(profileDecelerationEntry,(uint)deceleration_);
            }
        }

        /// <summary>
        /// reloads the deceleration
        /// </summary>
        public void ReloadDeceleration()
        {
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }
            uint value = (uint)profileDecelerationEntry.getValue();
            // Example: raw 3495253 × 60/2097152 is about 99.99999 and shows as 100 after rounding.
            deceleration = value * AccelerationIncs2User_trdVel;
            deceleration = Math.Round(deceleration, 2);
            this.OnPropertyChanged("Deceleration");
        }

        #endregion Deceleration

        #region MaxVelocity

        /// <summary>
        /// gets or sets the maximum velocity
        /// </summary>
        public double MaxVelocity
        {
            get { return maxVelocity; }
            set
            {
                maxVelocity = value;
                UpdateMaximumVelocity();
                this.OnPropertyChanged("MaxVelocity");
            }
        }

        /// <summary>
        /// gets triggered when the maximum velocity changes
        /// </summary>
        private void maximumVelocity_OnValueUpdated(object sender, EventArgs e)
        {
            ReloadMaximumVelocity();
        }

        /// <summary>
        /// updates the maximum velocity
        /// </summary>
        private void UpdateMaximumVelocity()
        {
            // Converted into rad/s. Example with rpm: 3000 rpm × π/30 is about 314.16.
            float value = (float)(maxVelocity * VelocityUser2Rads_trdVel);
            sdoHandler.SDODownload(maximumVelocityEntry, value);
        }

        /// <summary>
        /// reloads the maximum velocity
        /// </summary>
        public void ReloadMaximumVelocity()
        {
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }
            //not incl. in platform version
            if (Axis.OD.findObject("maximumVelocity") == null) return;

            // Reached only when the dictionary has maximumVelocity, the same condition under which
            // the constructor fetched this entry.
            float value = (float)maximumVelocityEntry.getValue();
            maxVelocity = value * velocityRads2User_trdVel;
            maxVelocity = Math.Round(maxVelocity, 2);
            this.OnPropertyChanged("MaxVelocity");
        }

        #endregion MaxVelocity

        #region MinVelocity

        /// <summary>
        /// gets or sets the minimum velocity
        /// </summary>
        public double MinVelocity
        {
            get { return minVelocity; }
            set
            {
                minVelocity = value;
                UpdateMinimumVelocity();
                this.OnPropertyChanged("MinVelocity");
            }
        }

        /// <summary>
        /// gets triggered when the minimum velocity changes
        /// </summary>
        private void minimumVelocity_OnValueUpdated(object sender, EventArgs e)
        {
            ReloadMinimumVelocity();
        }

        /// <summary>
        /// updates the minimum velocity
        /// </summary>
        private void UpdateMinimumVelocity()
        {
            // Same rad/s conversion as the maximum velocity.
            float value = (float)(minVelocity * VelocityUser2Rads_trdVel);
            sdoHandler.SDODownload(minimumVelocityEntry, value);
        }

        /// <summary>
        /// reloads the minimum velocity
        /// </summary>
        public void ReloadMinimumVelocity()
        {
            if (Axis.Type == DriveAxis.AxisType.GRID_TROUGH_MASTER)
            {
                return;
            }
            //not incl. in platform version
            if (Axis.OD.findObject("maximumVelocity") == null) return;

            // Protected by the maximumVelocity test because the constructor fetches
            // minimumVelocityEntry only under that same condition.
            float value = (float)minimumVelocityEntry.getValue();
            minVelocity = value * velocityRads2User_trdVel;
            minVelocity = Math.Round(minVelocity, 2);
            this.OnPropertyChanged("MinVelocity");
        }

        #endregion MinVelocity

        #region BindingLists

        #region VelocityLabelsList

        /// <summary>
        /// gets the list to show as labels above the velocity text boxes. 
        /// </summary>
        public BindingList<VelocityElement> VelocityLabelsList_trdVel
        {
            // Returns the instances built in the constructor. The label updates change their
            // elements' Display in place rather than replacing the lists.
            get { return velocityLabelsList_trdVel; }
        }
        public BindingList<VelocityElement> VelocityLabelsList_trdPos
        {
            get { return velocityLabelsList_trdPos; }
        }
        public BindingList<VelocityElement> VelocityFromAuxLabelsList
        {
            get { return velocityFromAuxLabelsList; }
        }

        #endregion VelocityLabelsList

        #region AccelerationLabelsList

        /// <summary>
        /// gets the list to show as labels above the acceleration text boxes. 
        /// </summary>
        public BindingList<AccelerationElement> AccelerationLabelsList_trdVel
        {
            // The same in-place rule holds for the acceleration lists.
            get { return accelerationLabelsList_trdVel; }
        }
        public BindingList<AccelerationElement> AccelerationLabelsList_trdPos
        {
            get { return accelerationLabelsList_trdPos; }
        }
        public BindingList<AccelerationElement> AccelerationFromAuxLabelsList
        {
            get { return accelerationFromAuxLabelsList; }
        }

        #endregion AccelerationLabelsList

        #endregion BindingLists

        #region labels

        #region UpdateLabels

        /// <summary>
        /// updates the shown unit labels
        /// </summary>
        private void UpdatePositionLabels_trdVel()
        {
            // Maps the unit to a bracketed label, then derives the posunit velocity and
            // acceleration list texts from it. Any unit outside the eight cases throws.
            switch (positionUnits_trdVel)
            {
                case PositionUnitsEnum.incs:
                    this.PositionUnitsLabel_trdVel = "[incs]";
                    break;
                case PositionUnitsEnum.cm:
                    this.PositionUnitsLabel_trdVel = "[cm]";
                    break;
                case PositionUnitsEnum.mm:
                    this.PositionUnitsLabel_trdVel = "[mm]";
                    break;
                case PositionUnitsEnum.um:
                    this.PositionUnitsLabel_trdVel = "[um]";
                    break;
                case PositionUnitsEnum.grad: this.PositionUnitsLabel_trdVel = "[°]"; break;
                case PositionUnitsEnum.inches:
                    // Only the inches label depends on the culture setting. All other labels are
                    // fixed strings.
                    if (Properties.Settings.Default.ApplicationCulture.ToString() == "it-IT")
                        PositionUnitsLabel_trdVel = "[pollici]";
                    else
                        PositionUnitsLabel_trdVel = "[inches]";
                    break;
                case PositionUnitsEnum.Volt: this.PositionUnitsLabel_trdVel = "[volt]"; break;
                case PositionUnitsEnum.bar: this.PositionUnitsLabel_trdVel = "[bar]"; break;
                default: throw new Exception("Invalid Position Unit");
            }
            // Index 3 is the pos_s or pos_s2 element added fourth in the constructor. Its Display
            // raises PropertyChanged, so bound views refresh.
            VelocityElement velocityElement = (VelocityElement)velocityLabelsList_trdVel[3];
            AccelerationElement accelerationElement = (AccelerationElement)accelerationLabelsList_trdVel[3];
            // Brackets are stripped, so "[mm]" becomes "mm/sec" and "mm/sec²".
            velocityElement.Display = positionUnitsLabel_trdVel.Replace("]", string.Empty) + "/sec";
            velocityElement.Display = velocityElement.Display.Replace("[", string.Empty);
            accelerationElement.Display = positionUnitsLabel_trdVel.Replace("]", string.Empty) + "/sec²";
            accelerationElement.Display = accelerationElement.Display.Replace("[", string.Empty);
        }

        /// <summary>
        /// updates the shown unit labels
        /// </summary>
        private void UpdatePositionLabels_trdPos()
        {
            // Same mapping as the _trdVel version, applied to the _trdPos unit.
            switch (positionUnits_trdPos)
            {
                case PositionUnitsEnum.incs:
                    this.PositionUnitsLabel_trdPos = "[incs]";
                    break;
                case PositionUnitsEnum.cm:
                    this.PositionUnitsLabel_trdPos = "[cm]";
                    break;
                case PositionUnitsEnum.mm:
                    this.PositionUnitsLabel_trdPos = "[mm]";
                    break;
                case PositionUnitsEnum.um:
                    this.PositionUnitsLabel_trdPos = "[um]";
                    break;
                case PositionUnitsEnum.grad: this.PositionUnitsLabel_trdPos = "[°]"; break;
                case PositionUnitsEnum.inches:
                    if (Properties.Settings.Default.ApplicationCulture.ToString() == "it-IT")
                        PositionUnitsLabel_trdPos = "[pollici]";
                    else
                        PositionUnitsLabel_trdPos = "[inches]";
                    break;
                case PositionUnitsEnum.Volt: this.PositionUnitsLabel_trdPos = "[volt]"; break;
                case PositionUnitsEnum.bar: this.PositionUnitsLabel_trdPos = "[bar]"; break;
                default: throw new Exception("Invalid Position Unit");
            }
            VelocityElement velocityElement;
            AccelerationElement accelerationElement;
            // With aux feedback, the single-element aux lists are relabelled instead of the index
            // 3 entries of the _trdPos lists.
            if (IsPositionFeedbackAux)
            {
                velocityElement = (VelocityElement)velocityFromAuxLabelsList[0];
                accelerationElement = (AccelerationElement)accelerationFromAuxLabelsList[0];
            }
            else
            {
                velocityElement = (VelocityElement)velocityLabelsList_trdPos[3];
                accelerationElement = (AccelerationElement)accelerationLabelsList_trdPos[3];
            }
            velocityElement.Display = positionUnitsLabel_trdPos.Replace("]", string.Empty) + "/sec";
            velocityElement.Display = velocityElement.Display.Replace("[", string.Empty);
            accelerationElement.Display = positionUnitsLabel_trdPos.Replace("]", string.Empty) + "/sec²";
            accelerationElement.Display = accelerationElement.Display.Replace("[", string.Empty);
        }

        /// <summary>
        /// updates the shown unit labels
        /// </summary>
        private void UpdateVelocityLabels_trdVel()
        {
            // For pos_s the label is built from the position label, which is generated first if it
            // is still null. Example: "[mm]" becomes "[mm/sec]".
            switch (velocityUnits_trdVel)
            {
                case VelocityUnitsEnum.rad_s: this.VelocityUnitsLabel_trdVel = "[rad/sec]"; break;
                case VelocityUnitsEnum.rpm: this.VelocityUnitsLabel_trdVel = "[rpm]"; break;
                case VelocityUnitsEnum.incs_s: this.VelocityUnitsLabel_trdVel = "[incs/sec]"; break;
                case VelocityUnitsEnum.pos_s:
                    {
                        if (PositionUnitsLabel_trdVel == null) UpdatePositionLabels_trdVel();
                        VelocityUnitsLabel_trdVel = PositionUnitsLabel_trdVel.Replace("]", string.Empty) + "/sec]";
                    }
                    break;
                default: throw new Exception("Invalid Velocity Unit");
            }
        }

        /// <summary>
        /// updates the shown unit labels
        /// </summary>
        private void UpdateVelocityLabels_trdPos()
        {
            // Same as the _trdVel builder, using the _trdPos position label.
            switch (velocityUnits_trdPos)
            {
                case VelocityUnitsEnum.rad_s: this.VelocityUnitsLabel_trdPos = "[rad/sec]"; break;
                case VelocityUnitsEnum.rpm: this.VelocityUnitsLabel_trdPos = "[rpm]"; break;
                case VelocityUnitsEnum.incs_s: this.VelocityUnitsLabel_trdPos = "[incs/sec]"; break;
                case VelocityUnitsEnum.pos_s:
                    {
                        if (PositionUnitsLabel_trdPos == null) UpdatePositionLabels_trdPos();
                        VelocityUnitsLabel_trdPos = PositionUnitsLabel_trdPos.Replace("]", string.Empty) + "/sec]";
                    }
                    break;
                default: throw new Exception("Invalid Velocity Unit");
            }
        }
        
        /// <summary>
        /// updates the shown unit labels
        /// </summary>
        private void UpdateAccelerationLabels_trdVel()
        {
            // For pos_s2 the label comes from the position label, so "[cm]" becomes "[cm/sec²]".
            switch (accelerationUnits_trdVel)
            {
                case AccelerationUnitsEnum.incs_s2: AccelerationUnitsLabel_trdVel = "[inc/sec²]"; break;
                case AccelerationUnitsEnum.rad_s2: AccelerationUnitsLabel_trdVel = "[rad/sec²]"; break;
                case AccelerationUnitsEnum.rpm_s: AccelerationUnitsLabel_trdVel = "[rpm/sec]"; break;
                case AccelerationUnitsEnum.pos_s2:
                    {
                        if (PositionUnitsLabel_trdVel == null) UpdatePositionLabels_trdVel();
                        AccelerationUnitsLabel_trdVel = PositionUnitsLabel_trdVel.Replace("]", string.Empty) + "/sec²]";
                    }
                    break;
                default: throw new Exception("Invalid Acceleration Unit");
            }
        }

        /// <summary>
        /// updates the shown unit labels
        /// </summary>
        private void UpdateAccelerationLabels_trdPos()
        {
            // Same as the _trdVel builder, using the _trdPos position label.
            switch (accelerationUnits_trdPos)
            {
                case AccelerationUnitsEnum.incs_s2: AccelerationUnitsLabel_trdPos = "[inc/sec²]"; break;
                case AccelerationUnitsEnum.rad_s2: AccelerationUnitsLabel_trdPos = "[rad/sec²]"; break;
                case AccelerationUnitsEnum.rpm_s: AccelerationUnitsLabel_trdPos = "[rpm/sec]"; break;
                case AccelerationUnitsEnum.pos_s2:
                    {
                        if (PositionUnitsLabel_trdPos == null) UpdatePositionLabels_trdPos();
                        AccelerationUnitsLabel_trdPos = PositionUnitsLabel_trdPos.Replace("]", string.Empty) + "/sec²]";
                    }
                    break;
                default: throw new Exception("Invalid Acceleration Unit");
            }
        }

        #endregion UpdateLabels

        /// <summary>
        /// gets or sets the unit for position as string
        /// </summary>
        public string PositionUnitsLabel_trdVel
        {
            get { return positionUnitsLabel_trdVel; }
            set
            {
                // Also raises PositionUnitsLabel_itf, since that getter returns this label while
                // the velocity-feedback set is active.
                positionUnitsLabel_trdVel = value;
                this.OnPropertyChanged("PositionUnitsLabel_trdVel");
                this.OnPropertyChanged("PositionUnitsLabel_itf");
            }
        }

        /// <summary>
        /// gets or sets the unit for velocity as string
        /// </summary>
        public string VelocityUnitsLabel_trdVel
        {
            get { return velocityUnitsLabel_trdVel; }
            set
            {
                velocityUnitsLabel_trdVel = value;
                this.OnPropertyChanged("VelocityUnitsLabel_trdVel");
            }
        }

        /// <summary>
        /// gets or sets the unit for acceleration as string
        /// </summary>
        public string AccelerationUnitsLabel_trdVel
        {
            get { return accelerationUnitsLabel_trdVel; }
            set
            {
                accelerationUnitsLabel_trdVel = value;
                this.OnPropertyChanged("AccelerationUnitsLabel_trdVel");
            }
        }

        /// <summary>
        /// gets or sets the unit for position as string
        /// </summary>
        public string PositionUnitsLabel_trdPos
        {
            get { return positionUnitsLabel_trdPos; }
            set
            {
                // Also raises PositionUnitsLabel_itf, since that getter returns this label while
                // the _trdPos set is active.
                positionUnitsLabel_trdPos = value;
                this.OnPropertyChanged("PositionUnitsLabel_trdPos");
                this.OnPropertyChanged("PositionUnitsLabel_itf");
            }
        }

        /// <summary>
        /// gets or sets the unit for velocity as string
        /// </summary>
        public string VelocityUnitsLabel_trdPos
        {
            get { return velocityUnitsLabel_trdPos; }
            set
            {
                velocityUnitsLabel_trdPos = value;
                this.OnPropertyChanged("VelocityUnitsLabel_trdPos");
            }
        }

        /// <summary>
        /// gets or sets the unit for acceleration as string
        /// </summary>
        public string AccelerationUnitsLabel_trdPos
        {
            get { return accelerationUnitsLabel_trdPos; }
            set
            {
                accelerationUnitsLabel_trdPos = value;
                this.OnPropertyChanged("AccelerationUnitsLabel_trdPos");
            }
        }

        #endregion labels

        #region structs

        /// <summary>
        /// item with Item and Display to be used for binding lists
        /// </summary>
        public class VelocityElement : System.ComponentModel.INotifyPropertyChanged
        {
            private VelocityUnitsEnum item;

            /// <summary>
            /// Item raises no notification. Only Display is rewritten after the lists are filled.
            /// </summary>
            public VelocityUnitsEnum Item
            {
                get { return item; }
                set { item = value; }
            }

            private string display;

            public string Display
            {
                get { return display; }
                // Raises PropertyChanged on every assignment, even when the text is unchanged. The
                // position label updaters assign Display twice per call, so listeners see two
                // notifications.
                set
                {
                    display = value;
                    FirePropertyChanged("Display");
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected void FirePropertyChanged(string propertyName)
            {
                // Raised only while at least one listener is attached.
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// item with Item and Display to be used for binding lists
        /// </summary>
        public class AccelerationElement : System.ComponentModel.INotifyPropertyChanged
        {
            private AccelerationUnitsEnum item;

            /// <summary>
            /// Same shape as VelocityElement, but typed to AccelerationUnitsEnum.
            /// </summary>
            public AccelerationUnitsEnum Item
            {
                get { return item; }
                set { item = value; }
            }

            private string display;

            public string Display
            {
                get { return display; }
                // Notifies on each assignment, so the relabelled posunit acceleration entry
                // refreshes in bound views.
                set
                {
                    display = value;
                    FirePropertyChanged("Display");
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected void FirePropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion structs
    }
}
