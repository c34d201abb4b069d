// Stand-in for a drive on a serial line (RS232), for 005's RS232_Adapter and RS232V2_Adapter: it opens a
// pseudo-terminal pair (posix_openpt), offers the terminal end as PortName for the program's SerialPort and
// answers on the other end. Framing RS232: the host's 8-byte frame is acknowledged with 0x61, then the
// drive's 8-byte answer follows (a lone 0x61 from the host is its own ack). Framing RS232V2: frames of
// [node, 8 bytes, xor of the 9], acknowledged with 0xAA; the drive answers only frames for its node id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Stubs
{
    public class SimulatedSerialDrive : IDisposable
    {
        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr ptsname(int fd);

        private const int O_RDWR = 2, O_NOCTTY = 0x100;
        private readonly FileStream master;
        private readonly Thread thread;
        private readonly bool v2;
        private readonly List<byte> rx = new List<byte>();

        public SimulatedDrive Drive { get; }
        public string PortName { get; }

        public SimulatedSerialDrive(SimulatedDrive drive, bool v2)
        {
            Drive = drive;
            this.v2 = v2;
            int fd = posix_openpt(O_RDWR | O_NOCTTY);
            if (fd < 0 || grantpt(fd) != 0 || unlockpt(fd) != 0)
                throw new IOException("no pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            PortName = Marshal.PtrToStringAnsi(ptsname(fd));
            master = new FileStream(new SafeFileHandle((IntPtr)fd, true), FileAccess.ReadWrite, 1);
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        private void Serve()
        {
            byte[] buffer = new byte[256];
            while (true)
            {
                int n;
                try { n = master.Read(buffer, 0, buffer.Length); }
                catch (IOException) { Thread.Sleep(10); continue; } // no terminal end open yet, or it was closed
                catch (ObjectDisposedException) { return; }
                if (n <= 0) { Thread.Sleep(10); continue; }
                for (int i = 0; i < n; i++) rx.Add(buffer[i]);
                if (v2) FramesV2(); else Frames();
            }
        }

        private void Frames()
        {
            while (rx.Count > 0 && rx.Count < 8 && rx[0] == 0x61) rx.RemoveAt(0);
            while (rx.Count >= 8)
            {
                byte[] frame = rx.GetRange(0, 8).ToArray();
                rx.RemoveRange(0, 8);
                var reply = new List<byte> { 0x61 };
                reply.AddRange(Drive.HandleSdo(frame));
                Write(reply.ToArray());
            }
        }

        private void FramesV2()
        {
            while (rx.Count > 0 && rx.Count < 10 && rx[0] == 0xAA) rx.RemoveAt(0);
            while (rx.Count >= 10)
            {
                byte[] frame = rx.GetRange(0, 10).ToArray();
                rx.RemoveRange(0, 10);
                if (Checksum(frame) != frame[9]) { Write(new byte[] { 0x55 }); continue; }
                Write(new byte[] { 0xAA });
                if (frame[0] != Drive.NodeId) continue;
                byte[] answer = new byte[10];
                answer[0] = frame[0];
                Drive.HandleSdo(frame[1..9]).CopyTo(answer, 1);
                answer[9] = Checksum(answer);
                Write(answer);
            }
        }

        private static byte Checksum(byte[] frame)
        {
            byte x = 0;
            for (int i = 0; i < 9; i++) x ^= frame[i];
            return x;
        }

        private void Write(byte[] data)
        {
            master.Write(data, 0, data.Length);
            master.Flush();
        }

        public void Dispose()
        {
            master.Dispose();
        }
    }
}
