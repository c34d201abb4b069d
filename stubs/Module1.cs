// Stand-in for the native EtherCAT master that 001's EcatBridgeWrapper calls as the static class Module1
// (a device-side library that can't be had here). It keeps the simulated network in memory: the slaves
// found on connect (SimulatedEtherCATNetwork.Slaves), their states, their SDO objects and the files
// received by FoE. Results are computed from that state.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Stubs;

public static unsafe class Module1
{
    public static int ecat_connect(sbyte* net_id)
    {
        string id = Marshal.PtrToStringAnsi((IntPtr)net_id);
        return SimulatedEtherCATNetwork.Connect(id);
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
        byte[] bytes = new byte[siz];
        Marshal.Copy((IntPtr)data, bytes, 0, siz);
        return SimulatedEtherCATNetwork.Download(slave, index, sub, bytes);
    }

    public static int ecat_foe_download(ushort slave, sbyte* fileName)
    {
        return SimulatedEtherCATNetwork.FoeDownload(slave, Marshal.PtrToStringAnsi((IntPtr)fileName));
    }
}

namespace Stubs
{
    /// <summary>The simulated EtherCAT segment behind the master stand-ins: slaves with state, SDO and FoE data.</summary>
    public static class SimulatedEtherCATNetwork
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

        /// <summary>Returns the working counter (1) when the slave took the value, else a negative error.</summary>
        public static int Download(ushort slave, ushort index, byte sub, byte[] data)
        {
            if (!Connected || slave == 0 || slave > Slaves.Count) return -1;
            var drive = Slaves[slave - 1].Drive;
            if (!drive.Contains(index, sub)) return -2;
            drive.Set(index, sub, data);
            return 1;
        }

        /// <summary>Uploads a value; returns its length, or a negative error.</summary>
        public static int Upload(ushort slave, ushort index, byte sub, out byte[] data)
        {
            data = null;
            if (!Connected || slave == 0 || slave > Slaves.Count) return -1;
            data = Slaves[slave - 1].Drive.Get(index, sub);
            return data == null ? -2 : data.Length;
        }

        /// <summary>FoE write of a file; only a slave in BOOT state (3) takes it. Returns 1, or a negative error.</summary>
        public static int FoeDownload(ushort slave, string fileName)
        {
            if (!Connected || slave == 0 || slave > Slaves.Count) return -1;
            if (!File.Exists(fileName)) return -3;
            var s = Slaves[slave - 1];
            if (s.State != 3) return -4;
            s.FoeFile = File.ReadAllBytes(fileName);
            s.FoeFileName = Path.GetFileName(fileName);
            return 1;
        }
    }
}
