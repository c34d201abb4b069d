/*
 * Hall sensor types with no zero member; up to Ipeak_180 the value equals the name's number, but
 * from Ipeak_200 on it does not, e.g. Ipeak_500 is 200.
 */
namespace Valrolor.DriveManager.Service
{
    public enum HallSensorTypeEnum
    {
        Ipeak_6 = 6,
        Ipeak_10 = 10,
        Ipeak_17 = 17,
        Ipeak_25 = 25,
        Ipeak_20 = 20,
        Ipeak_51 = 51,
        Ipeak_85 = 85,
        Ipeak_150 = 150,
        Ipeak_180 = 180,
        Ipeak_200 = 199,
        Ipeak_500 = 200,
        Ipeak_800 = 201,
        Ipeak_420 = 202,
        Ipeak_1920 = 203,
        HAH1DRW_400 = 249
    };
}
