// Stand-in for the native EtherCAT master library EctLib.dll (see ectlib.c): hands the C shim the entry
// points of the simulated network, the first time the simulation is touched.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Stubs
{
    public static unsafe partial class SimulatedEtherCATNetwork
    {
        [DllImport("EctLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void ectlib_stub_register(IntPtr[] functions);

        static SimulatedEtherCATNetwork()
        {
            try
            {
                ectlib_stub_register(new IntPtr[]
                {
                    (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, int>)&NativeConnect,
                    (IntPtr)(delegate* unmanaged[Cdecl]<ushort>)&NativeReadState,
                    (IntPtr)(delegate* unmanaged[Cdecl]<ushort, ushort, ushort>)&NativeRequestState,
                    (IntPtr)(delegate* unmanaged[Cdecl]<void>)&NativeCheckEmergency,
                    (IntPtr)(delegate* unmanaged[Cdecl]<int>)&NativeIsError,
                    (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&NativeElist2String,
                    (IntPtr)(delegate* unmanaged[Cdecl]<void>)&NativeDisconnect,
                    (IntPtr)(delegate* unmanaged[Cdecl]<ushort, ushort, byte, ushort*, IntPtr, int>)&NativeUpload,
                    (IntPtr)(delegate* unmanaged[Cdecl]<ushort, ushort, byte, int, IntPtr, int>)&NativeDownload,
                    (IntPtr)(delegate* unmanaged[Cdecl]<ushort, IntPtr, int>)&NativeFoeDownload,
                    (IntPtr)(delegate* unmanaged[Cdecl]<uint, void>)&NativeSetSdoTimeout,
                    (IntPtr)(delegate* unmanaged[Cdecl]<ushort, ushort, ushort, ushort, ushort>)&NativeSetBootState,
                });
            }
            catch (DllNotFoundException)
            {
                // no shim beside the program: only 001's Module1 reaches the simulation
            }
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int NativeConnect(IntPtr nicId) => Connect(Marshal.PtrToStringAnsi(nicId));

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static ushort NativeReadState() => ReadState();

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static ushort NativeRequestState(ushort state, ushort slave) => RequestState(state, slave);

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void NativeCheckEmergency()
        {
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int NativeIsError()
        {
            lock (Errors) return Errors.Count > 0 ? 1 : 0;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void NativeElist2String(IntPtr result)
        {
            string text;
            lock (Errors) text = Errors.Count > 0 ? Errors.Dequeue() : string.Empty;
            byte[] bytes = Encoding.ASCII.GetBytes(text.Length > 199 ? text.Substring(0, 199) : text);
            Marshal.Copy(bytes, 0, result, bytes.Length);
            Marshal.WriteByte(result, bytes.Length, 0);
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void NativeDisconnect() => Disconnect();

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int NativeUpload(ushort slave, ushort index, byte sub, ushort* siz, IntPtr result)
        {
            ushort size = *siz;
            int status = Upload(slave, index, sub, ref size, out string hex);
            if (status == 0)
            {
                *siz = size;
                byte[] bytes = Encoding.ASCII.GetBytes(hex);
                Marshal.Copy(bytes, 0, result, bytes.Length);
                Marshal.WriteByte(result, bytes.Length, 0);
            }
            return status;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int NativeDownload(ushort slave, ushort index, byte sub, int siz, IntPtr data) =>
            Download(slave, index, sub, siz, Marshal.PtrToStringAnsi(data));

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int NativeFoeDownload(ushort slave, IntPtr fileName) => FoeDownload(slave, Marshal.PtrToStringAnsi(fileName));

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void NativeSetSdoTimeout(uint timeout) => SdoTimeout = timeout;

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static ushort NativeSetBootState(ushort slave, ushort sm0, ushort sm1, ushort mbxSize) => RequestState(3, slave);
    }
}
