/*
 * Reports whether the address answers a single ping within 1000 milliseconds; any other reply
 * status gives false.
 */
namespace MelreVel
{
    using System.Net.NetworkInformation;

    public abstract partial class Utilities
    {
        public static bool TestPing(string ip)
        {
            using (Ping ping = new Ping())
            {
                return ping.Send(ip, 1000).Status == IPStatus.Success;
            }
        }
    }
}
