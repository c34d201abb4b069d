/*
 * Holds a firmware version triple together with its release-candidate flag, product configuration
 * and bus protocol. The string constructor classifies a firmware name by substring tags and parses
 * the first dotted number triple in it, and ToString builds a name back from the fields. The
 * comparison operators order versions by major, then minor, then revision, and they ignore the
 * flag, the configuration and the protocol.
 */
namespace BootLoaderEtherCAT.Model
{
    public class SoftwareVersion
    {
        /// <summary>
        /// ComConfiguration is not set here and keeps its enum default.
        /// </summary>
        public SoftwareVersion()
        {
            MajorVersion = 0;
            MinorVersion = 0;
            Revision = 0;
            ReleaseCandidate = false;
            Configuration = SoftwareConfiguration.UNKNOWN;
        }

        /// <summary>
        /// Tag tests run in order and a later match overwrites an earlier one, so a name containing
        /// both "psu" and "ds2020" ends as DS2020. If no tag matches, Configuration keeps its enum
        /// default.
        /// </summary>
        public SoftwareVersion(string versionName)
        {
            versionName = versionName.ToLower();

            if (versionName.Contains("psu"))
                Configuration = SoftwareConfiguration.POWER_SUPPLY;

            if (versionName.Contains("ds2020"))
                Configuration = SoftwareConfiguration.DS2020;

            if (versionName.Contains("dr2020"))
                Configuration = SoftwareConfiguration.DR2020;

            if (versionName.Contains("di2020"))
                Configuration = SoftwareConfiguration.DI2020;

            if (versionName.Contains("dm2020"))
            {
                // Within dm2020 the "sa" test comes first, so a name containing "sa" anywhere is
                // single-axis even if it also holds "dam" or "das". Without "can", the protocol is
                // EtherCAT.
                if (versionName.Contains("sa"))
                {
                    if (versionName.Contains("can"))
                    {
                        Configuration = SoftwareConfiguration.CAN_SINGLE_AXIS;
                        ComConfiguration = ProtocolConfigurationEnum.CAN;
                    }
                    else
                    {
                        Configuration = SoftwareConfiguration.ECAT_SINGLE_AXIS;
                        ComConfiguration = ProtocolConfigurationEnum.ECAT;
                    }
                }
                else if (versionName.Contains("dam"))
                {
                    if (versionName.Contains("can"))
                    {
                        Configuration = SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER;
                        ComConfiguration = ProtocolConfigurationEnum.CAN;

                        // The CAN double-axis master gets a fixed 0.1.2 and returns at once, so
                        // the version parsing and release-candidate test below are skipped for it.
                        MajorVersion = 0;
                        MinorVersion = 1;
                        Revision = 2;

                        return;
                    }
                    else
                    {
                        Configuration = SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER;
                        ComConfiguration = ProtocolConfigurationEnum.ECAT;
                    }
                }
                else if (versionName.Contains("das"))
                {
                    Configuration = SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE;
                    ComConfiguration = ProtocolConfigurationEnum.ECAT;
                }
            }

            if (versionName.Contains("dw2020"))
            {
                // The most specific tags come first: "gen_dam_" and "gen_das_" also contain
                // "gen_", so they must stay above that test.
                if (versionName.Contains("gen_dam_"))
                {
                    Configuration = SoftwareConfiguration.GEN_DAM;
                    ComConfiguration = ProtocolConfigurationEnum.ECAT;
                }

                else if (versionName.Contains("gen_das_"))
                {
                    Configuration = SoftwareConfiguration.GEN_DAS;
                    ComConfiguration = ProtocolConfigurationEnum.ECAT;
                }

                else if (versionName.Contains("gen_") || versionName.Contains("mot_"))
                {
                    Configuration = SoftwareConfiguration.GEN;
                    ComConfiguration = ProtocolConfigurationEnum.ECAT;
                }

                else if (versionName.Contains("grid_") || versionName.Contains("afe_"))
                {
                    // Grid and AFE builds are marked CAN, unlike the other dw2020 branches.
                    Configuration = SoftwareConfiguration.GRID;
                    ComConfiguration = ProtocolConfigurationEnum.CAN;
                }
            }

            System.Text.RegularExpressions.Regex versionRegex = new System.Text.RegularExpressions.Regex("[0-9]+[.][0-9]+[.][0-9]+");
            string bestMatch = versionRegex.Match(versionName).Value;
            // With no dotted triple the name parses as 0.0.0, so "dm2020_psu" gives 0, 0 and 0.
            if (bestMatch.Length == 0) bestMatch = "0.0.0";
            int firstDot = bestMatch.IndexOf('.');
            int secondDot = bestMatch.IndexOf('.', firstDot + 1);

            // Example: in "dm2020_dam_2.3.14rc_ecat" the match is "2.3.14", with dots at indexes 1
            // and 3, which gives 2, 3 and 14; the "rc" then sets ReleaseCandidate.
            MajorVersion = System.UInt16.Parse(bestMatch.Substring(0, firstDot));
            MinorVersion = System.UInt16.Parse(bestMatch.Substring(firstDot + 1, secondDot - firstDot - 1));
            Revision = System.UInt16.Parse(bestMatch.Substring(secondDot + 1));

            // Any "rc" substring counts, wherever it appears in the lowercased name.
            ReleaseCandidate = versionName.Contains("rc");
        }

        public SoftwareVersion(System.UInt16 MajorVersion, System.UInt16 MinorVersion, System.UInt16 Revision)
        {
            this.MajorVersion = MajorVersion;
            this.MinorVersion = MinorVersion;
            this.Revision = Revision;
            this.ReleaseCandidate = false;
            this.Configuration = SoftwareConfiguration.UNKNOWN;
        }

        public System.UInt16 MajorVersion { get; set; }
        public System.UInt16 MinorVersion { get; set; }
        public System.UInt16 Revision { get; set; }
        public bool ReleaseCandidate { get; set; }
        public SoftwareConfiguration Configuration { get; set; }
        public ProtocolConfigurationEnum ComConfiguration { get; set; }

        /// <summary>
        /// Builds a prefix, then the version, then a protocol suffix. For example, DS2020 at 1.2.3
        /// as a release candidate gives "ds2020_sa1.2.3rc_". UNKNOWN at 1.2.3 without the flag has
        /// no prefix or suffix and gives only "1.2.3_".
        /// </summary>
        public override string ToString()
        {
            string stringConfig = string.Empty;

            switch (Configuration)
            {
                case SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE:
                case SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE:
                    stringConfig = "dm2020_das";
                    break;
                case SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER:
                case SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER:
                    stringConfig = "dm2020_dam";
                    break;
                case SoftwareConfiguration.ECAT_SINGLE_AXIS:
                case SoftwareConfiguration.CAN_SINGLE_AXIS:
                    stringConfig = "dm2020_sa";
                    break;
                case SoftwareConfiguration.GEN_DAM:
                    stringConfig = "dw2020_gen_dam";
                    break;
                case SoftwareConfiguration.GEN_DAS:
                    stringConfig = "dw2020_gen_das";
                    break;
                case SoftwareConfiguration.GEN:
                    stringConfig = "dw2020_gen";
                    break;
                case SoftwareConfiguration.GRID:
                    stringConfig = "dw2020_grid";
                    break;
                case SoftwareConfiguration.DS2020:
                    stringConfig = "ds2020_sa";
                    break;
                case SoftwareConfiguration.DR2020:
                    stringConfig = "dr2020_sa";
                    break;
                case SoftwareConfiguration.DI2020:
                    stringConfig = "di2020_sa";
                    break;
                case SoftwareConfiguration.POWER_SUPPLY:
                    stringConfig = "dm2020";
                    break;
            }

            if (ReleaseCandidate)
                stringConfig += MajorVersion.ToString() + "." + MinorVersion.ToString() + "." + Revision.ToString() + "rc_";
            else
                stringConfig += MajorVersion.ToString() + "." + MinorVersion.ToString() + "." + Revision.ToString() + "_";

            // Only the double-axis, single-axis, wind and power-supply configurations get a
            // suffix. DS2020, DR2020, DI2020 and UNKNOWN end with the version part.
            switch (Configuration)
            {
                case SoftwareConfiguration.ECAT_SINGLE_AXIS:
                case SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER:
                case SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE:
                    stringConfig += "_ecat";
                    break;

                case SoftwareConfiguration.CAN_SINGLE_AXIS:
                case SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER:
                case SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE:
                    stringConfig += "_can";
                    break;

                case SoftwareConfiguration.GEN_DAM:
                case SoftwareConfiguration.GEN_DAS:
                case SoftwareConfiguration.GEN:
                case SoftwareConfiguration.GRID:
                    stringConfig += "_wind";
                    break;

                case SoftwareConfiguration.POWER_SUPPLY:
                    stringConfig += "_psu";
                    break;
            }

            return stringConfig;
        }
        /// <summary>
        /// Compares only the three version numbers, so objects with different configurations or
        /// release-candidate flags are equal when the numbers match. Two null operands are equal,
        /// and a single null operand is unequal.
        /// </summary>
        public static bool operator == (SoftwareVersion x, SoftwareVersion y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return false;
            if ((x.MajorVersion == y.MajorVersion) &&
                (x.MinorVersion == y.MinorVersion) &&
                (x.Revision == y.Revision))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Mirrors == case by case, so x != y is always the negation of x == y.
        /// </summary>
        public static bool operator !=(SoftwareVersion x, SoftwareVersion y)
        {
            if (ReferenceEquals(x, y)) return false;
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return true;
            if ((x.MajorVersion != y.MajorVersion) ||
                (x.MinorVersion != y.MinorVersion) ||
                (x.Revision != y.Revision))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The == call handles identical references, including two nulls. Past it, a single null
        /// operand throws NullReferenceException on the field access. Example: 1.4.0 &gt;= 1.3.9
        /// returns true at the minor check, since the majors match and 4 &gt; 3.
        /// </summary>
        public static bool operator >= (SoftwareVersion x, SoftwareVersion y)
        {
            if (x == y) return true;
            if (x.MajorVersion > y.MajorVersion) return true;
            if (x.MajorVersion < y.MajorVersion) return false;
            if (x.MinorVersion > y.MinorVersion) return true;
            if (x.MinorVersion < y.MinorVersion) return false;
            if (x.Revision >= y.Revision) return true;

            return false;
        }

        /// <summary>
        /// Works like &gt;= in reverse: the first differing field decides, and equal numbers return
        /// true at the revision test.
        /// </summary>
        public static bool operator <= (SoftwareVersion x, SoftwareVersion y)
        {
            if (x == y) return true;
            if (x.MajorVersion < y.MajorVersion) return true;
            if (x.MajorVersion > y.MajorVersion) return false;
            if (x.MinorVersion < y.MinorVersion) return true;
            if (x.MinorVersion > y.MinorVersion) return false;
            if (x.Revision <= y.Revision) return true;

            return false;
        }

        /// <summary>
        /// The strict comparisons have no null handling, so a null operand on either side throws
        /// NullReferenceException.
        /// </summary>
        public static bool operator >(SoftwareVersion x, SoftwareVersion y)
        {
            if (x.MajorVersion > y.MajorVersion) return true;
            if (x.MajorVersion < y.MajorVersion) return false;
            if (x.MinorVersion > y.MinorVersion) return true;
            if (x.MinorVersion < y.MinorVersion) return false;
            if (x.Revision > y.Revision) return true;

            return false;
        }

        /// <summary>
        /// Example: 2.0.1 &lt; 2.1.0 is true at the minor check, while 2.1.0 &lt; 2.1.0 reaches the
        /// end and returns false.
        /// </summary>
        public static bool operator <(SoftwareVersion x, SoftwareVersion y)
        {
            if (x.MajorVersion < y.MajorVersion) return true;
            if (x.MajorVersion > y.MajorVersion) return false;
            if (x.MinorVersion < y.MinorVersion) return true;
            if (x.MinorVersion > y.MinorVersion) return false;
            if (x.Revision < y.Revision) return true;

            return false;
        }
    }
}
