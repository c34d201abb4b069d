namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    /// <summary>
    /// This enum is used to define the resolution of A/D conversions of the oscilloscope
    /// </summary>
    public enum AmplitudeEnum : int
    {
        A_1_MV = 1,
        A_2_MV = 2,
        A_5_MV = 5,
        A_10_MV = 10,
        A_20_MV = 20,
        A_50_MV = 50,
        A_100_MV = 100,
        A_200_MV = 200,
        A_500_MV = 500,
        A_1_V = 1000,
        A_2_V = 2000,
        A_5_V = 5000,
        A_10_V = 10000,
    }
}
