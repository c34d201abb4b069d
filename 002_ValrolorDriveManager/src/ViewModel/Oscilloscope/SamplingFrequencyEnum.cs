namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    //    0 - 16kHz
    //    1 - 8kHz
    //    3 - 4kHz
    //    7 - 2kHz
    //    15 - 1kHz
    //    31 - 500Hz
    //    63 - 250Hz
    //    159 - 100Hz

    public enum SamplingFrequencyEnum
    {
        SF_16000 = 0,
        SF_8000 = 1,
        SF_4000 = 3,
        SF_2000 = 7,
        SF_1000 = 15,
        SF_500 = 31,
        SF_250 = 63,
        SF_100 = 159
    }
}
