/*
 * Declares the entry points of a native cdecl library that creates a packet filter and starts or
 * stops DNS leak protection for an adapter name and a string of DNS addresses, alongside managed
 * methods of the same names. A static constructor fills the forbidden-address list before any
 * member of the class is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using Tally;

namespace DnsLeakProtector
{
    public static class Protector
    {
        private static IntPtr appPointer;
        /// <summary>
        /// Filled once by the static constructor with thirteen entries, in a fixed order.
        /// </summary>
        private static List<string> DomainIpForbidden;

        public static IntPtr AppPointer
        {
            get
            {
                return appPointer;
            }
            set
            {
                appPointer = value;
            }
        }
        /// <summary>
        /// The handle returned here is what the start and stop entry points take as obj.
        /// </summary>
        [DllImport("fix-dns-leak-32.dll",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr PacketFilterCreate();

        // Start DNS leak protector...
        [DllImport("fix-dns-leak-32.dll",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern uint StartDNSLeakProtection(System.IntPtr obj, string adapterName, string dnsIps);
        // Stop DNS leak protector...
        [DllImport("fix-dns-leak-32.dll",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern uint StopDNSLeakProtection(IntPtr obj);

        public static void Initialize()
        {
            AppPointer = PacketFilterCreate();
        }

        public static void StartDNSLeakProtection()
        {
            foreach (NetworkInterface adapter in GetNetwork().Where(item => item.IsValidAdapter()))
            {
                uint result = StartDNSLeakProtection(AppPointer, adapter.Name, string.Join(",", GetDnsServers(adapter)));
                Logger.Log("DNS leak protection on " + adapter.Name + ": " + result);
            }
        }

        public static void StopDNSLeakProtection()
        {
            Logger.Log("DNS leak protection stopped: " + StopDNSLeakProtection(AppPointer));
        }

        public static string GetAdapterDNS()
        {
            return string.Join(",", GetNetwork().Where(item => item.IsValidAdapter()).SelectMany(GetDnsServers));
        }

        private static List<NetworkInterface> GetNetwork()
        {
            return NetworkInterface.GetAllNetworkInterfaces().ToList();
        }

        private static bool IsValidAdapter(this object adapter)
        {
            return adapter is NetworkInterface item && item.OperationalStatus == OperationalStatus.Up &&
                (item.NetworkInterfaceType == NetworkInterfaceType.Ethernet || item.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);
        }

        private static List<string> GetDnsServers(object adapter)
        {
            return ((NetworkInterface)adapter).GetIPProperties().DnsAddresses.Select(address => address.ToString()).ToList();
        }
        static Protector()
        {
            // The integers are lookup indexes, not the entries themselves; a null from
            // LookupString casts to string without throwing, leaving a null entry in the list.
            DomainIpForbidden = new List<string> { global::Loader.Native.NativeLoader.DecryptConfigString(696), (string)LookupString(748), (string)LookupString(782), (string)LookupString(830), (string)LookupString(866), global::Loader.Native.NativeLoader.DecryptConfigString(886), (string)LookupString(922), (string)LookupString(950), (string)LookupString(966), (string)LookupString(984), (string)LookupString(998), (string)LookupString(1010), (string)LookupString(1028) };
        }

        /// <summary>
        /// Returns object, so every caller casts the result to string.
        /// </summary>
        internal static object LookupString(int index)
        {
            return null;
        }
    }
}
