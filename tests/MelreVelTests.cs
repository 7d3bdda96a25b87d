/*
 * Exercises MelreVel's DnsManager, RouteHelper and Utilities against the programs Stubs puts first
 * on PATH, and checks the results through what those programs record under Stubs.State, through
 * the registry and through the process list. The tests share one adapter, one route table and one
 * state folder, so several of them put back what they changed before returning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MelreVel;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class MelreVelTests
    {
        // DisconnectVPN runs ExtensionResource\kill_vpn.ps1 from the current folder, as the program does from its own.
        public MelreVelTests() => Environment.CurrentDirectory = Stubs.Dir;

        static string Netsh(string file) => File.ReadAllText(Path.Combine(Stubs.State, "netsh", file)).Trim();

        /// <summary>
        /// The first Ethernet adapter that is up, whose name keys the netsh/dns records.
        /// </summary>
        static string Adapter => Stubs.Adapter.Name;

        [Fact]
        public void SetAllDnsThenRevertAllDnsShowingTheStatus()
        {
            // Saves the adapter's DNS in GetAdapterDNS's space-separated form so the revert can be
            // compared with it; an empty value would make that comparison meaningless.
            var old = DnsManager.GetAdapterDNS();
            Assert.NotEmpty(old);

            DnsManager.SetAllDns(new List<string> { "127.0.0.53", "127.0.0.54" });
            Assert.Equal("127.0.0.53", Netsh("dns/" + Adapter));

            DnsManager.RevertAllDns();
            // After the revert the record lists each old server on its own line, so "a b" from
            // GetAdapterDNS is compared as "a\nb".
            Assert.Equal(old.Replace(' ', '\n'), Netsh("dns/" + Adapter));
            // RevertAllDns reports on an open form titled MelreVel whose first control shows the
            // status; Single fails if no such form, or more than one, is open.
            var status = Application.OpenForms.Cast<Form>().Single(f => f.Text == "MelreVel").Controls[0].Text;
            Assert.Equal($"Revert {Adapter} Ip to {old}, Please wait until the restart is done...", status);
        }

        [Fact]
        public void RevertGivesAnAdapterThatHadNoDnsBackToDhcp()
        {
            DnsManager.SetAllDns(new List<string> { "127.0.0.53" });
            // Reaches the private static _OldAdapterDns map by reflection and blanks this
            // adapter's entry, as though it had no DNS before SetAllDns.
            var oldDns = (Dictionary<string, string>)typeof(DnsManager).GetField("_OldAdapterDns", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            oldDns[Adapter] = "";

            DnsManager.RevertAllDns();

            // An empty saved entry makes the revert switch the adapter to dhcp instead of
            // restoring addresses.
            Assert.Equal("dhcp", Netsh("dns/" + Adapter));
        }

        [Fact]
        public void RoutesAreListedAddedAndDeletedThroughRoute()
        {
            var route = new IPv4RouteModel("10.8.0.0", "255.255.0.0", 7, "127.0.0.1");

            RouteHelper.AddIPv4Route(route);
            var added = RouteHelper.GetIPv4Routes().Cast<IPv4RouteModel>().Single(r => r.NetworkDestination == "10.8.0.0");
            Assert.Equal(("255.255.0.0", "127.0.0.1", 7), (added.Netmask, added.Gateway, added.Metric));
            var loopback = RouteHelper.GetAllRoutes().Cast<IPv4RouteModel>().Single(r => r.NetworkDestination == "127.0.0.0");
            Assert.Equal(("255.0.0.0", "On-link", 331), (loopback.Netmask, loopback.Gateway, loopback.Metric));
            Assert.Equal(3, RouteHelper.GetAllRoutes().Count);

            RouteHelper.DeleteIPv4Route(route);
            Assert.DoesNotContain(RouteHelper.GetIPv4Routes(), r => r.NetworkDestination == "10.8.0.0");

            // The IPv6 table holds only ::1/128 at metric 331 at first; it is deleted here and
            // re-added on lo at the end so later runs see the same table.
            var ipv6 = RouteHelper.GetIPv6Routes().Single();
            Assert.Equal(("::1/128", 331), (ipv6.NetworkDestination, ipv6.Metric));
            RouteHelper.DeleteIPv6Route(ipv6, "lo");
            Assert.Empty(RouteHelper.GetIPv6Routes());
            RouteHelper.AddIPv6Route(new IPv6RouteModel("fd00::/64", 5), "lo");
            var added6 = RouteHelper.GetIPv6Routes().Single();
            Assert.Equal(("fd00::/64", 5), (added6.NetworkDestination, added6.Metric));
            RouteHelper.DeleteIPv6Route(added6, "lo");
            RouteHelper.AddIPv6Route(ipv6, "lo");
        }

        [Fact]
        public void RegistryKeysAreWrittenReadAndDeleted()
        {
            // The 64-bit call writes start_binpath as the quoted exe, --config and --log paths
            // plus --log-append under SOFTWARE\PcapMillManagerService.
            Utilities.AddOVPNRegistry64bit("/opt/vpn/openvpn", "/opt/vpn/config.ovpn", "/opt/vpn/log.txt");
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PcapMillManagerService"))
                Assert.Equal("\"/opt/vpn/openvpn\" --config \"/opt/vpn/config.ovpn\" --log \"/opt/vpn/log.txt\" --log-append", key.GetValue("start_binpath"));
            // The 32-bit call writes under WOW6432Node instead, with the name "VPN Service 32
            // bit".
            Utilities.AddOVPNRegistry32bit("/opt/vpn/openvpn", "/opt/vpn/config.ovpn", "/opt/vpn/log.txt");
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\PcapMillManagerService"))
                Assert.Equal("VPN Service 32 bit", key.GetValue("name"));
            // One call removes both the 64-bit and the 32-bit keys.
            Utilities.DeletePreviousOVPNRegistry();
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PcapMillManagerService"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\PcapMillManagerService"));

            // GetHubPort reads the port back as a string; the hub entry is left in place.
            Utilities.AddHubPortInRegistry("hub", 8443);
            Assert.Equal("8443", Utilities.GetHubPort());
            Assert.EndsWith(Environment.OSVersion.VersionString, Utilities.GetWindowsVersion());
        }

        [Fact]
        public void CommandsAndProcessesRun()
        {
            Assert.Contains("hello", Utilities.ExecuteCommand("echo hello").Select(l => l.Trim()));
            // The call must return within 10 seconds even though the command prints 30000 lines;
            // the background thread and Join turn a hang into a failed assert instead of a stuck
            // run.
            var quiet = new Thread(() => Utilities.ExecuteCommand("seq 30000", getResult: false)) { IsBackground = true };
            quiet.Start();
            Assert.True(quiet.Join(10000));
            Assert.Contains("there", Utilities.GetCommandResult("sh", Stubs.Dir, "-c 'echo there'"));

            // A program named openvpn that runs until killed; DisconnectVPN runs kill_vpn.ps1 from
            // the folder set in the constructor and must end it within 5 seconds.
            var vpn = Process.Start(Stubs.LongRunning("openvpn"));
            Utilities.DisconnectVPN();
            Assert.True(vpn.WaitForExit(5000));

            var other = Utilities.StartProcess("", Stubs.LongRunning("vpnhelper"));
            Utilities.KillProcess("vpnhelper");
            Assert.True(other.WaitForExit(5000));

            // Enabling and then calling with the default: the record under netsh/ipv6/<IPv4
            // interface index> lists both settings in call order, so true disables router
            // discovery and the default enables it.
            Utilities.SetIPv6LeakProtection(true);
            Utilities.SetIPv6LeakProtection();
            Assert.Equal("routerdiscovery=disabled\nrouterdiscovery=enabled", Netsh("ipv6/" + Stubs.Adapter.GetIPProperties().GetIPv4Properties().Index));

            var file = Path.Combine(Stubs.Dir, "to-delete.txt");
            File.WriteAllText(file, "x");
            // Marked read-only so the test covers deleting such a file.
            File.SetAttributes(file, FileAttributes.ReadOnly);
            Utilities.DeleteFile(file);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void AddressesAreValidatedResolvedAndHashed()
        {
            Assert.True(Utilities.ValidateIPv4("127.0.0.1"));
            // Null gives false instead of throwing.
            Assert.False(Utilities.ValidateIPv4(null));
            Assert.Contains("127.0.0.1", Utilities.ResolveDNS("localhost"));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utilities.GetMD5("abc"));
            // Passes only on a host that reports Windows 8 or later.
            Assert.True(Utilities.IsWindows8orAbove);
        }
    }
}
