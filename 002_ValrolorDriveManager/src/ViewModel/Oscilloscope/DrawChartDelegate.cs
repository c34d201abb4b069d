/*
 * Declares the callback type that receives a TraceCollection to draw a chart.
 */
namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    public delegate void DrawChartDelegate(Utilities.TraceCollection tc);
}
