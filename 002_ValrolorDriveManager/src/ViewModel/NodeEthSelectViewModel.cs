/*
 * The range of addresses that NodeEthSelectDialog asks for on Ethernet: the four parts of the first
 * address (boxes IP_S_0..3) and of the last one (IP_E_0..3). Addresses lists every address from the
 * first to the last, both included; it is empty when either is not a whole IPv4 address or the last
 * comes before the first.
 */
using System.Collections.Generic;
using System.Net;

namespace Valrolor.DriveManager.ViewModel
{
    public class NodeEthSelectViewModel
    {
        public NodeEthSelectViewModel()
        {
            IpStart = new string[4];
            IpEnd = new string[4];
        }

        public string[] IpStart { get; private set; }
        public string[] IpEnd { get; private set; }

        public List<string> Addresses
        {
            get
            {
                List<string> addresses = new List<string>();
                long first = ToNumber(IpStart);
                long last = ToNumber(IpEnd);
                if (first < 0 || last < 0)
                    return addresses;
                for (long a = first; a <= last; a++)
                    addresses.Add(new IPAddress(new byte[] { (byte)(a >> 24), (byte)(a >> 16), (byte)(a >> 8), (byte)a }).ToString());
                return addresses;
            }
        }

        /// <summary>The address as a number, -1 when a part is missing or not a number from 0 to 255.</summary>
        private static long ToNumber(string[] parts)
        {
            long number = 0;
            foreach (string part in parts)
            {
                byte value;
                if (!byte.TryParse(part, out value))
                    return -1;
                number = (number << 8) | value;
            }
            return number;
        }
    }
}
