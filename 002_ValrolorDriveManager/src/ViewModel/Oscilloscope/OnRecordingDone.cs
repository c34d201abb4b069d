/*
 * Callback signature that receives the raw bytes of a finished recording.
 */
namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    public delegate void OnRecordingDone(byte[] rawData);
}
