/*
 * Enumerations for product lines, fieldbus protocol configurations and software configurations;
 * each has a zero member (NONE or UNKNOWN), which is what an unassigned field of these types
 * holds.
 */
namespace Valrolor.DriveManager.Model
{
    public enum ProductLineEnum
    {
        NONE,
        DM2020,
        DI2020,
        DI2020_SMALL,
        DR2020,
        DS2020,
        DW2020,
        DE2020,
        PSU
    }

    public enum ProtocolConfigurationEnum
    {
        NONE,
        CAN,
        ECAT,
        PN_HMS,
        PB_HMS
    }

    /// <summary>
    /// DR2020, DI2020, DS2020 and DE2020 have other values here than in ProductLineEnum (DR2020 is
    /// 8 here, 4 there), so convert between the two by name.
    /// </summary>
    public enum SoftwareConfiguration
    {
        UNKNOWN,
        POWER_SUPPLY,
        ECAT_SINGLE_AXIS,
        ECAT_DOUBLE_AXIS_MASTER,
        ECAT_DOUBLE_AXIS_SLAVE,
        CAN_SINGLE_AXIS,
        CAN_DOUBLE_AXIS_MASTER,
        CAN_DOUBLE_AXIS_SLAVE,
        DR2020,
        DI2020,
        DS2020,
        DE2020,
        GEN_DAM,
        GEN_DAS,
        GEN,
        GRID,
        PUMP_DM_SINGLE,
        PUMP_DM_MASTER,
        PUMP_DM_SLAVE,
        PUMP_DS,
        ELECTRO_MAGNET,
        CA2020,
        CB2020S
    };
}
