// A caller of MelreVel's helpers: DNS, routes, registry, commands and addresses.
using System;
using System.Collections.Generic;
using MelreVel;

class Program
{
    static void Main()
    {
        Console.WriteLine("DNS before: " + DnsManager.GetAdapterDNS());
        DnsManager.SetAllDns(new List<string> { "127.0.0.53" });
        DnsManager.RevertAllDns();
        Console.WriteLine("DNS set and reverted through netsh");

        var route = new IPv4RouteModel("10.8.0.0", "255.255.0.0", 5, "127.0.0.1");
        RouteHelper.AddIPv4Route(route);
        foreach (var item in RouteHelper.GetAllRoutes())
            Console.WriteLine($"IPv4 route {item.NetworkDestination} mask {((IPv4RouteModel)item).Netmask} via {item.Gateway} metric {item.Metric}");
        RouteHelper.DeleteIPv4Route(route);
        foreach (var item in RouteHelper.GetIPv6Routes())
            Console.WriteLine($"IPv6 route {item.NetworkDestination} metric {item.Metric}");

        Utilities.AddHubPortInRegistry("hub", 8443);
        Console.WriteLine("Hub port: " + Utilities.GetHubPort());
        // ExecuteCommand returns a list of output lines; they are joined with spaces and trimmed
        // for one-line display.
        Console.WriteLine("Command: " + string.Join(" ", Utilities.ExecuteCommand("echo hello")).Trim());
        Console.WriteLine("127.0.0.1 valid: " + Utilities.ValidateIPv4("127.0.0.1"));
        // ResolveDNS yields the addresses, shown here comma-separated.
        Console.WriteLine("localhost resolves to: " + string.Join(", ", Utilities.ResolveDNS("localhost")));
    }
}
