/*
 * Turns a software or file name into a product line, configuration, protocol, X.Y.Z numbers and a
 * release-candidate flag, and ToString builds a name back from those fields. Parsing lowercases
 * the text and runs a separate substring test for each product family, so a later matching block
 * overwrites fields an earlier one set. It then takes the first digits.digits.digits match as the
 * version. The comparison operators look only at MajorVersion, MinorVersion and Revision and
 * ignore configuration, product line, flags and name.
 */
using System;
using System.Linq;

namespace Valrolor.DriveManager.Model
{
    public class SoftwareVersion
    {
        /// <summary>
        /// Empty version: 0.0.0, no release candidate, UNKNOWN configuration, product line NONE and
        /// an empty name. ComConfiguration keeps its enum default.
        /// </summary>
        public SoftwareVersion()
        {
            this.MajorVersion = 0;
            this.MinorVersion = 0;
            this.Revision = 0;
            this.ReleaseCandidate = false;
            this.Configuration = SoftwareConfiguration.UNKNOWN;
            this.ProductLine = ProductLineEnum.NONE;

            this.CompleteSoftwareName = string.Empty;
        }
        #region Constructor and Init
        public SoftwareVersion(string versionName)
        {
            // The name is stored before lowercasing, so CompleteSoftwareName keeps its original
            // case. A null argument throws NullReferenceException at ToLower.
            this.CompleteSoftwareName = versionName;

            versionName = versionName.ToLower();

            // These family blocks are independent ifs, not else-ifs. For example,
            // "dm2020_psu1.0.0" first gets POWER_SUPPLY and PSU here. The dm2020 block then
            // changes ProductLine to DM2020, but none of its sub-branches match, so Configuration
            // stays POWER_SUPPLY.
            if (versionName.Contains("psu")) // created by default
            {
                this.Configuration = SoftwareConfiguration.POWER_SUPPLY;
                this.ProductLine = ProductLineEnum.PSU;
            }

            #region DS2020
            if (versionName.Contains("ds2020")) // created by default
            {
                this.Configuration = SoftwareConfiguration.DS2020;
                this.ProductLine = ProductLineEnum.DS2020;

                // The test is for "sp" anywhere in the name, for example "ds2020_sp1.0.0" gives
                // PUMP_DS. This block never sets ComConfiguration, so ToString's suffix for DS2020
                // and PUMP_DS depends on whatever value that property holds.
                if (versionName.Contains("sp"))
                {
                    this.Configuration = SoftwareConfiguration.PUMP_DS;
                }
            }
            #endregion

            #region DR2020
            // DR2020 sets no ComConfiguration, so the suffix ToString adds for it depends on that
            // property's existing value.
            if (versionName.Contains("dr2020")) // created by default
            {
                this.ProductLine = ProductLineEnum.DR2020;

                this.Configuration = SoftwareConfiguration.DR2020;
            }
            #endregion

            #region DI2020
            // "small" anywhere selects DI2020_SMALL. "ecat" is tested before "can", so a name
            // containing both is treated as ECAT.
            if (versionName.Contains("di2020"))
            {
                if (versionName.Contains("small"))
                {
                    this.ProductLine = ProductLineEnum.DI2020_SMALL;
                }
                else
                {
                    this.ProductLine = ProductLineEnum.DI2020;
                }

                this.Configuration = SoftwareConfiguration.DI2020; // created by default

                if (versionName.Contains("ecat"))
                {
                    this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                }
                else if (versionName.Contains("can"))
                {
                    this.ComConfiguration = ProtocolConfigurationEnum.CAN;
                }
            }
            #endregion

            #region DE2020
            // The match is on "dse2020". Here "can" is tested before "ecat", the reverse of the
            // DI2020 block, so a name containing both is treated as CAN.
            if (versionName.Contains("dse2020")) // created by default
            {
                this.Configuration = SoftwareConfiguration.DE2020;
                this.ProductLine = ProductLineEnum.DE2020;

                if (versionName.Contains("can"))
                {
                    this.ComConfiguration = ProtocolConfigurationEnum.CAN;
                }
                else if (versionName.Contains("ecat"))
                {
                    this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                }
            }
            #endregion

            #region DM2020

            // The order of the tests matters because the markers overlap: "sp_sa" also contains
            // "sa", so "sp" is checked first, and within each branch a name without "can" defaults
            // to ECAT. If a branch's inner tests all fail, Configuration keeps its earlier value.
            if (versionName.Contains("dm2020"))
            {
                this.ProductLine = ProductLineEnum.DM2020;

                // Under "sp", a name with none of "sa", "dam" or "das" sets ProductLine only and
                // leaves Configuration unchanged.
                if (versionName.Contains("sp"))
                {
                    if (versionName.Contains("sa"))
                    {
                        if (versionName.Contains("can"))
                        {
                            this.Configuration = SoftwareConfiguration.PUMP_DM_SINGLE;
                            this.ComConfiguration = ProtocolConfigurationEnum.CAN;
                        }
                        else
                        {
                            this.Configuration = SoftwareConfiguration.PUMP_DM_SINGLE;
                            this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                        }
                    }
                    else if (versionName.Contains("dam"))
                    {
                        if (versionName.Contains("can"))
                        {
                            this.Configuration = SoftwareConfiguration.PUMP_DM_MASTER;
                            this.ComConfiguration = ProtocolConfigurationEnum.CAN;
                        }
                        else
                        {
                            this.Configuration = SoftwareConfiguration.PUMP_DM_MASTER;
                            this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                        }
                    }
                    else if (versionName.Contains("das"))
                    {
                        if (versionName.Contains("can"))
                        {
                            this.Configuration = SoftwareConfiguration.PUMP_DM_SLAVE;
                            this.ComConfiguration = ProtocolConfigurationEnum.CAN;
                        }
                        else
                        {
                            this.Configuration = SoftwareConfiguration.PUMP_DM_SLAVE;
                            this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                        }
                    }
                }

                else if (versionName.Contains("em"))
                {
                    // All three tests need "ecat", so an "em" name without it leaves Configuration
                    // and ComConfiguration untouched. Whichever tests match, the result is always
                    // ELECTRO_MAGNET over ECAT.
                    if (versionName.Contains("dam") && versionName.Contains("ecat"))
                    {
                        this.Configuration = SoftwareConfiguration.ELECTRO_MAGNET;
                        this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                    }
                    if (versionName.Contains("das") && versionName.Contains("ecat"))
                    {
                        this.Configuration = SoftwareConfiguration.ELECTRO_MAGNET;
                        this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                    }
                    if (versionName.Contains("sa") && versionName.Contains("ecat"))
                    {
                        this.Configuration = SoftwareConfiguration.ELECTRO_MAGNET; 
                        this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                    }

                }

                else if (versionName.Contains("sa"))
                {
                    // For example, "dm2020_sa_ecat1.0.0" has no "can" and becomes ECAT_SINGLE_AXIS
                    // over ECAT.
                    if (versionName.Contains("can"))
                    {
                        this.Configuration = SoftwareConfiguration.CAN_SINGLE_AXIS; // dm2020_sa_ecat or dm2020_sa_can
                        this.ComConfiguration = ProtocolConfigurationEnum.CAN;
                    }
                    else
                    {
                        this.Configuration = SoftwareConfiguration.ECAT_SINGLE_AXIS;
                        this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                    }
                }




                else if (versionName.Contains("dam"))
                {
                    if (versionName.Contains("can"))
                    {
                        this.Configuration = SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER; // dm2020_dam_ecat or dm2020_dam_can
                        this.ComConfiguration = ProtocolConfigurationEnum.CAN;

                        //For policheduler in CAN: 
                        this.MajorVersion = 0;
                        this.MinorVersion = 1;
                        this.Revision = 2;
                        // This early return skips the DW2020 block, the version regex and the
                        // release-candidate test. So "dm2020_dam_can1.2.3_rc" ends up as 0.1.2
                        // with ReleaseCandidate false.
                        return;
                    }
                    else
                    {
                        this.Configuration = SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER;
                        this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                    }
                }
                else if (versionName.Contains("das"))
                {
                    // Both properties are chosen by the same "can" test, so configuration and
                    // protocol always agree: "dm2020_das_can" gives CAN_DOUBLE_AXIS_SLAVE over
                    // CAN, and anything else gives the ECAT pair.
                    this.Configuration = versionName.Contains("can") ? SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE : SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE; // dm2020_das_ecat or dm2020_das_can
                    this.ComConfiguration = versionName.Contains("can") ? ProtocolConfigurationEnum.CAN : ProtocolConfigurationEnum.ECAT;
                }

            }
            #endregion

            #region DW2020
            if (versionName.Contains("dw2020"))
            {
                /*
                 * dw2020_gen_dam1.1.0
                 * dw2020_gen_das1.1.0
                 * dw2020_gen1.1.0
                 * dw2020_gen1.1.0_rc1
                 * dw2020_grid1.1.0
                 * dw2020_grid1.1.0_rc1
                */
                this.ProductLine = ProductLineEnum.DW2020;

                // "gen_dam" and "gen_das" are tested before "gen_" because both contain it. GEN
                // needs the literal "gen_", and grid is the only DW2020 variant set to CAN.
                if (versionName.Contains("gen_dam"))
                {
                    this.Configuration = SoftwareConfiguration.GEN_DAM;
                    this.ComConfiguration = ProtocolConfigurationEnum.ECAT;

                }
                else if (versionName.Contains("gen_das"))
                {
                    this.Configuration = SoftwareConfiguration.GEN_DAS;
                    this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                }
                else if (versionName.Contains("gen_"))
                {
                    this.Configuration = SoftwareConfiguration.GEN;
                    this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                }
                else if (versionName.Contains("grid"))
                {
                    this.Configuration = SoftwareConfiguration.GRID;
                    this.ComConfiguration = ProtocolConfigurationEnum.CAN;
                }
            }
            #endregion

            // DW2020 Versions: dw2020_<aerogen_dam or aerogen_das  or aerogenderated or wind or gridfrt or gridcentralized>vX.X.X_rcXXXX
            // Ecat default
            // DM2020 Versions: dm2020_<sa or dam or das or sp_sa or sp_dam or sp_das>vX.X.X_rcXXXX  <ecat or can >
            // stop version ecat = dm2020_sp_sa_ecat.bins
            // ecat v.5.3: dm2020_das_ecat1.1.0_rc0145.bins
            // can v.5.3: dm2020_sa_can.5.3
            // DS2020 Versions: ds2020_<sa or sp>vX.X.X_rcXXXX
            // ecat
            // DW2020 Versions: dw2020_<gen_dam or gen_das  or gen or grid>vX.X.X_rcXXXX
            // ecat
            // DR2020 > no File system versions just programm versions
            // DI2020 Versions: di2020_<sa>vX.X.X_rcXXXX
            // cat = di2020_sa_ecat.bins
            // D2020 Versions: dse2020_<sa>vX.X.X_rcXXXX
            // can
            #region REGEX
            // Match a string like "vX.X.X"
            System.Text.RegularExpressions.Regex reVersion = new System.Text.RegularExpressions.Regex("[0-9]+[.][0-9]+[.][0-9]+");
            // The first run of digits.digits.digits anywhere in the name is taken. For example,
            // "dm2020_das_ecat1.1.0_rc0145.bins" yields "1.1.0", while "dm2020_sa_can.5.3" has
            // only two numbers after its dots and finds no match.
            string version = reVersion.Match(versionName).Value;
            // With no match the numbers default to 0.0.0, so the parsing below always gets text
            // with two dots.
            if (version.Length == 0) version = "0.0.0";

            // Splits the text at its first two dots. For "12.3.45", the dots are at positions 2
            // and 4, giving "12", then a one-character slice "3", then "45".
            int pointLoc = version.IndexOf('.');
            int pointLoc2 = version.IndexOf('.', pointLoc + 1);

            // UInt16.Parse throws OverflowException for any part above 65535, for example
            // "70000.1.0".
            this.MajorVersion = UInt16.Parse(version.Substring(0, pointLoc));
            this.MinorVersion = UInt16.Parse(version.Substring(pointLoc + 1, pointLoc2 - pointLoc - 1));
            this.Revision = UInt16.Parse(version.Substring(pointLoc2 + 1));
            #endregion

            // True whenever "rc" appears anywhere in the lowercased name, not only as an "_rc"
            // suffix.
            this.ReleaseCandidate = versionName.Contains("rc");
        }

        /// <summary>
        /// Sets only the three numbers. ProductLine and ComConfiguration keep their enum defaults,
        /// which is enough for the comparison operators.
        /// </summary>
        public SoftwareVersion(ushort MajorVersion, ushort MinorVersion, ushort Revision)
        {
            this.MajorVersion = MajorVersion;
            this.MinorVersion = MinorVersion;
            this.Revision = Revision;
            this.ReleaseCandidate = false;

            this.Configuration = SoftwareConfiguration.UNKNOWN;
            this.CompleteSoftwareName = string.Empty;
        }

        #endregion
        #region Var
        public ushort MajorVersion { get; set; }
        public ushort MinorVersion { get; set; }
        public ushort Revision { get; set; }
        public bool ReleaseCandidate { get; set; }
        public SoftwareConfiguration Configuration { get; set; }

        public ProtocolConfigurationEnum ComConfiguration { get; set; }

        public ProductLineEnum ProductLine { get; set; }

        public string CompleteSoftwareName { get; set; }


        #endregion
        #region Methods

        /// <summary>
        /// This function is used to parse SoftwareVersion to string.
        /// For Eth communication correct working (wind need special naming)
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Builds the name in three stages: a prefix chosen by Configuration, then the version
            // and "_rc" for release candidates, then a protocol or family suffix. Configurations
            // with no case here, such as DE2020, ELECTRO_MAGNET or UNKNOWN, leave the prefix
            // empty.
            string version = string.Empty;
            switch (this.Configuration)
            {
                case SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE:
                case SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE:
                case SoftwareConfiguration.PUMP_DM_SLAVE:
                    // DM2020 prefixes carry no version numbers, so a non-release
                    // ECAT_DOUBLE_AXIS_SLAVE becomes just "dm2020_das_ecat".
                    version = "dm2020_das"; //Common for ECAT and CAN
                    break;
                case SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER:
                case SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER:
                case SoftwareConfiguration.PUMP_DM_MASTER:
                    version = "dm2020_dam";
                    break;
                case SoftwareConfiguration.ECAT_SINGLE_AXIS:
                case SoftwareConfiguration.CAN_SINGLE_AXIS:
                case SoftwareConfiguration.PUMP_DM_SINGLE:
                    version = "dm2020_sa";
                    break;
                case SoftwareConfiguration.GEN_DAM:
                    version = "dw2020_gen_dam" + this.MajorVersion.ToString() + "." + this.MinorVersion.ToString() + "." + this.Revision.ToString();
                    break;
                case SoftwareConfiguration.GEN_DAS:
                    version = "dw2020_gen_das" + this.MajorVersion.ToString() + "." + this.MinorVersion.ToString() + "." + this.Revision.ToString();
                    break;
                case SoftwareConfiguration.GEN:
                    version = "dw2020_gen" + this.MajorVersion.ToString() + "." + this.MinorVersion.ToString() + "." + this.Revision.ToString();
                    break;
                case SoftwareConfiguration.GRID:
                    version = "dw2020_grid" + this.MajorVersion.ToString() + "." + this.MinorVersion.ToString() + "." + this.Revision.ToString();
                    break;
                case SoftwareConfiguration.DS2020:
                case SoftwareConfiguration.PUMP_DS:
                    version = "ds2020_sa";
                    break;
                case SoftwareConfiguration.DR2020:
                    version = "dr2020_sa";
                    break;
                case SoftwareConfiguration.DI2020:
                    version = "di2020_sa";
                    break;
                case SoftwareConfiguration.POWER_SUPPLY:
                    // The power-supply name uses the "dm2020" prefix with the version attached
                    // directly, for example "dm20201.0.0_psu".
                    version = "dm2020" + this.MajorVersion.ToString() + "." + this.MinorVersion.ToString() + "." + this.Revision.ToString();
                    break;
            }

            if (this.ReleaseCandidate)
            {
                // The version is added only if the prefix does not already end in a digit. An
                // empty prefix returns '\0' from LastOrDefault, which is not a digit. For example,
                // ECAT_DOUBLE_AXIS_SLAVE at 1.1.0 becomes "dm2020_das1.1.0_rc_ecat", while GEN
                // keeps "dw2020_gen1.1.0_rc_wind" without repeating the numbers.
                if (!char.IsDigit(version.LastOrDefault()))
                {
                    version += this.MajorVersion.ToString() + "." + this.MinorVersion.ToString() + "." + this.Revision.ToString();
                }
                version += "_rc";
            }

            // PUMP_DM_MASTER, PUMP_DM_SLAVE, DE2020 and ELECTRO_MAGNET have no case here and get
            // no suffix. DS2020, PUMP_DS, PUMP_DM_SINGLE, DR2020 and DI2020 take their suffix from
            // ComConfiguration, and add nothing when it is neither CAN nor ECAT.
            switch (this.Configuration)
            {
                case SoftwareConfiguration.ECAT_SINGLE_AXIS:
                case SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER:
                case SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE:
                    version += "_ecat";
                    break;
                case SoftwareConfiguration.CAN_SINGLE_AXIS:
                case SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER:
                case SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE:
                    version += "_can";
                    break;
                case SoftwareConfiguration.GEN_DAM:
                case SoftwareConfiguration.GEN_DAS:
                case SoftwareConfiguration.GEN:
                case SoftwareConfiguration.GRID:
                    version += "_wind";
                    break;
                case SoftwareConfiguration.POWER_SUPPLY:
                    version += "_psu";
                    break;
                case SoftwareConfiguration.DS2020:
                case SoftwareConfiguration.PUMP_DS:
                case SoftwareConfiguration.PUMP_DM_SINGLE:
                    {
                        switch (this.ComConfiguration)
                        {
                            case ProtocolConfigurationEnum.CAN:
                                version += "_can";
                                break;
                            case ProtocolConfigurationEnum.ECAT:
                                version += "_ecat";
                                break;
                        }

                    }
                    break;
                case SoftwareConfiguration.DR2020:
                    {
                        switch (this.ComConfiguration)
                        {
                            case ProtocolConfigurationEnum.CAN:
                                version += "_can";
                                break;
                            case ProtocolConfigurationEnum.ECAT:
                                version += "_ecat";
                                break;
                        }
                    }
                    break;
                case SoftwareConfiguration.DI2020:
                    {
                        switch (this.ComConfiguration)
                        {
                            case ProtocolConfigurationEnum.CAN:
                                version += "_can";
                                break;
                            case ProtocolConfigurationEnum.ECAT:
                                version += "_ecat";
                                break;
                        }
                    }
                    break;
            }

            return version;
        }

        #region Overloads     
        public static bool operator ==(SoftwareVersion x, SoftwareVersion y)
        {
            // Two null references, or one object compared with itself, count as equal. One null
            // operand gives false. Otherwise only the three numbers are compared, so
            // "dm2020_sa_can" and "dw2020_grid" at the same version are equal.
            if (ReferenceEquals(x, y) || (!ReferenceEquals(x, null) && !ReferenceEquals(y, null) && x.MajorVersion == y.MajorVersion && x.MinorVersion == y.MinorVersion && x.Revision == y.Revision))
            {
                return true;
            }
            return false;
        }

        public static bool operator !=(SoftwareVersion x, SoftwareVersion y)
        {
            // Defined as the negation of == and so follows its null rules.
            if (!(x == y))
            {
                return true;
            }
            return false;
        }

        public static bool operator >=(SoftwareVersion x, SoftwareVersion y)
        {
            // Equal versions and two nulls return true here. If exactly one operand is null, the
            // field reads that follow throw NullReferenceException. The final return false is
            // reached only when all three numbers match, which == has already handled.
            if (x == y)
            {
                return true;
            }
            if (x.MajorVersion > y.MajorVersion)
            {
                return true;
            }
            if (x.MajorVersion < y.MajorVersion)
            {
                return false;
            }
            if (x.MinorVersion > y.MinorVersion)
            {
                return true;
            }
            if (x.MinorVersion < y.MinorVersion)
            {
                return false;
            }
            if (x.Revision > y.Revision)
            {
                return true;
            }
            if (x.Revision < y.Revision)
            {
                return false;
            }
            return false;
        }

        public static bool operator <=(SoftwareVersion x, SoftwareVersion y)
        {
            // Mirror of >= with the comparisons reversed and the same null behaviour. For example,
            // 1.2.0 <= 1.10.0 is true at the minor step, because numbers compare as integers, not
            // text.
            if (x == y)
            {
                return true;
            }
            if (x.MajorVersion < y.MajorVersion)
            {
                return true;
            }
            if (x.MajorVersion > y.MajorVersion)
            {
                return false;
            }
            if (x.MinorVersion < y.MinorVersion)
            {
                return true;
            }
            if (x.MinorVersion > y.MinorVersion)
            {
                return false;
            }
            if (x.Revision < y.Revision)
            {
                return true;
            }
            if (x.Revision > y.Revision)
            {
                return false;
            }
            return false;
        }

        public static bool operator >(SoftwareVersion x, SoftwareVersion y)
        {
            // Lexicographic over major, then minor, then revision; for example, 1.2.3 > 1.2.0 is
            // decided at the revision step. Equal versions return false. Without the == check, any
            // null operand throws NullReferenceException.
            if (x.MajorVersion > y.MajorVersion)
            {
                return true;
            }
            if (x.MajorVersion < y.MajorVersion)
            {
                return false;
            }
            if (x.MinorVersion > y.MinorVersion)
            {
                return true;
            }
            if (x.MinorVersion < y.MinorVersion)
            {
                return false;
            }
            if (x.Revision > y.Revision)
            {
                return true;
            }

            if (x.Revision <= y.Revision)
            {
                return false;
            }

            return false;
        }

        public static bool operator <(SoftwareVersion x, SoftwareVersion y)
        {
            // Strict mirror of >: equal versions return false, and any null operand throws
            // NullReferenceException at the first field read.
            if (x.MajorVersion < y.MajorVersion)
            {
                return true;
            }
            if (x.MajorVersion > y.MajorVersion)
            {
                return false;
            }
            if (x.MinorVersion < y.MinorVersion)
            {
                return true;
            }
            if (x.MinorVersion > y.MinorVersion)
            {
                return false;
            }
            if (x.Revision < y.Revision)
            {
                return true;
            }
            if (x.Revision >= y.Revision)
            {
                return false;
            }
            return false;
        }

        #endregion
        #endregion

        /// <summary>
        /// Defaults to false, and none of the constructors here set it, so it changes only through
        /// its setter.
        /// </summary>
        public bool SupportFPGAUpdates { get; set; } = false;
    }
}
