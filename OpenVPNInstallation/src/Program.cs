/*
 * Installs or removes the OpenVPN Windows service, driven by one command-line argument that holds
 * a comma-separated action and an optional program folder. Main splits that argument, and
 * GetInstallLocation fills the shared static paths (program folder, settings folder pelvatec and
 * config folder pure_ovpn under CommonApplicationData) and yields the path of
 * bin\openvpnserv2.exe. Install removes any old service, installs the new one, grants service
 * rights through subinacl and writes OpenVPN's settings under SOFTWARE and SOFTWARE\Wow6432Node;
 * uninstall removes the service and both keys. Each step catches its own exceptions, logging most
 * to log.txt, so a failed step does not stop the next.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace OpenVPNInstallation
{
    class Program
    {
        /// <summary>
        /// Shared paths set by GetInstallLocation and read by the registry writers; they start
        /// empty, so GetInstallLocation has to run before Install or Uninstall.
        /// </summary>
        static string ProgramPath = "";
        static string SettingsDirectory = "";
        static string ovpnconfigpath = "";
        /// <summary>
        /// Expects at least one argument holding the whole comma-separated list, such as
        /// "-install,C:\Apps\Client", action first and optional program folder second; any other
        /// action only resolves and logs the paths.
        /// </summary>
        static void Main(string[] _args)
        {
            Console.WriteLine("Installing OpenVPN Service");

            Log("Before Splitting");
            Log(_args[0]);
            // A program folder that itself contains a comma is cut at that comma, and only its
            // first part is used.
            string[] args = _args[0].Split(',');
            Log("After Splitting");

            foreach (var parameter in args)
            {
                Log(parameter);
            }

            // Resolved for either action, which also fills the static paths the registry steps
            // read.
            string InstallOpenVPNService = GetInstallLocation(args);

            if (args[0] == "-install")
                Install(InstallOpenVPNService);
            else if (args[0] == "-uninstall")
                Uninstall(InstallOpenVPNService);
        }

        /// <summary>
        /// Picks the program folder in order: second argument, then ApplicationPath from
        /// pelvatec\local_preferences.json, then the working directory less its last three levels;
        /// returns that folder's bin\openvpnserv2.exe.
        /// </summary>
        private static string GetInstallLocation(string[] args)
        {

            ProgramPath = "";
            SettingsDirectory = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "pelvatec");

            ovpnconfigpath = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "pure_ovpn");

            if (args.Length > 1)
            {
                ProgramPath = args[1];
                Log(args[0]);
                Log(args[1]);
            }
            else
            {
                Log(args[0]);
                // A missing file, unreadable JSON or a null result is swallowed, leaving
                // ProgramPath empty for the fallback below.
                try
                {
                    Log("SettingsDirectory: " + SettingsDirectory);
                    string json = File.ReadAllText(Path.Combine(SettingsDirectory, "local_preferences.json"));
                    Log("Getting Json");
                    Preferences pref = JsonConvert.DeserializeObject<Preferences>(json);
                    Log("Got Json");
                    ProgramPath = pref.ApplicationPath;
                }
                catch { }

                Log("pathProgram: " + ProgramPath);
            }

            // Also reached when the second argument is empty, as with "-install," which splits
            // into "-install" and "".
            if (string.IsNullOrEmpty(ProgramPath))
            {
                string currentDirectory = Environment.CurrentDirectory;
                ProgramPath = "";
                // For C:\A\B\C\D\E the parts are C:, A, B, C, D and E; the loop takes the first
                // three and builds C:\A\B\.
                var parts = currentDirectory.Split('\\');
                for (int i = 0; i < parts.Length - 3; i++)
                    ProgramPath = Path.Combine(ProgramPath, parts[i] + "\\");
            }

            Log("pathProgram: " + ProgramPath);

            // With C:\A\B\ this gives C:\A\B\bin\openvpnserv2.exe, the tool that the install and
            // remove steps run.
            return Path.Combine(ProgramPath, "bin\\openvpnserv2.exe");
        }

        public static void Uninstall(string InstallOpenVPNService)
        {
            RemoveOldService(InstallOpenVPNService);
            RemoveFromRegistry();
        }

        /// <summary>
        /// Removes any earlier service registration first so the install starts from none; rights
        /// are granted only after the install step, since subinacl targets the service by name, and
        /// registry settings come last.
        /// </summary>
        public static void Install(string InstallOpenVPNService)
        {
            RemoveOldService(InstallOpenVPNService);
            InstallService(InstallOpenVPNService);
            GiveRightsToAll();
            // The 64-bit writer runs first because it deletes SOFTWARE\OpenVPN as well as its own
            // Wow6432Node key; the 32-bit writer then recreates SOFTWARE\OpenVPN, so swapping the
            // two calls would leave only the Wow6432Node key.
            AddInRegistry64bit();
            AddInRegistry32bit();
        }

        /// <summary>
        /// Deletes SOFTWARE\OpenVPN and, on a 64-bit OS only, SOFTWARE\Wow6432Node\OpenVPN; each
        /// deletion has its own try so a failure in the first does not skip the second, and no
        /// failure is logged.
        /// </summary>
        private static void RemoveFromRegistry()
        {
            try
            {
                try
                {
                    // Opened only to test that the key exists; OpenSubKey returns null when it is
                    // absent, and then nothing is deleted.
                    RegistryKey hk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\OpenVPN", true);

                    if (hk != null)
                    {
                        RegistryKey SoftwareKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
                        SoftwareKey.DeleteSubKeyTree("OpenVPN");
                        SoftwareKey.Close();
                    }
                    hk.Close();
                }
                catch { }

                if (Environment.Is64BitOperatingSystem)
                {
                    try
                    {
                        RegistryKey hk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\OpenVPN", true);

                        if (hk != null)
                        {
                            RegistryKey SoftwareKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node", true);
                            SoftwareKey.DeleteSubKeyTree("OpenVPN");
                            SoftwareKey.Close();
                        }
                        hk.Close();
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes OpenVPN's settings under SOFTWARE\OpenVPN: configs with extension ovpn in
        /// pure_ovpn\config, appended logs in pelvatec\logs, and openvpn.exe in bin under the
        /// working directory.
        /// </summary>
        private static void AddInRegistry32bit()
        {
            try
            {
                try
                {
                    // The old key is deleted first because CreateSubKey would otherwise open it as
                    // it is, keeping any values this method does not rewrite.
                    RegistryKey hk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\OpenVPN", true);

                    if (hk != null)
                    {
                        RegistryKey SoftwareKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
                        SoftwareKey.DeleteSubKeyTree("OpenVPN");
                        SoftwareKey.Close();
                    }
                    hk.Close();
                }
                catch { }

                string config_dir = Path.Combine(ovpnconfigpath, "config");
                string exe_path = Path.Combine(Environment.CurrentDirectory, "bin\\openvpn.exe");
                string log_dir = Path.Combine(SettingsDirectory, "logs");

                RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);

                RegistryKey k = key.CreateSubKey("OpenVPN");

                // Every value, flags included, is passed as a string, so each is stored as a
                // REG_SZ value.
                k.SetValue("allow_edit", "1");
                k.SetValue("allow_password", "1");
                k.SetValue("config_dir", config_dir);
                k.SetValue("config_ext", "ovpn");
                k.SetValue("exe_path", exe_path);
                k.SetValue("log_append", "1");
                k.SetValue("log_dir", log_dir);
                k.SetValue("priority", "NORMAL_PRIORITY_CLASS");
                k.SetValue("service_only", "1");
                k.SetValue("ovpn_admin_group", "OpenVPN Administrators");
                k.Close();
                key.Close();


            }
            catch (Exception e) {
                // A failure, such as SOFTWARE not opening for writing, is logged and the values
                // after it are not written.
                Log(e.Message);
            }
        }


        /// <summary>
        /// Writes the same settings under SOFTWARE\Wow6432Node\OpenVPN after clearing both that key
        /// and SOFTWARE\OpenVPN; it does not check Is64BitOperatingSystem, and if
        /// SOFTWARE\Wow6432Node cannot be opened the resulting exception is caught and logged.
        /// </summary>
        private static void AddInRegistry64bit()
        {
            try
            {
                try
                {
                    RegistryKey hk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\OpenVPN", true);

                    if (hk != null)
                    {
                        RegistryKey SoftwareKey = Registry.LocalMachine.OpenSubKey("SOFTWARE", true);
                        SoftwareKey.DeleteSubKeyTree("OpenVPN");
                        SoftwareKey.Close();
                    }
                    hk.Close();
                }
                catch { }

                try
                {
                    RegistryKey hk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\OpenVPN", true);

                    if (hk != null)
                    {
                        RegistryKey SoftwareKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node", true);
                        SoftwareKey.DeleteSubKeyTree("OpenVPN");
                        SoftwareKey.Close();
                    }
                    hk.Close();
                }
                catch { }


                string config_dir = Path.Combine(ovpnconfigpath, "config");
                string exe_path = Path.Combine(Environment.CurrentDirectory, "bin\\openvpn.exe");
                string log_dir = Path.Combine(SettingsDirectory, "logs");

                RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node", true);

                RegistryKey k = key.CreateSubKey("OpenVPN");

                k.SetValue("allow_edit", "1");
                k.SetValue("allow_password", "1");
                k.SetValue("config_dir", config_dir);
                k.SetValue("config_ext", "ovpn");
                k.SetValue("exe_path", exe_path);
                k.SetValue("log_append", "1");
                k.SetValue("log_dir", log_dir);
                k.SetValue("priority", "NORMAL_PRIORITY_CLASS");
                k.SetValue("service_only", "1");
                k.SetValue("ovpn_admin_group", "OpenVPN Administrators");
                k.Close();
                key.Close();


            }
            catch (Exception e) {
                Log(e.Message);
            }
        }

        /// <summary>
        /// Runs bin\subinacl.exe from the working directory to grant the everyone group the listed
        /// rights on the OpenVpnService service, allowing it 60 seconds.
        /// </summary>
        private static void GiveRightsToAll()
        {
            try
            {
                var subinacl = Path.Combine(Environment.CurrentDirectory, "bin\\subinacl.exe");

                Log("SubInAcl: " + subinacl);

                string Arguments = "/SERVICE \"OpenVpnService\" /GRANT=everyone=LQSETOPIU";

                using (var process = new Process())
                {
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.FileName = subinacl;
                    process.StartInfo.Arguments = Arguments;


                    process.Start();

                    // The 60-second wait and the reads of both redirected streams run at once;
                    // draining stdout and stderr while waiting keeps the child from blocking on a
                    // full pipe and running out the clock.
                    using (var outputWaitHandle = Task.Factory.StartNew(() => process.WaitForExit(60000)))
                    using (var readStdOutput = Task.Factory.StartNew(ReadStream, process.StandardOutput))
                    using (var readStdError = Task.Factory.StartNew(ReadStream, process.StandardError))
                    {
                        // On timeout the process is killed, which ends both streams so WaitAll can
                        // return; the TimeoutException then lands in the catch below and is
                        // logged. The captured output itself is discarded.
                        if (!outputWaitHandle.Result)
                        {
                            process.Kill();
                        }

                        Task.WaitAll(readStdOutput, readStdError);

                        if (!outputWaitHandle.Result)
                        {
                            throw new TimeoutException("Process wait timeout expired");
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Log(e.Message);
            }
        }

        /// <summary>
        /// Runs openvpnserv2.exe -install with the same wait-and-drain pattern; the exit code is
        /// not read, so only a start failure, such as a missing file, or a timeout reaches the log.
        /// </summary>
        private static void InstallService(string InstallOpenVPNService)
        {
            try
            {
                Log("InstallOpenVPNService: " + InstallOpenVPNService);

                using (var process = new Process())
                {
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.FileName = InstallOpenVPNService;
                    process.StartInfo.Arguments = "-install";

                    process.Start();

                    using (var outputWaitHandle = Task.Factory.StartNew(() => process.WaitForExit(60000)))
                    using (var readStdOutput = Task.Factory.StartNew(ReadStream, process.StandardOutput))
                    using (var readStdError = Task.Factory.StartNew(ReadStream, process.StandardError))
                    {
                        if (!outputWaitHandle.Result)
                        {
                            process.Kill();
                        }

                        Task.WaitAll(readStdOutput, readStdError);

                        if (!outputWaitHandle.Result)
                        {
                            throw new TimeoutException("Process wait timeout expired");
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Log(e.Message);
            }
        }

        /// <summary>
        /// Runs openvpnserv2.exe -remove; its exit code is ignored, and a start failure is logged
        /// without stopping the caller's next steps.
        /// </summary>
        private static void RemoveOldService(string InstallOpenVPNService)
        {
            try
            {
                Log("InstallOpenVPNService: " + InstallOpenVPNService);

                using (var process = new Process())
                {
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.FileName = InstallOpenVPNService;
                    process.StartInfo.Arguments = "-remove";

                    process.Start();

                    using (var outputWaitHandle = Task.Factory.StartNew(() => process.WaitForExit(60000)))
                    using (var readStdOutput = Task.Factory.StartNew(ReadStream, process.StandardOutput))
                    using (var readStdError = Task.Factory.StartNew(ReadStream, process.StandardError))
                    {
                        if (!outputWaitHandle.Result)
                        {
                            process.Kill();
                        }

                        Task.WaitAll(readStdOutput, readStdError);

                        if (!outputWaitHandle.Result)
                        {
                            throw new TimeoutException("Process wait timeout expired");
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Log(e.Message);
            }
        }

        /// <summary>
        /// Takes object because it serves as the state-taking delegate of Task.Factory.StartNew,
        /// which passes the reader in as state.
        /// </summary>
        private static string ReadStream(object streamReader)
        {
            return ((StreamReader)streamReader).ReadToEnd();
        }

        /// <summary>
        /// Appends to log.txt in the working directory; any write failure is ignored so logging
        /// never interrupts the install.
        /// </summary>
        static void Log(string content)
        {
            try
            {
                File.AppendAllText("log.txt", content + Environment.NewLine);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Only ApplicationPath is read from local_preferences.json; Json.NET skips other properties in
    /// the file.
    /// </summary>
    public class Preferences
    {
        public string ApplicationPath { get; set; }
    }
}
