using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelreVel
{
    public static partial class RouteHelper
    {
        public static List<string> ExecuteCommand(CMDModel command) => Utilities.ExecuteCommand(command.ToString());

        /// <summary>Runs an IPv6 command of netsh's "interface ipv6" context.</summary>
        public static List<string> ExecuteCommand(string ipv6Command) =>
            ExecuteCommand(new CMDModel(Executables.Netsh, CMDType.Execute, "interface ipv6 " + ipv6Command));

        /// <summary>The command that prints the executable's table.</summary>
        public static CMDModel GetCMD(CMDType type, Executables executable) => new CMDModel(executable, type, "PRINT");

        public static List<string> Execute(this CMDModel command) => ExecuteCommand(command);

        public static List<string> Print(this List<string> output, PrintType printType) => output;

        public static IEnumerable<string> Parse(this IPAddressFamily family) =>
            RouteCMD().Parse().Where(row => row.Split(' ')[0].Contains(":") == (family == IPAddressFamily.IPv6));

        /// <summary>
        /// The active routes of route PRINT's output, one row each, fields apart by one space and U, the
        /// flag of a route that is up, among them. IPv4: destination U netmask gateway interface metric.
        /// IPv6: destination metric interface U destination; the destination leads so that IPv4 readers
        /// pass the row over, and closes it for the IPv6 reader.
        /// </summary>
        public static IEnumerable<string> Parse(this List<string> output)
        {
            string table = "";
            bool active = false;
            foreach (string line in output.Select(item => Regex.Replace(item, @"\s+", " ").Trim()))
            {
                string[] fields = line.Split(' ');
                if (line.EndsWith("Route Table"))
                    table = fields[0];
                else if (line == "Active Routes:")
                    active = true;
                else if (line.StartsWith("="))
                    active = false;
                else if (active && table == "IPv4" && fields.Length == 5)
                    yield return $"{fields[0]} U {fields[1]} {fields[2]} {fields[3]} {fields[4]}";
                else if (active && table == "IPv6" && fields.Length == 4)
                    yield return $"{fields[2]} {fields[1]} {fields[0]} U {fields[2]}";
            }
        }
    }
}
