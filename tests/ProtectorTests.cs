/*
 * Drives Protector through Initialize, StartDNSLeakProtection and StopDNSLeakProtection, expecting
 * Stubs.State/dns-leak to hold the adapter name and its comma-joined DNS servers while protection
 * runs, and to be gone once it stops.
 */
using System.IO;
using DnsLeakProtector;
using Xunit;

namespace Tests
{
    public class ProtectorTests
    {
        [Fact]
        public void ProtectsTheValidAdaptersDnsThroughThePacketFilterUntilStopped()
        {
            var state = Path.Combine(Stubs.State, "dns-leak");
            var adapter = Stubs.Adapter;
            var dns = string.Join(",", adapter.GetIPProperties().DnsAddresses);

            Protector.Initialize();
            Assert.NotEqual(System.IntPtr.Zero, Protector.AppPointer);
            Assert.Equal(dns, Protector.GetAdapterDNS());

            Protector.StartDNSLeakProtection();
            Assert.Equal(adapter.Name + " " + dns, File.ReadAllText(state).Trim());

            Protector.StopDNSLeakProtection();
            Assert.False(File.Exists(state));
        }
    }
}
