/*
 * int-backed power module models with non-contiguous values and no zero member, so
 * default(IgbtModelEnum) is 0, which is no named member and fails Enum.IsDefined.
 */
namespace Valrolor.DriveManager.Service
{
    public enum IgbtModelEnum : int
    {
        Infineon_FP10R12W1T4 = 10,
        IM818_xCC = 14,
        Ixys_FS15 = 15,
        Infineon_FP15R12W1T4 = 16,
        Infineon_FS25KE3G = 25,
        Infineon_FP25R12W2T4 = 26,
        Infineon_FS25R12W1T4 = 27,
        Infineon_FP35R12W2T4 = 35,
        Infineon_FS35R12W1T4 = 36,
        Infineon_FS50KE3 = 50,
        Fuji_7MBR50VM_120_50 = 51,
        Infineon_FS50R06W1E3 = 52,
        Infineon_FP50R06W2E3 = 53,
        Infineon_FS75R12KT4_B15 = 75,
        Fuji_7MBR75VN_120_50 = 76,
        STL90N6F7 = 77,
        Infineon_FS100KT4G = 100,
        Fuji_7MBR100VN_120_50 = 101,
        Infineon_FS150KT4 = 150,
        Fuji_7MBR150VN_120_50 = 151,
        Mitsubishi_CM150TX_24T = 152,
        Infineon_FP200R12N3T7 = 198,
        Infineon_FS200R12KT4R = 199,
        /// <summary>
        /// From here the declaration order leaves value order: 202, then 200, 201, 203; keep each
        /// value unique when adding members, since the compiler accepts duplicates.
        /// </summary>
        Infineon_FF300R12ME4 = 202,
        Infineon_FF450R12ME4 = 200,
        Fuji_2MBI600VN = 201,
        Fuji_2MBI800XNE120_50 = 203,
        Mitsubishi_CM800DX = 204,
        Fuji_2MBI450VN = 205,
        Mitsubishi_CM450DX_24S = 206,
        Mitsubishi_CM450DX_24T = 207,
        Infineon_FF450R07ME4 = 208,
        Mitsubishi_CM450DX_13T = 209
    };
}
