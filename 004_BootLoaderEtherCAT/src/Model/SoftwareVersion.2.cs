/*
 * Holds a firmware version as major, minor and revision numbers, together with a release-candidate
 * flag, a product configuration and a communication protocol. An instance can be built empty, from
 * explicit numbers, or by parsing a file or package name. When parsing, substrings of the
 * lowercased name pick the configuration and the first dotted triple supplies the numbers.
 * ToString rebuilds a name from the configuration and numbers. The comparison operators look only
 * at the three numbers and ignore the flag and both configurations.
 */
using System;
using System.Linq;

namespace BootLoaderEtherCAT.Model
{
    public class SoftwareVersion
    {
        /// <summary>
        /// Yields version 0.0.0 with an UNKNOWN configuration, while ComConfiguration keeps its
        /// enum default.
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
        /// Supported productline names: DM2020_SA_CAN, DM2020_SA_ECAT, DM2020_DAX_CAN, DM2020_DAX_ECAT, DS2020, DI2020, DR2020, PSU
        /// </summary>
        /// <param name="versionName"></param>
        public SoftwareVersion(string versionName)
        {
            // Lowercasing makes every substring test below case-insensitive, so DM2020_SA_ECAT and
            // dm2020_sa_ecat parse the same way. The tests run one after another and are not
            // exclusive, so a later match overwrites an earlier Configuration.
            versionName = versionName.ToLower();
            // The psu, ds2020, dr2020 and di2020 cases set only Configuration, so ComConfiguration
            // keeps whatever value the object already holds.
            if (versionName.Contains("psu"))
            {
                this.Configuration = SoftwareConfiguration.POWER_SUPPLY;
            }
            if (versionName.Contains("ds2020"))
            {
                this.Configuration = SoftwareConfiguration.DS2020;
            }
            if (versionName.Contains("dr2020"))
            {
                this.Configuration = SoftwareConfiguration.DR2020;
            }
            if (versionName.Contains("di2020"))
            {
                this.Configuration = SoftwareConfiguration.DI2020;
            }
            if (versionName.Contains("dm2020"))
            {
                // Inside dm2020 the variant is tested in the order sa, dam, das. The protocol is
                // CAN only when the name contains can and EtherCAT otherwise, and the das variant
                // is always EtherCAT.
                if (versionName.Contains("sa"))
                {
                    if (versionName.Contains("can"))
                    {
                        this.Configuration = SoftwareConfiguration.CAN_SINGLE_AXIS;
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
                        this.Configuration = SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER;
                        this.ComConfiguration = ProtocolConfigurationEnum.CAN;
                        // A CAN double-axis master name gets the fixed numbers 0.1.2 and returns
                        // here, so no version is read from the name and ReleaseCandidate stays
                        // false.
                        MajorVersion = 0;
                        MinorVersion = 1;
                        Revision = 2;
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
                    this.Configuration = SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE;
                    this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                }
            }

            if (versionName.Contains("dw2020"))
            {
                // gen_dam_ and gen_das_ are tested before gen_ because both also contain gen_;
                // testing gen_ first would map them to GEN.
                if (versionName.Contains("gen_dam_"))
                {
                    this.Configuration = SoftwareConfiguration.GEN_DAM;
                    this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                }
                else if (versionName.Contains("gen_das_"))
                {
                    this.Configuration = SoftwareConfiguration.GEN_DAS;
                    this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                }
                else if (versionName.Contains("gen_"))
                {
                    this.Configuration = SoftwareConfiguration.GEN;
                    this.ComConfiguration = ProtocolConfigurationEnum.ECAT;
                }
                else if (versionName.Contains("grid_"))
                {
                    // GRID is the only dw2020 variant that is set to CAN.
                    this.Configuration = SoftwareConfiguration.GRID;
                    this.ComConfiguration = ProtocolConfigurationEnum.CAN;
                }
            }

            //Versionsnummer parsen
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"[0-9]*[.][0-9]*[.][0-9]*");
            // The regex takes the leftmost run of digits, dot, digits, dot, digits. For
            // dm2020_sa_ecat_1.4.12rc it matches 1.4.12, giving Major 1, Minor 4 and Revision 12.
            // With no match Value is empty, IndexOf returns -1 and Substring throws. An empty
            // part, as in .4.12, or a number above 65535 makes ushort.Parse throw.
            string version = r.Match(versionName).Value;
            int i = version.IndexOf('.');
            int j = version.IndexOf('.', i + 1);
            MajorVersion = ushort.Parse(version.Substring(0, i));
            MinorVersion = ushort.Parse(version.Substring(i + 1, j - i - 1));
            Revision = ushort.Parse(version.Substring(j + 1));
            // The rc flag is read from the whole name, not only from the matched version.
            ReleaseCandidate = versionName.Contains("rc");
        }

        /// <summary>
        /// Builds a plain version with no release-candidate flag and an UNKNOWN configuration.
        /// </summary>
        public SoftwareVersion(ushort MajorVersion,ushort MinorVersion,ushort Revision)
        {
            this.MajorVersion = MajorVersion;
            this.MinorVersion = MinorVersion;
            this.Revision = Revision;
            ReleaseCandidate = false;
            Configuration = SoftwareConfiguration.UNKNOWN;
        }

        public ushort MajorVersion { get; set; }
        public ushort MinorVersion { get; set; }
        public ushort Revision { get; set; }
        public bool ReleaseCandidate { get; set; }
        public SoftwareConfiguration Configuration { get; set; }
        public ProtocolConfigurationEnum ComConfiguration { get; set; }

        /// <summary>
        /// Builds the name as prefix, numbers and suffix, all chosen from Configuration. For
        /// ECAT_SINGLE_AXIS 1.4.12 with ReleaseCandidate set, the result is
        /// dm2020_sa1.4.12rc__ecat. CAN and EtherCAT variants share a prefix, so only the suffix
        /// tells them apart. POWER_SUPPLY uses the prefix dm2020 with the suffix _psu, and UNKNOWN
        /// gets neither, giving 0.0.0_.
        /// </summary>
        public override string ToString()
        {
            string s = String.Empty;
            switch (Configuration)
            {
                case SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE:
                    s = "dm2020_das";
                    break;
                case SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE :
                    s = "dm2020_das";
                    break;
                case SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER:
                    s = "dm2020_dam";
                    break;
                case SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER:
                    s = "dm2020_dam";
                    break;
                case SoftwareConfiguration.ECAT_SINGLE_AXIS:
                    s = "dm2020_sa";
                    break;
                case SoftwareConfiguration.CAN_SINGLE_AXIS:
                    s = "dm2020_sa";
                    break;
                case SoftwareConfiguration.GEN_DAM:
                    s = "dw2020_gen_dam";
                    break;
                case SoftwareConfiguration.GEN_DAS:
                    s = "dw2020_gen_das";
                    break;
                case SoftwareConfiguration.GEN:
                    s = "dw2020_gen";
                    break;
                case SoftwareConfiguration.GRID:
                    s = "dw2020_grid";
                    break;
                case SoftwareConfiguration.DS2020:
                    s = "ds2020_sa";
                    break;
                case SoftwareConfiguration.DR2020:
                    s = "dr2020_sa";
                    break;
                case SoftwareConfiguration.DI2020:
                    s = "di2020_sa";
                    break;
                case SoftwareConfiguration.POWER_SUPPLY:
                    s = "dm2020";
                    break;
            }
            if (ReleaseCandidate)
            {
                s += MajorVersion.ToString() + "." + MinorVersion.ToString() + "." + Revision.ToString() + "rc_";
            }
            else
            {
                s += MajorVersion.ToString() + "." + MinorVersion.ToString() + "." + Revision.ToString() + "_";
            }
            // DS2020, DR2020 and DI2020 match no case here, so their names end with the underscore
            // added after the numbers.
            switch (Configuration)
            {
                case SoftwareConfiguration.ECAT_SINGLE_AXIS:
                case SoftwareConfiguration.ECAT_DOUBLE_AXIS_MASTER:
                case SoftwareConfiguration.ECAT_DOUBLE_AXIS_SLAVE:
                    s += "_ecat";
                    break;
                case SoftwareConfiguration.CAN_SINGLE_AXIS:
                case SoftwareConfiguration.CAN_DOUBLE_AXIS_MASTER:
                case SoftwareConfiguration.CAN_DOUBLE_AXIS_SLAVE:
                    s += "_can";
                    break;
                case SoftwareConfiguration.GEN_DAM:
                case SoftwareConfiguration.GEN_DAS:
                case SoftwareConfiguration.GEN:
                case SoftwareConfiguration.GRID:
                    s += "_wind";
                    break;
                case SoftwareConfiguration.POWER_SUPPLY:
                    s += "_psu";
                    break;
            }
            return s;
        }

        #region operators
        /// <summary>
        /// Equality looks only at the three numbers, so two versions that differ in Configuration
        /// or ReleaseCandidate still compare equal. Two null references are equal, while one null
        /// and one non-null are not.
        /// </summary>
        public static bool operator ==(SoftwareVersion x, SoftwareVersion y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }
            if (x.MajorVersion == y.MajorVersion && x.MinorVersion == y.MinorVersion && x.Revision == y.Revision)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Written as the exact negation of ==, with the same handling of null references.
        /// </summary>
        public static bool operator !=(SoftwareVersion x, SoftwareVersion y)
        {
            if (ReferenceEquals(x, y))
            {
                return false;
            }
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return true;
            }
            if (x.MajorVersion != y.MajorVersion || x.MinorVersion != y.MinorVersion || x.Revision != y.Revision)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// The == check first catches identical or both-null arguments. After that the numbers are
        /// compared in the order major, minor, revision, and the first difference decides. For
        /// example, 2.0.0 &gt;= 1.9.9 returns true at the major step, and a single null argument
        /// throws NullReferenceException.
        /// </summary>
        public static bool operator >=(SoftwareVersion x, SoftwareVersion y)
        {
            if (x == y)
            {
                return true;
            }
            if (x.MajorVersion > y.MajorVersion)
            {
                return true;
            }
            else if (x.MajorVersion < y.MajorVersion)
            {
                return false;
            }

            if (x.MinorVersion > y.MinorVersion)
            {
                return true;
            }
            else if (x.MinorVersion < y.MinorVersion)
            {
                return false;
            }

            if (x.Revision >= y.Revision)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Mirrors &gt;= with the same order of comparison and the directions reversed; 1.4.12
        /// &lt;= 1.4.12 is true through the == check.
        /// </summary>
        public static bool operator <=(SoftwareVersion x, SoftwareVersion y)
        {
            if (x == y)
            {
                return true;
            }
            if (x.MajorVersion < y.MajorVersion)
            {
                return true;
            }
            else if (x.MajorVersion > y.MajorVersion)
            {
                return false;
            }

            if (x.MinorVersion < y.MinorVersion)
            {
                return true;
            }
            else if (x.MinorVersion > y.MinorVersion)
            {
                return false;
            }

            if (x.Revision <= y.Revision)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Strict comparison with no null check up front, so both arguments must be non-null, and
        /// equal numbers return false. For example, 1.5.0 &gt; 1.4.99 is true at the minor step.
        /// </summary>
        public static bool operator >(SoftwareVersion x, SoftwareVersion y)
        {
            if (x.MajorVersion > y.MajorVersion)
            {
                return true;
            }
            else if (x.MajorVersion < y.MajorVersion)
            {
                return false;
            }

            if (x.MinorVersion > y.MinorVersion)
            {
                return true;
            }
            else if (x.MinorVersion < y.MinorVersion)
            {
                return false;
            }

            if (x.Revision > y.Revision)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Strict mirror of &gt;. Numbers are compared as integers, so 1.4.3 &lt; 1.4.12 is true
        /// because 3 &lt; 12.
        /// </summary>
        public static bool operator <(SoftwareVersion x, SoftwareVersion y)
        {
            if (x.MajorVersion < y.MajorVersion)
            {
                return true;
            }
            else if (x.MajorVersion > y.MajorVersion)
            {
                return false;
            }

            if (x.MinorVersion < y.MinorVersion)
            {
                return true;
            }
            else if (x.MinorVersion > y.MinorVersion)
            {
                return false;
            }

            if (x.Revision < y.Revision)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }

}
