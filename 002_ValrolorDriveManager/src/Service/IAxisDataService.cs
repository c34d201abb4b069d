/*
 * Contract for working with one DriveAxis through its CANopen object dictionary: entries are
 * looked up by string object ID or by index and sub-index, values are read, validated and written,
 * and parameter store, erase, reload and reset requests report success as bool.
 */
using Valrolor.DriveManager.Model;
using Valrolor.IO.CANopen;

namespace Valrolor.DriveManager.Service
{
    public interface IAxisDataService
    {
        DriveAxis Axis { get; set; }

        void SetAxisName(string name);

        ODEntry GetODEntry(string object_ID);

        ODEntry GetODEntry(ushort index, byte subIndex);

        object ReadUpdated(string object_ID);

        bool StoreParams();

        bool ResetDevice();

        bool EraseParams();

        bool ReloadConfiguration();

        bool SilentWrite(string object_ID, object value);

        bool Write(string object_ID, object value);

        bool IsValidValue(string object_ID, object value, out string errorMsg);

        /// <summary>
        /// Same check as the overload above, without returning the error text.
        /// </summary>
        bool IsValidValue(string object_ID, object value);

        /// <summary>
        /// Read a single parameter
        /// </summary>
        /// <param name="entry"></param>
        /// <returns>0 if OK, otherwise the error code</returns>
        int Upload(ODEntry entry);

        object Read(string object_ID);
    }
}
