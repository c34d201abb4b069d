/*
 * Holds one row of a drive lookup table, plus the list type that sorts those rows. Each
 * LookUpEntry maps its input and output properties to indexed drive keys chosen by table type. It
 * converts the input between drive and user units with two per-type factors: LookupInGS carries
 * the drive value and LookupIn the rounded user value. LookUpEntryList sorts its rows in place by
 * LookupIn, fully or over a leading range, using PropertyComparer, which reads the property by
 * reflection. DownloadEntry rebinds a row to an axis and index and writes input, then output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// Orders objects by one named property, ascending or descending as fixed at construction.
    /// </summary>
    public class PropertyComparer<T> : IComparer<T>
    {
        private System.ComponentModel.PropertyDescriptor _property;
        private System.ComponentModel.ListSortDirection _direction;


        public PropertyComparer(System.ComponentModel.PropertyDescriptor property, System.ComponentModel.ListSortDirection direction)
        {
            _property = property;
            _direction = direction;
        }

        /// <summary>
        /// Both values come from the runtime type's public property with the descriptor's name. A
        /// type without that property makes GetProperty return null, and the read then throws
        /// NullReferenceException.
        /// </summary>
        public int Compare(T xWord, T yWord)
        {
            // Get property values
            object xValue = GetPropertyValue(xWord, _property.Name);
            object yValue = GetPropertyValue(yWord, _property.Name);

            // Determine sort order
            if (_direction == System.ComponentModel.ListSortDirection.Ascending)
            {
                return CompareAscending(xValue, yValue);
            }
            else
            {
                return CompareDescending(xValue, yValue);
            }
        }

        public bool Equals(T xWord, T yWord)
        {
            return xWord.Equals(yWord);
        }

        public int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }

        /// <summary>
        /// Compare two object in ascending order.
        /// </summary>
        /// <param name="xValue">Object one</param>
        /// <param name="yValue">Object two</param>
        /// <returns> 
        /// A signed integer that indicates the relative values of xValue and yValue, as shown in the following table.
        ///  Less than zero: xValue is less than yValue.
        ///  Zero: xValue equals yValue.
        ///  Greater than zero: xValue is greater than yValue.
        /// </returns>
        private int CompareAscending(object xValue, object yValue)
        {
            // If values implement IComparer
            if (xValue is IComparable)
            {
                // Uses the value's own ordering; for example, floats 1.5 and 2.0 give a negative
                // result, so 1.5 sorts first.
                return ((IComparable)xValue).CompareTo(yValue);
            }
            // If values don't implement IComparer but are equivalent
            else if (xValue.Equals(yValue))
            {
                return 0;
            }
            // Values don't implement IComparer and are not equivalent, so sort by toString() value
            else
            {
                // Falls back to ordering by text. For example, values whose text is "10" and "9"
                // put "10" first, because the strings compare character by character.
                return xValue.ToString().CompareTo(yValue.ToString());
            }
        }

        /// <summary>
        /// Compare two object in descending order.
        /// </summary>
        /// <param name="xValue">Object one</param>
        /// <param name="yValue">Object two</param>
        /// <returns>
        /// A signed integer that indicates the relative values of xValue and yValue, as shown in the following table.
        ///  Less than zero: xValue is greater than yValue.
        ///  Zero: xValue equals yValue.
        ///  Greater than zero: xValue is less than yValue.
        /// </returns>
        private int CompareDescending(object xValue, object yValue)
        {
            // Negates the ascending result; for example, 1.5 against 2.0 becomes positive, so 2.0
            // sorts first.
            return CompareAscending(xValue, yValue) * -1;
        }



        private object GetPropertyValue(T value, string property)
        {
            return value.GetType().GetProperty(property).GetValue(value, null);
        }
    }

    /// <summary>
    /// List of LookUp entries with sort functions
    /// </summary>
    public class LookUpEntryList : BindingList<LookUpEntry>
    {

        /// <summary>
        /// Sorts the underlying List&lt;LookUpEntry&gt; directly; a default-constructed BindingList
        /// keeps its items in a List, which is what the cast relies on. This override raises a
        /// ListChanged reset after sorting.
        /// </summary>
        protected override void ApplySortCore(System.ComponentModel.PropertyDescriptor property, System.ComponentModel.ListSortDirection direction)
        {
            List<LookUpEntry> itemsList = this.Items as List<LookUpEntry>;
            var pc = new PropertyComparer<LookUpEntry>(property, direction);
            itemsList.Sort(pc);
            this.ResetBindings();
        }

        // work around for wind sorting, where 0 entry needs to stay at place 0
        protected void MyApplySortCore(System.ComponentModel.PropertyDescriptor property, System.ComponentModel.ListSortDirection direction, int count)
        {
            List<LookUpEntry> itemsList = this.Items as List<LookUpEntry>;
            var pc = new PropertyComparer<LookUpEntry>(property, direction);
            // Sorts only the first count rows and leaves the rest in place; for example, count 4
            // on six rows reorders indices 0 to 3. A count larger than the list throws
            // ArgumentException.
            itemsList.Sort(0, count, pc);
            this.ResetBindings();
        }


        public void SortByInput(System.ComponentModel.ListSortDirection direction)
        {
            System.ComponentModel.PropertyDescriptorCollection properties =
                   System.ComponentModel.TypeDescriptor.GetProperties(typeof(LookUpEntry));
            // Sorts by LookupIn, the rounded user-unit value, not by the raw drive value in
            // LookupInGS.
            ApplySortCore(properties["LookupIn"], direction);
        }

        // work around for wind sorting, where 0 entry needs to stay at place 0
        public void SortByInput(System.ComponentModel.ListSortDirection direction, int count)
        {
            System.ComponentModel.PropertyDescriptorCollection properties =
                   System.ComponentModel.TypeDescriptor.GetProperties(typeof(LookUpEntry));
            // Like the full sort, but limited to the first count rows through MyApplySortCore.
            MyApplySortCore(properties["LookupIn"], direction, count);
        }

    }

    /// <summary>
    /// Contains the properties of a LookUp Entry
    /// </summary>
    public class LookUpEntry: AbstractViewModel
    {
        
        ///// <summary>
        ///// LookupInGS conversion factor from the user unit (rad/s, rpm, deg/s )
        ///// </summary>
        public float FactorUser2Incs = 1;

        ///// <summary>
        ///// LookupInGS conversion factor from the units of the control loop
        ///// </summary>
        public float FactorIncs2User = 1;

        /// <summary>
        /// Table type fixed at construction; LookupOut uses it to decide how output values are
        /// filtered.
        /// </summary>
        private LookUpType lutType;

        ///// <summary>
        ///// Initializates an instance of the LookUp class for the given axis, entry index and lookup table type.
        ///// </summary>
        public LookUpEntry(DriveAxis axis, byte entryIndex, LookUpType type): base(axis, false)
        {
            // Registers the input and output keys for this entry's index (index 3 of a gantry
            // table maps to gantryLookupIn[3] and gantryLookupOut[3]) and loads the type's
            // conversion factors. LU_ELECTROMAGNET registers LookupInEM instead of LookupInGS and
            // keeps both factors at 1.
            lutType = type;
            switch (type)
            {
                case LookUpType.LU_GANTRY:
                    AddProperty("LookupInGS", "gantryLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "gantryLookupOut[" + entryIndex.ToString() + "]");

                    FactorUser2Incs = 1;
                    FactorIncs2User = 1;

                    break;

                case LookUpType.LU_WIND:
                    AddProperty("LookupInGS", "generatorSpeedInput[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "turbinePowerOutput[" + entryIndex.ToString() + "]");

                    FactorUser2Incs = 1;
                    FactorIncs2User = 1;

                    break;

                case LookUpType.GS_POSITION:
                    AddProperty("LookupInGS", "PosLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "PosLookupOut[" + entryIndex.ToString() + "]");

                    // Position and velocity based tables read their factors from the axis factor
                    // group once, here. The floats are stored as values, so later changes to the
                    // factor group do not reach an existing entry.
                    FactorUser2Incs = (float)dataService.Axis.FactorGroup.VelocityUser2Incs_itf;
                    FactorIncs2User = (float)dataService.Axis.FactorGroup.VelocityIncs2User_itf;

                    break;

                case LookUpType.GS_VELOCITY:
                    AddProperty("LookupInGS", "VelLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "VelLookupOut[" + entryIndex.ToString() + "]");

                    FactorUser2Incs = (float)dataService.Axis.FactorGroup.VelocityUser2Incs_trdVel;
                    FactorIncs2User = (float)dataService.Axis.FactorGroup.VelocityIncs2User_trdVel;

                    break;

                case LookUpType.LU_ELECTROMAGNET:
                    AddProperty("LookupInEM", "AmpLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "AmpLookupOut[" + entryIndex.ToString() + "]");

                    break;

                case LookUpType.GS_PRESSURE:
                    AddProperty("LookupInGS", "PresLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "PresLookupOut[" + entryIndex.ToString() + "]");

                    FactorUser2Incs = 1;
                    FactorIncs2User = 1;

                    break;

                case LookUpType.GS_PRESSURE_2:
                    AddProperty("LookupInGS", "PresLookupIn2[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "PresLookupOut2[" + entryIndex.ToString() + "]");

                    FactorUser2Incs = 1;
                    FactorIncs2User = 1;

                    break;

                case LookUpType.LU_THETA:
                    AddProperty("LookupInGS", "LUT_theta_offset_in[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "LUT_theta_offset_out[" + entryIndex.ToString() + "]");

                    FactorUser2Incs = (float)dataService.Axis.FactorGroup.VelocityUser2Incs_trdVel;
                    FactorIncs2User = (float)dataService.Axis.FactorGroup.VelocityIncs2User_trdVel;

                    break;

                case LookUpType.LU_FW:
                    AddProperty("LookupInGS", "fwLUTIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "fwLUTOut[" + entryIndex.ToString() + "]");

                    // Flux weakening uses the rpm conversion pair rather than the increment pair.
                    FactorUser2Incs = (float)dataService.Axis.FactorGroup.VelocityUser2Rpm_trdVel;
                    FactorIncs2User = (float)dataService.Axis.FactorGroup.VelocityRpm2User_trdVel;

                    break;
            }

        }

        /// <summary>
        /// LookupInGS value in GS unit segment
        /// </summary>
        private float lookupInGS;
        public float LookupInGS
        {
            get { return lookupInGS; }
            set
            {
                // Stores the drive value as given and derives the displayed input from it. For
                // example, with FactorIncs2User 0.5 the value 1234.567 gives 617.2835, rounded to
                // 617.28. Only LookupInGS is announced as changed.
                lookupInGS = value;

                lookupIn = (float)((double)value * FactorIncs2User);
                lookupIn = (float)Math.Round(lookupIn, 2);

                OnPropertyChanged("LookupInGS");
            }
        }

        /// <summary>
        /// LookupIn value in EM unit segment
        /// </summary>
        private float lookupInEM;
        public float LookupInEM
        {
            get { return lookupInEM; }
            set
            {
                // Electromagnet input has no unit conversion: the value rounded to two decimals
                // becomes both the drive value and LookupIn, so 1.237 gives 1.24.
                lookupInEM = lookupIn = (float)Math.Round(value, 2);
                OnPropertyChanged("LookupInEM");
            }
        }

        /// <summary>
        /// Lookup input value
        /// </summary>
        private float lookupIn;
        public float LookupIn
        {
            get { return lookupIn; }
            set
            {
                // A user value is converted to drive units through LookupInGS, whose setter then
                // rewrites lookupIn from the drive value rounded to two decimals. With both
                // factors at 1, typing 3.456 leaves LookupIn at 3.46 while lookupInEM keeps 3.456.
                lookupIn = lookupInEM = value;
                LookupInGS = (float)(value * FactorUser2Incs);
            }
        }

        /// <summary>
        /// Lookup output value
        /// </summary>
        private float lookupOut;
        public float LookupOut
        {
            get { return lookupOut; }
            set
            {
                // Flux weakening outputs are forced to zero or below; for example, 5 and -5 both
                // store -5.
                if (lutType == LookUpType.LU_FW)
                {
                    // set always negative value for the flux weakening LUT
                    lookupOut = -Math.Abs(value);
                    OnPropertyChanged("LookupOut");
                }
                else
                {
                    // All other tables ignore a zero output and keep the previous value, and no
                    // change is raised then. The theta offset table is the only one that accepts
                    // 0.
                    if ((value != 0) || (lutType == LookUpType.LU_THETA))
                    {
                        // it is assumed, that the device does not supoort a lookup table where an
                        // entry can have 0 values
                        // With this line in place, it is workaround fix for the bug
                        lookupOut = value;
                        OnPropertyChanged("LookupOut");
                    }
                }
            }
        }

        /// <summary>
        /// Writes entryIndex respectively values (in,out) of lookup table with type "type" to application device
        /// </summary>
        /// <param name="entryIndex">Index of the lookup table</param>
        /// <param name="type">LookUpType as enum</param>
        public void DownloadEntry(DriveAxis axis, byte entryIndex, LookUpType type)
        {
            // Rebinds this entry to the given axis and index by clearing and re-registering its
            // key map, so an entry can be written to a position other than the one it was built
            // for.
            Axis = axis;
            propertyMap.Clear();
            // The switch uses the type argument, not the type stored at construction. Every table
            // except LU_ELECTROMAGNET writes the drive value LookupInGS, which is never rounded
            // itself, while electromagnet tables write LookupInEM.
            switch (type)
            {
                case LookUpType.LU_GANTRY:
                    AddProperty("LookupInGS", "gantryLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "gantryLookupOut[" + entryIndex.ToString() + "]");

                    UpdateObjectDictionary("LookupInGS", LookupInGS);
                    break;

                case LookUpType.LU_WIND:
                    AddProperty("LookupInGS", "generatorSpeedInput[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "turbinePowerOutput[" + entryIndex.ToString() + "]");

                    UpdateObjectDictionary("LookupInGS", LookupInGS);
                    break;

                case LookUpType.GS_POSITION:
                    AddProperty("LookupInGS", "PosLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "PosLookupOut[" + entryIndex.ToString() + "]");

                    UpdateObjectDictionary("LookupInGS", LookupInGS);
                    break;

                case LookUpType.GS_VELOCITY:
                    AddProperty("LookupInGS", "VelLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "VelLookupOut[" + entryIndex.ToString() + "]");

                    UpdateObjectDictionary("LookupInGS", LookupInGS);
                    break;

                case LookUpType.LU_ELECTROMAGNET:
                    AddProperty("LookupInEM", "AmpLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "AmpLookupOut[" + entryIndex.ToString() + "]");

                    UpdateObjectDictionary("LookupInEM", LookupInEM);
                    break;

                case LookUpType.GS_PRESSURE:
                    AddProperty("LookupInGS", "PresLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "PresLookupOut[" + entryIndex.ToString() + "]");

                    UpdateObjectDictionary("LookupInGS", LookupInGS);
                    break;

                case LookUpType.GS_PRESSURE_2:
                    AddProperty("LookupInGS", "PresLookupIn2[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "PresLookupOut2[" + entryIndex.ToString() + "]");

                    UpdateObjectDictionary("LookupInGS", LookupInGS);
                    break;

                case LookUpType.LU_THETA:
                    AddProperty("LookupInGS", "LUT_theta_offset_in[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "LUT_theta_offset_out[" + entryIndex.ToString() + "]");

                    UpdateObjectDictionary("LookupInGS", LookupInGS);
                    break;


                case LookUpType.LU_FW:
                    AddProperty("LookupInGS", "fwLUTIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "fwLUTOut[" + entryIndex.ToString() + "]");

                    UpdateObjectDictionary("LookupInGS", LookupInGS);
                    break;
            }

            // Output is written last for every type, using the value already filtered by the
            // LookupOut setter.
            UpdateObjectDictionary("LookupOut", LookupOut);
        }

        /// <summary>
        /// The parameterless form registers no drive keys and sets a nonzero starting output
        /// through the LookupOut setter.
        /// </summary>
        public LookUpEntry()
        {
            LookupOut = 1;
        }

    }
}
