/*
 * Enumerations classify a drive's protocol, drive version, transducer type and software
 * configuration. Each one starts at 0, so a default-initialized value reads as its first member.
 */
using System.Collections.Generic;

namespace BootLoaderEtherCAT.Model
{
    public enum ProtocolConfigurationEnum
    {
        NONE = 0,
        CAN,
        ECAT
    }

    public enum DriveVersionEnum
    {
        STD = 0,
        WIND_GRID,
        WIND_GEN
    }

    /// <summary>
    /// Explicit contiguous values 0 to 9, so integer casts in either direction map one to one.
    /// </summary>
    public enum TransucerTypeEnum
    {
        NO_TRANSDUCER = 0,
        STEGMANN_ENCODER = 1,
        ENDAT22 = 2,
        SINCODER_5Vcc = 3,
        SINCODER_8Vcc = 4,
        RESOLVER = 5,
        SENSOR_DISABLED = 6,
        INCREMENTAL_ENCODER = 7,
        HALL_SENSORS = 8,
        ENDAT01 = 9,
    }

    /// <summary>
    /// List of identifies the software configuration that the drive is running
    /// </summary>
    public enum SoftwareConfiguration
    {
        /// <summary>
        /// Values run 0 to 14 with no gaps, and UNKNOWN is 0.
        /// </summary>
        UNKNOWN = 0,
        POWER_SUPPLY = 1,
        ECAT_SINGLE_AXIS = 2,
        ECAT_DOUBLE_AXIS_MASTER = 3,
        ECAT_DOUBLE_AXIS_SLAVE = 4,
        CAN_SINGLE_AXIS = 5,
        CAN_DOUBLE_AXIS_MASTER = 6,
        CAN_DOUBLE_AXIS_SLAVE = 7,
        DS2020 = 8,
        DR2020 = 9,
        DI2020 = 10,
        GEN_DAM = 11,
        GEN_DAS = 12,
        GEN = 13,
        GRID = 14
    }
}
