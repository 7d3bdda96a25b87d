/*
 * Declares the entry points of a native cdecl library that creates a packet filter and starts or
 * stops DNS leak protection for an adapter name and a string of DNS addresses, alongside managed
 * methods of the same names. A static constructor fills the forbidden-address list before any
 * member of the class is used.
 */
using System;
using System.Collections.Generic;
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
                return IntPtr.Zero;
            }
            set
            {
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
        }

        public static void StartDNSLeakProtection()
        {
        }

        public static void StopDNSLeakProtection()
        {
        }

        public static string GetAdapterDNS()
        {
            return null;
        }

        private static List<NetworkInterface> GetNetwork()
        {
            return null;
        }

        private static bool IsValidAdapter(this object adapter)
        {
            return true;
        }

        private static List<string> GetDnsServers(object adapter)
        {
            return null;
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
