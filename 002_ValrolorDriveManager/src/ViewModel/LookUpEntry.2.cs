/*
 * Sorting and editing of lookup-table points for a drive axis. LookUpEntryList sorts its entries
 * by LookupIn, either all of them or only the first count, and then rebinds any bound view. Each
 * LookUpEntry keeps one table point as an input in drive units (LookupInGS), the same input in
 * user units (LookupIn), an unscaled input (LookupInEM) and an output (LookupOut). The constructor
 * picks the indexed object names and the unit factors according to the table type. DownloadEntry
 * rebinds the entry to an axis and index, and then writes the input first and the output second.
 */
namespace Valrolor.DriveManager.ViewModel
{
    using Valrolor.DriveManager.Resources;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class LookUpEntryList : BindingList<LookUpEntry>
    {
        protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
        {


            // A BindingList made with its parameterless constructor keeps its items in a List<T>,
            // so the cast returns the bound list itself and Sort reorders the entries in place.
            List<LookUpEntry> items = this.Items as List<LookUpEntry>;
            PropertyComparer<LookUpEntry> pc = new PropertyComparer<LookUpEntry>(property, direction);
            items.Sort(pc);
            // Sorting the inner list raises no ListChanged events, so the reset is what makes
            // bound views reread every item.
            ResetBindings();
        }

        protected void MyApplySortCore(PropertyDescriptor property, ListSortDirection direction, int count)
        {

            List<LookUpEntry> items = this.Items as List<LookUpEntry>;
            PropertyComparer<LookUpEntry> pc = new PropertyComparer<LookUpEntry>(property, direction);


            // Only indices 0 to count-1 are ordered and the rest stay where they are; for example,
            // count 3 in a list of 5 sorts the first three entries. A count larger than the list
            // makes List.Sort throw ArgumentException.
            items.Sort(0, count, pc);
            ResetBindings();
        }


        public void SortByInput(ListSortDirection direction)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(LookUpEntry));
            // Sorting uses the user-unit input, LookupIn, and never LookupInGS or LookupInEM.
            ApplySortCore(properties["LookupIn"], direction);
        }

        public void SortByInput(ListSortDirection direction, int count)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(LookUpEntry));
            MyApplySortCore(properties["LookupIn"], direction, count);
        }
    }


    public class LookUpEntry : AbstractViewModel
    {
        /// <summary>
        /// This field is set only by the three-argument constructor; DownloadEntry takes a type
        /// parameter but does not change it, and LookupOut's setter reads it.
        /// </summary>
        private LookUpType lutType;
        private float lookupInGS;
        public float LookupInGS
        {
            get { return lookupInGS; }
            set
            {
                lookupInGS = value;
                // The user value is derived from the drive value and rounded to two decimals; for
                // example, 100 with FactorIncs2User 0.3333 gives 33.33. Only LookupInGS raises
                // PropertyChanged, not LookupIn.
                lookupIn = (float)(value * FactorIncs2User);
                lookupIn = (float)System.Math.Round(lookupIn, 2);
                OnPropertyChanged("LookupInGS");
            }
        }

        private float lookupInEM;
        public float LookupInEM
        {
            get { return lookupInEM; }
            set
            {
                // The LU_ELECTROMAGNET input is used without the factors: the stored value and
                // lookupIn both become the value rounded to two decimals.
                lookupInEM = (float)System.Math.Round(value, 2);
                lookupIn = value;
                lookupIn = (float)System.Math.Round(lookupIn, 2);
                OnPropertyChanged("LookupInEM");
            }
        }

        private float lookupIn;
        public float LookupIn
        {
            get
            {
                return lookupIn;
            }
            set
            {
                // lookupIn and lookupInEM first take the value unrounded, and then the LookupInGS
                // setter overwrites lookupIn with round(value × FactorUser2Incs × FactorIncs2User,
                // 2); with both factors at 1, 12.3456 ends as 12.35.
                lookupIn = value;
                lookupInEM = value;
                LookupInGS = (float)(value * FactorUser2Incs);
            }
        }

        private float lookupOut = (float)0;
        public float LookupOut
        {
            get
            {
                return lookupOut;
            }
            set
            {
                // For LU_FW the output is always stored as a negative magnitude, so 5 and -5 both
                // become -5.
                if (lutType == LookUpType.LU_FW)
                {
                    lookupOut = -System.Math.Abs(value);

                    OnPropertyChanged("LookupOut");
                }
                else
                {
                    // For all other types a zero is ignored, which leaves the previous output and
                    // raises no notification; LU_THETA is the one type that accepts zero.
                    if (value != 0 || lutType == LookUpType.LU_THETA)
                    {
                        lookupOut = value;

                        OnPropertyChanged("LookupOut");
                    }
                }
            }
        }


        /// <summary>
        /// Both factors default to 1 and are set only by the constructor, which copies them from
        /// the global factor group when the entry is built, so later changes to that group are not
        /// picked up. LU_ELECTROMAGNET keeps 1, and its input does not use them.
        /// </summary>
        public float FactorUser2Incs = 1.0f;
        public float FactorIncs2User = 1.0f;

        public void DownloadEntry(Model.DriveAxis axis, byte entryIndex, LookUpType type)
        {
            Axis = axis;

            // The map is emptied so that the names from the entry's earlier index or type are not
            // kept next to the new ones.
            propertyMap.Clear();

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
                    // Only this type writes its input through LookupInEM; every other type writes
                    // the drive-unit LookupInGS.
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
            // The output is written after the input for every type, using the mapping that the
            // switch has just added.
            UpdateObjectDictionary("LookupOut", LookupOut);
        }


        public LookUpEntry(Model.DriveAxis axis, byte entryIndex, LookUpType type)
            : base(axis, false)
        {
            lutType = type;

            switch (type)
            {
                case LookUpType.LU_GANTRY:
                    AddProperty("LookupInGS", "gantryLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "gantryLookupOut[" + entryIndex.ToString() + "]");
                    FactorUser2Incs = 1.0f;
                    FactorIncs2User = 1.0f;
                    break;
                case LookUpType.LU_WIND:
                    AddProperty("LookupInGS", "generatorSpeedInput[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "turbinePowerOutput[" + entryIndex.ToString() + "]");
                    FactorUser2Incs = 1.0f;
                    FactorIncs2User = 1.0f;
                    break;
                case LookUpType.GS_POSITION:
                    AddProperty("LookupInGS", "PosLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "PosLookupOut[" + entryIndex.ToString() + "]");
                    FactorUser2Incs = (float)Model.DbMgr.DataSet1.Axis.FactorGroup.VelocityUser2Incs_itf;
                    FactorIncs2User = (float)Model.DbMgr.DataSet1.Axis.FactorGroup.VelocityIncs2User_itf;
                    break;
                case LookUpType.GS_VELOCITY:
                    AddProperty("LookupInGS", "VelLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "VelLookupOut[" + entryIndex.ToString() + "]");
                    FactorUser2Incs = (float)Model.DbMgr.DataSet1.Axis.FactorGroup.VelocityUser2Incs_trdVel;
                    FactorIncs2User = (float)Model.DbMgr.DataSet1.Axis.FactorGroup.VelocityIncs2User_trdVel;
                    break;

                case LookUpType.LU_ELECTROMAGNET:
                    AddProperty("LookupInEM", "AmpLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "AmpLookupOut[" + entryIndex.ToString() + "]");
                    break;
                case LookUpType.GS_PRESSURE:
                    AddProperty("LookupInGS", "PresLookupIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "PresLookupOut[" + entryIndex.ToString() + "]");
                    FactorUser2Incs = 1.0f;
                    FactorIncs2User = 1.0f;
                    break;
                case LookUpType.GS_PRESSURE_2:
                    AddProperty("LookupInGS", "PresLookupIn2[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "PresLookupOut2[" + entryIndex.ToString() + "]");
                    FactorUser2Incs = 1.0f;
                    FactorIncs2User = 1.0f;
                    break;
                case LookUpType.LU_THETA:
                    AddProperty("LookupInGS", "LUT_theta_offset_in[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "LUT_theta_offset_out[" + entryIndex.ToString() + "]");
                    FactorUser2Incs = (float)Model.DbMgr.DataSet1.Axis.FactorGroup.VelocityUser2Incs_trdVel;
                    FactorIncs2User = (float)Model.DbMgr.DataSet1.Axis.FactorGroup.VelocityIncs2User_trdVel;
                    break;
                case LookUpType.LU_FW:
                    AddProperty("LookupInGS", "fwLUTIn[" + entryIndex.ToString() + "]");
                    AddProperty("LookupOut", "fwLUTOut[" + entryIndex.ToString() + "]");
                    // LU_FW is the one type that scales its input with the Rpm factors.
                    FactorUser2Incs = (float)Model.DbMgr.DataSet1.Axis.FactorGroup.VelocityUser2Rpm_trdVel;
                    FactorIncs2User = (float)Model.DbMgr.DataSet1.Axis.FactorGroup.VelocityRpm2User_trdVel;
                    break;
            }
        }

        public LookUpEntry()
        {
            // This goes through the setter with lutType left at its default value; since 1 is
            // nonzero, it is stored as 1 unless that default is LU_FW, in which case it is stored
            // as -1.
            LookupOut = 1;
        }
    }
}
