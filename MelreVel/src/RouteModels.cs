/*
 * Route and command models: IPv4 and IPv6 routes extend BaseRouteModel and set its Metric and
 * Gateway, and CMDModel turns an executable, a command type and arguments into one command line.
 */
namespace MelreVel
{
    public enum Executables { Route, Netsh }

    public enum CMDType { Execute }

    /// <summary>None: the output is handed back without being echoed.</summary>
    public enum PrintType { None }

    public enum IPAddressFamily { IPv4, IPv6 }

    public class IPv4RouteModel : BaseRouteModel
    {
        public string Netmask { get; set; }

        public IPv4RouteModel(string networkDestination) : base(networkDestination)
        {
        }

        /// <summary>
        /// Full IPv4 route; the destination-only constructor leaves Netmask, Metric and Gateway
        /// unset.
        /// </summary>
        public IPv4RouteModel(string networkDestination, string netmask, int metric, string gateway) : base(networkDestination)
        {
            this.Netmask = netmask;
            this.Metric = metric;
            this.Gateway = gateway;
        }
    }

    public class IPv6RouteModel : BaseRouteModel
    {
        /// <summary>
        /// IPv6 routes carry only a destination and a metric; Gateway is left unset.
        /// </summary>
        public IPv6RouteModel(string networkDestination, int metric) : base(networkDestination)
        {
            this.Metric = metric;
        }
    }

    /// <summary>A command line for one of the programs MelreVel runs.</summary>
    public class CMDModel
    {
        public Executables Executable { get; }
        public CMDType Type { get; }
        public string Arguments { get; }

        public CMDModel(Executables executable, CMDType type, string arguments)
        {
            this.Executable = executable;
            this.Type = type;
            this.Arguments = arguments;
        }

        /// <summary>
        /// Lowercases the enum name to form the program name, so Netsh with arguments "interface
        /// ipv6 show route" gives "netsh interface ipv6 show route".
        /// </summary>
        public override string ToString() => $"{Executable.ToString().ToLower()} {Arguments}";
    }
}
