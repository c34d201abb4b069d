// Stand-in for the native EtherCAT master that 001's EcatBridgeWrapper calls as the static class Module1
// and 005's EcatBridgeWrapper P/Invokes as EctLib.dll (a device-side library that can't be had here; the
// C shim stubs/EctLib/ectlib.c forwards EctLib.dll's entry points to SimulatedEtherCATNetwork below).
// It keeps the simulated network in memory: the slaves found on connect (SimulatedEtherCATNetwork.Slaves),
// their states, their SDO objects and the files received by FoE. SDO data crosses the master's interface
// as hex text, two characters a byte; downloads and uploads return 0 when done, FoE the bytes sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Stubs;

public static unsafe class Module1
{
    public static int ecat_connect(sbyte* net_id)
    {
        return SimulatedEtherCATNetwork.Connect(Marshal.PtrToStringAnsi((IntPtr)net_id));
    }

    public static void ecat_disconnect()
    {
        SimulatedEtherCATNetwork.Disconnect();
    }

    public static ushort ecat_read_state()
    {
        return SimulatedEtherCATNetwork.ReadState();
    }

    public static ushort ecat_request_state(ushort state, ushort slave)
    {
        return SimulatedEtherCATNetwork.RequestState(state, slave);
    }

    public static void ecat_set_sdo_timeout(uint timeout)
    {
        SimulatedEtherCATNetwork.SdoTimeout = timeout;
    }

    public static int ecat_download(ushort slave, ushort index, byte sub, ushort siz, sbyte* data)
    {
        return SimulatedEtherCATNetwork.Download(slave, index, sub, siz, Marshal.PtrToStringAnsi((IntPtr)data));
    }

    public static int ecat_foe_download(ushort slave, sbyte* fileName)
    {
        return SimulatedEtherCATNetwork.FoeDownload(slave, Marshal.PtrToStringAnsi((IntPtr)fileName));
    }
}

namespace Stubs
{
    /// <summary>The simulated EtherCAT segment behind the master stand-ins: slaves with state, SDO and FoE data.</summary>
    public static partial class SimulatedEtherCATNetwork
    {
        public class Slave
        {
            public ushort State = 1;
            public SimulatedDrive Drive = new SimulatedDrive(0);
            public byte[] FoeFile;
            public string FoeFileName;
        }

        public static readonly System.Collections.Generic.List<Slave> Slaves = new System.Collections.Generic.List<Slave>();
        /// <summary>Names of the network adapters on which the slaves answer.</summary>
        public static readonly System.Collections.Generic.List<string> Nics = new System.Collections.Generic.List<string>();
        public static bool Connected { get; private set; }
        public static uint SdoTimeout { get; set; }

        public static int Connect(string netId)
        {
            Connected = Nics.Contains(netId);
            if (!Connected) return 0;
            foreach (var s in Slaves) s.State = 1;
            return Slaves.Count;
        }

        public static void Disconnect()
        {
            Connected = false;
        }

        /// <summary>The lowest state of all slaves, as the master reads it; 0 when nothing is connected.</summary>
        public static ushort ReadState()
        {
            if (!Connected || Slaves.Count == 0) return 0;
            ushort lowest = ushort.MaxValue;
            foreach (var s in Slaves) lowest = Math.Min(lowest, s.State);
            return lowest;
        }

        /// <summary>Slave 0 addresses all slaves. Returns the state reached, 0 when the slave is missing.</summary>
        public static ushort RequestState(ushort state, ushort slave)
        {
            if (!Connected) return 0;
            if (slave == 0)
            {
                foreach (var s in Slaves) s.State = state;
                return ReadState();
            }
            if (slave > Slaves.Count) return 0;
            Slaves[slave - 1].State = state;
            return state;
        }

        /// <summary>Writes siz bytes given as hex text; returns 0 when the slave took them, else a negative error.</summary>
        public static int Download(ushort slave, ushort index, byte sub, int siz, string hex)
        {
            if (!Connected || slave == 0 || slave > Slaves.Count) return -1;
            var drive = Slaves[slave - 1].Drive;
            if (!drive.Contains(index, sub) || hex == null || hex.Length < siz * 2) return -2;
            drive.Set(index, sub, Convert.FromHexString(hex.Substring(0, siz * 2)));
            return 0;
        }

        /// <summary>Reads a value as hex text; returns 0 and its length in siz, or a negative error.</summary>
        public static int Upload(ushort slave, ushort index, byte sub, ref ushort siz, out string hex)
        {
            hex = null;
            if (!Connected || slave == 0 || slave > Slaves.Count) return -1;
            byte[] data = Slaves[slave - 1].Drive.Get(index, sub);
            if (data == null) return -2;
            siz = (ushort)Math.Min(data.Length, siz);
            hex = Convert.ToHexString(data, 0, siz);
            return 0;
        }

        /// <summary>Errors and emergencies the master has collected, oldest first.</summary>
        public static readonly Queue<string> Errors = new Queue<string>();

        /// <summary>FoE write of a file; only a slave in BOOT state (3) takes it. Returns the bytes sent, or a negative error.</summary>
        public static int FoeDownload(ushort slave, string fileName)
        {
            if (!Connected || slave == 0 || slave > Slaves.Count) return -1;
            if (!File.Exists(fileName)) return -3;
            var s = Slaves[slave - 1];
            if (s.State != 3) return -4;
            s.FoeFile = File.ReadAllBytes(fileName);
            s.FoeFileName = Path.GetFileName(fileName);
            return s.FoeFile.Length;
        }
    }
}
