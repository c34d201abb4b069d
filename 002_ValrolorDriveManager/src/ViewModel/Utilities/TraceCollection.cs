/*
 * Ordered traces of one recording, plus recordTime, its span in seconds.
 */
namespace Valrolor.DriveManager.ViewModel.Utilities
{
    using System.Collections.ObjectModel;

    public class TraceCollection : Collection<OTrace>
    {
        public float recordTime;
    }
}
