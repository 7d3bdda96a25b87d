/*
 * Reads the system routing table, turns its text lines into route models, and builds route add and
 * delete commands. The public getters pass lines to RouteCore, which picks a parser based on
 * whether any line contains the letter U and on the IPv4/IPv6 flag. Each parser fills one shared
 * list from parallel workers under a lock.
 */
using System;
using Tally;
using System.Linq;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace MelreVel
{
    public static partial class RouteHelper
    {
        public static List<BaseRouteModel> GetIPv4Routes() => RouteCore(IPAddressFamily.IPv4.Parse().ToList());

        public static List<BaseRouteModel> GetIPv6Routes() => RouteCore(IPAddressFamily.IPv6.Parse().ToList(), false);

        public static List<BaseRouteModel> GetAllRoutes() => RouteCore(RouteCMD().Parse().ToList());

        public static List<string> AddIPv4Route(IPv4RouteModel route) => ExecuteCommand(route.GetIPv4AddRouteCommand());

        public static CMDModel GetIPv4AddRouteCommand(this IPv4RouteModel route) =>
            new CMDModel(Executables.Route, CMDType.Execute, @$"ADD {route.NetworkDestination} MASK {route.Netmask} {route.Gateway} METRIC {route.Metric} IF {GetAdapterIndex(0)}".Trim());

        public static List<string> DeleteIPv4Route(IPv4RouteModel route) => ExecuteCommand(route.GetIPv4DeleteRouteCommand());

        public static CMDModel GetIPv4DeleteRouteCommand(this IPv4RouteModel route) =>
             new CMDModel(Executables.Route, CMDType.Execute, @$"DELETE {route.NetworkDestination}".Trim());

        public static List<string> AddIPv6Route(BaseRouteModel route, string ipv6AdapterName)
            => ExecuteCommand($"add route {route.NetworkDestination} {ipv6AdapterName} {route.Gateway} metric={route.Metric}");

        public static List<string> DeleteIPv6Route(BaseRouteModel route, string ipv6AdapterName)
            => ExecuteCommand($"delete route {route.NetworkDestination} {ipv6AdapterName}");


        // Route core

        private static List<string> RouteCMD(int numericType = default) =>
            GetCMD(CMDType.Execute, Executables.Route).Execute().Print(PrintType.None);

        /// <summary>
        /// Returns the IPv4 interface index of the first active Ethernet or Wi-Fi adapter. With no
        /// such adapter, adapter is null and the call on it throws NullReferenceException.
        /// </summary>
        internal static int GetAdapterIndex(this int index)
        {
            var adapter = DnsManager.GetNetworkAdapters().FirstOrDefault();

            return adapter.GetIPProperties().GetIPv4Properties().Index;
        }

        private static List<BaseRouteModel> RouteCore(List<string> items, bool? statusIpv4OrIpv6 = default)
        {
            List<BaseRouteModel> itemReturn = new List<BaseRouteModel>();

            // A null flag counts as true, so GetIPv4Routes and GetAllRoutes use the IPv4 parser
            // when a U line exists. Only GetIPv6Routes, passing false, reaches RouteIPv6.
            if (items.Any(item => item.Contains(@"U")))
            {
                if (statusIpv4OrIpv6.GetValueOrDefault(true))
                    itemReturn.RouteIPv4_V6(items, true);
                else
                    itemReturn.RouteIPv6(items);
            }
            else
            {
                // With no U line, each line is read as a raw row whose sixth token becomes the
                // destination.
                itemReturn.RouteRaw(items);
            }

            return itemReturn;
        }

        private static void RouteIPv4_V6(this List<BaseRouteModel> itemReturn, dynamic items, bool? status)
        {
            ((List<string>)items).AsParallel().ForAll(item =>
            {
                // Splitting on a single space turns runs of spaces into empty tokens, so fields
                // are taken by position from the end.
                string[] allItems = item.Split(' ');

                string network = allItems[0];

                if (network.Contains("/"))
                    return;

                // For tokens a b c d 5, the mask is b, the gateway is c and the metric is 5; a
                // non-numeric last token leaves the metric at 0.
                string netMask = allItems[allItems.Length - 4];
                int metric = 0;

                int metricTryget = 0;

                if (Int32.TryParse(allItems[allItems.Length - 1], out metricTryget))
                {
                    metric = metricTryget;
                }

                string gateway = allItems[allItems.Length - 3];

                // The lock is needed because List is not thread-safe; ForAll keeps no order, so
                // results can differ in order from the input.
                lock (itemReturn)
                    itemReturn.Add(new IPv4RouteModel(network, netMask, metric, gateway));
            });
        }

        private static void RouteRaw(this List<BaseRouteModel> itemReturn, List<string> items) => items.AsParallel().ForAll(item =>
        {
            lock (itemReturn)
                itemReturn.Add(new IPv4RouteModel(item.Split(' ')[5]));
        });

        private static void RouteIPv6(this List<BaseRouteModel> itemReturn, List<string> items) => items.AsParallel().ForAll(item =>
        {
           string[] splitedStr = item.Split(' ');

            // int.Parse throws on a non-numeric second token, which surfaces from ForAll as an
            // AggregateException.
            int metric = int.Parse(splitedStr[1]);

            // Everything from the fifth token on is rejoined with single spaces as the
            // destination.
            string networkDestination = string.Join(" ", splitedStr, 4, splitedStr.Length - 4);

            lock (itemReturn)
                itemReturn.Add(new IPv6RouteModel(networkDestination, metric));
        });
    }
}
