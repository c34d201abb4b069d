namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    // Defines the list of available chart types
    public enum ChartType
    {
        FastLine,
        FastMountain,
        FastColumn,
        FastOhlc,
        FastCandlestick
    }
}
