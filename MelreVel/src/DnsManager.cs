/*
 * Points the DNS of every active wired or Wi-Fi adapter at a chosen server and can later restore
 * what each adapter had before. RefreshNetworkChanges saves an adapter's current DNS addresses in
 * a static dictionary the first time it sees that adapter, then passes the new address to
 * NetwokInterfaceChanger. RevertAllDns reads that dictionary back. Both go through
 * GetNetworkAdapters, so adapters that are down are neither changed nor reverted.
 */
using System;
using System.Collections.Generic;
using Tally;
using System.Linq;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.ServiceProcess;

namespace MelreVel
{
    public static class DnsManager
    {
        /// <summary>
        /// Keyed by adapter name, it holds the space-joined DNS addresses from before the first
        /// change. Entries are never overwritten, so repeated SetAllDns calls still revert to the
        /// earliest value.
        /// </summary>
        private static Dictionary<string, string> _OldAdapterDns = new Dictionary<string, string>();
        private static List<string> _fixedDnsList;

        static DnsManager()
        {
            _fixedDnsList = new List<string>()
            {
                "208.67.222.222", "208.67.220.220", "1.0.0.1", "8.8.8.8", "8.8.4.4",
                "1.1.1.1", "94.140.14.14", "94.140.15.15", "76.76.19.19", "76.76.2.0",
                "76.76.10.0", "9.9.9.9", "149.112.112.112"
            };
        }

        public static void SetAllDns(List<string> DnsList)
        {
            RefreshNetworkChanges(DnsList);
        }

        public static void RevertAllDns()
        {
            var adapters = GetNetworkAdapters();

            adapters.ForEach(item =>
            {
                // Adapters that were not active during a change have no saved entry and are
                // skipped.
                if (_OldAdapterDns.ContainsKey(item.Name))
                {
                    var ipOld = _OldAdapterDns[item.Name];

                    // An empty saved value becomes this placeholder before it is logged, shown and
                    // passed on.
                    if (ipOld.IsNullOrEmpty())
                        ipOld = "{Empty/DHCP}";

                    Logger.Log($"Revert {item.Name} Ip to {ipOld}", eLogState.eLogOnly);

                    FormMainDisplayer.UpdateStatus($"Revert {item.Name} Ip to {ipOld}, Please wait until the restart is done...");

                    NetwokInterfaceChanger.SetInterfaceIP(item, ipOld);
                }
            });
        }

        public static void RefreshNetworkChanges(List<string> DnsList)
        {
            // Throws InvalidOperationException on an empty list; only this first address is
            // applied to each adapter.
            var firstItemFromDns = DnsList.First();

            var adapters = GetNetworkAdapters();

            adapters.ForEach(item =>
            {
                // Saved before the change so the dictionary keeps the adapter's previous setting.
                if (!_OldAdapterDns.ContainsKey(item.Name))
                    _OldAdapterDns.Add(item.Name, string.Join(" ", item.GetIPProperties().DnsAddresses));

                Logger.Log($"Changing {item.Name} to new dns Ip", eLogState.eLogOnly);

                NetwokInterfaceChanger.SetInterfaceIP(item, firstItemFromDns);
            });
        }

        public static string GetAdapterDNS()
        {
            // Reads only the first active adapter and throws if none is up.
            var properties = GetNetworkAdapters().First().GetIPProperties();

            return string.Join(" ", properties.DnsAddresses);
        }

        private static void InitializeUsedDns()
        {
            var fileDns = FileIO.ReadFile(FilePath.DnsDirectory);

            if (fileDns.IsNullOrEmpty())
                return;

            fileDns.Split(',').ToList().SwapOldDNS();
        }

        /// <summary>
        /// Appends every fixed server to the given list in place and returns that same list.
        /// </summary>
        private static List<string> SwapOldDNS(this List<string> dnsList)
        {
            _fixedDnsList.ForEach(item =>
            {
                dnsList.Add(item);
            });

            return dnsList;
        }

        internal static List<NetworkInterface> GetNetworkAdapters()
        {
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();

            List<NetworkInterface> _adapters = new List<NetworkInterface>();

            interfaces.ToList().ForEach(item =>
            {
                // Keeps only Ethernet and Wi-Fi adapters whose operational status is Up.
                if ((item.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                    item.NetworkInterfaceType == NetworkInterfaceType.Ethernet) &&
                    item.IsNetworkInterfaceActive())
                    _adapters.Add(item);
            });

            return _adapters;
        }

        private static bool IsNetworkInterfaceActive(this NetworkInterface adapter)
        {
            return adapter.OperationalStatus == OperationalStatus.Up;
        }
    }
}
