/*
 * Restarts a program beside this executable: every running process of that name is ended, then the
 * file is started from this assembly's folder, elevated when asked; all errors are swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace RestartApplication
{
    public static class Program
    {
        private static void Main(string[] args)
        {
            if (args != null && args.Count() > 0)
            {
                var appName = args[0];
                var isAdmin = false;
                if (args.Count() > 1)
                {
                    // Only true, 1 or admin, in any case, asks for elevation.
                    isAdmin = args[1].ToLower().Equals("true")
                              || args[1].ToLower().Equals("1")
                              || args[1].ToLower().Equals("admin");
                }
                RestartApp(appName, isAdmin);
            }
        }

        public static void RestartApp(string applicationName, bool isAdmin = false)
        {
            try
            {
                Kill(applicationName);
                var processInfo =
                    new ProcessStartInfo(Path.Combine(
                        Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(6),
                        applicationName));
                if (isAdmin)
                {
                    // With UseShellExecute, runas asks Windows for elevation; a declined prompt
                    // throws and is swallowed.
                    processInfo.Verb = "runas";
                }
                processInfo.CreateNoWindow = true;
                processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                processInfo.UseShellExecute = true;
                Process.Start(processInfo);
            }
            catch (Exception)
            {
            }
        }

        private static void Kill(string applicationName)
        {
            try
            {
                var processName = applicationName;
                // ProcessName has no extension, so App.exe is matched as App, ignoring case.
                if (processName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    processName = processName.Substring(0, processName.Length - 4);
                }
                foreach (var instance in Process.GetProcesses().Where(x => x.ProcessName.ToLower() == processName.ToLower()))
                {
                    instance.Kill();
                    // Waiting for each exit lets the new instance start only after the old ones
                    // are gone; one failing kill ends the loop through the catch.
                    instance.WaitForExit();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
