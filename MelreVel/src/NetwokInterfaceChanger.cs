using System;
using System.Net.NetworkInformation;

namespace MelreVel
{
    public static class NetwokInterfaceChanger
    {
        /// <summary>
        /// Sets the adapter's DNS servers, given apart by spaces or commas, through netsh;
        /// "{Empty/DHCP}" gives the adapter back to DHCP.
        /// </summary>
        public static void SetInterfaceIP(NetworkInterface adapter, string ip)
        {
            if (ip == "{Empty/DHCP}")
            {
                Utilities.ExecuteCommand($"netsh interface ip set dns name=\"{adapter.Name}\" source=dhcp");
                return;
            }

            string[] servers = ip.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            Utilities.ExecuteCommand($"netsh interface ip set dns name=\"{adapter.Name}\" static {servers[0]}");
            for (int i = 1; i < servers.Length; i++)
                Utilities.ExecuteCommand($"netsh interface ip add dns name=\"{adapter.Name}\" {servers[i]} index={i + 1}");
        }
    }
}
