/*
 * Each public method forwards to one static Module1 call, first copying any string argument into
 * unmanaged memory as ANSI text and returning the native result as it comes back. The only state
 * kept is the pointer to the network ID; disposing calls the same disconnect as Disconnect.
 */
using System;
using System.Runtime.InteropServices;

namespace EcatLib {
    public class EcatBridgeWrapper : IDisposable {

        /// <summary>
        /// Points at the unmanaged ANSI copy of the ID given to Connect, and each Connect call
        /// overwrites it.
        /// </summary>
        private unsafe sbyte* _net_id;

        public EcatBridgeWrapper() {
        }

        private void DisconnectNetwork() {
            Module1.ecat_disconnect();
        }

        public unsafe int Connect(String net_id) {
            _net_id = (sbyte*)Marshal.StringToHGlobalAnsi(net_id).ToPointer();
            return Module1.ecat_connect(_net_id);
        }

        public void Disconnect() {
            Module1.ecat_disconnect();
        }

        public ushort GetState() {
            return Module1.ecat_read_state();
        }

        public ushort SetState(ushort state, ushort slave) {
            return Module1.ecat_request_state(state, slave);
        }

        public void SetTimeout(uint timeout) {
            Module1.ecat_set_sdo_timeout(timeout);
        }

        public unsafe int Download(ushort slave, ushort index, byte sub, ushort siz, String data) {
            sbyte* value = (sbyte*)Marshal.StringToHGlobalAnsi(data).ToPointer();
            try {
                // siz goes to the native call as given and is never derived from the length of data.
                return Module1.ecat_download(slave, index, sub, siz, value);
            } finally {
                Marshal.FreeHGlobal(new IntPtr(value));
            }
        }

        public unsafe int FoeDownload(ushort slave, String fileName) {
            sbyte* value = (sbyte*)Marshal.StringToHGlobalAnsi(fileName).ToPointer();
            try {
                return Module1.ecat_foe_download(slave, value);
            } finally {
                Marshal.FreeHGlobal(new IntPtr(value));
            }
        }

        /// <summary>
        /// Only the disposing path disconnects, and the class declares no finalizer, so a call with
        /// false does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                Module1.ecat_disconnect();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
