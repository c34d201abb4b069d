/*
 * Void callback signatures for auto-detection, chart drawing, handing over recorded raw bytes and
 * oscilloscope channel refresh.
 */
using Valrolor.DriveManager.ViewModel.Utilities;

namespace Valrolor.DriveManager.ViewModel
{
    public delegate void AutoDetectDelegate();

    public delegate void DrawChartDelegate(TraceCollection tc);

    public delegate void OnRecordingDone(byte[] rawData);

    public delegate void RefreshOscilloscope(OTrace displayChannel);
}
