namespace MelreVel
{
    using Microsoft.Win32;
    using System;
    using System.ServiceProcess;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.Management;
    using System.Management.Automation;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Security.AccessControl;
    using System.Security.Cryptography;
    using System.Security.Principal;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Collections.Generic;
    using Tally;
    using System.Linq;

    public abstract partial class Utilities
    {
        private static bool? _IsWindows8orAbove;

        public static bool IsWindows8orAbove
        {
            get
            {
                return Environment.OSVersion.Version >= new Version(6, 2);
            }
        }

        private static string LocalIPAddress()
        {
            string localIP = "";
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
            {
                socket.Connect("8.8.8.8", 65530);
                IPEndPoint endPoint = socket.LocalEndPoint as IPEndPoint;
                localIP = endPoint.Address.ToString();
            }
            return localIP;
        }

        public static bool ValidateIPv4(string ipString)
        {

            try
            {
                if (TestPing(ipString))
                    return true;

                string ipAddress = NetworkInterface.GetAllNetworkInterfaces()
                                   .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                                               n.OperationalStatus == OperationalStatus.Up)
                                    .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                                    .Where(g => g.Address.AddressFamily == AddressFamily.InterNetwork)
                                    .Select(g => g.Address.ToString())
                                    .FirstOrDefault();

                if (ipAddress != null)
                {
                    if (ipString == ipAddress)
                        return false;
                    else
                        return true;
                }

                if (LocalIPAddress() == ipString)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString(), LogTag.Debug);
                return false;
            }
        }

        public static string GetMD5(string textToEncrypt)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] bytes = Encoding.ASCII.GetBytes(textToEncrypt);
            bytes = md5.ComputeHash(bytes);
            StringBuilder builder = new StringBuilder();
            foreach (byte num in bytes)
            {
                builder.Append(num.ToString("x2").ToLower());
            }
            return builder.ToString();
        }

        public static string GetHardwareId()
        {

            try
            {
                string text1 = string.Empty;
                Collection<PSObject> source = ExecutePowerShellCommand("get-wmiobject win32_physicalmedia |  select-object  serialnumber");
                if (source.Count > 0)
                {
                    text1 = source.First().ToString();
                }
                return GetMD5(string.Format("{0}{1}", text1, Utilities.GetComputerName()));
            }
            catch(Exception ex)
            {
                Logger.Log(ex.ToString(), LogTag.Debug);
                return "";
            }
        }

        private static string GetComputerName()
        {
            string str = "";
            foreach (ManagementBaseObject baseObject in new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem").Get())
            {
                str = baseObject.GetPropertyValue("Name").ToString();
            }
            return str;
        }

        private static string GetMachineGuid()
        {
            string str = string.Empty;
            try
            {
                Process process = new Process();
                process.EnableRaisingEvents = false;
                process.StartInfo.FileName = "reg";
                process.StartInfo.Arguments = @"query HKLM\SOFTWARE\Microsoft\Cryptography /v MachineGuid";

                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.Start();

                process.WaitForExit(5000);
                if (process.HasExited)
                {
                    string[] splitStringArray = Regex.Split(process.StandardOutput.ReadToEnd(), "    ");
                    if (splitStringArray.Length > 0)
                    {
                        str = splitStringArray[splitStringArray.Length - 1];
                    }
                }
                return str;
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString(), LogTag.Debug);
                return "";
            }
        }

        public static void AddExtensionInRegistry(bool InstallForChrome = true, bool InstallForFireFox = true)
        {
            string installPath = Environment.ExpandEnvironmentVariables("%CommonProgramFiles%") + PCapMillConstant.extensionFolderPath;

            if (!System.IO.Directory.Exists(installPath))
            {
#if PRIVATE
#else
                System.IO.Directory.CreateDirectory(installPath);
#endif
            }
            string usr = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

#if PRIVATE
#else
            FileSystemAccessRule accessRule = new FileSystemAccessRule(usr, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);

            DirectoryInfo myDirectoryInfo = new DirectoryInfo(installPath);
            DirectorySecurity myDirectorySecurity = myDirectoryInfo.GetAccessControl();
            myDirectorySecurity.AddAccessRule(accessRule);
            myDirectoryInfo.SetAccessControl(myDirectorySecurity);

            File.WriteAllText(installPath + "\\PCapMill.txt", "VPN-APP");
#endif
            bool Is32BitOperatingSystem = false;
            RegistryKey localMachine;

            if (Environment.Is64BitOperatingSystem == false)
            {
                localMachine = Registry.LocalMachine;
                Is32BitOperatingSystem = true;
            }
            else
            {
                localMachine = Registry.LocalMachine;
            }

            if (InstallForChrome)
            {
                if (localMachine != null)
                {
                    RegistryKey subKeyChrome = null;

                    if (Is32BitOperatingSystem == false)
                        subKeyChrome = localMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Google\Chrome\NativeMessagingHosts\PCapMill", true);
                    else
                        subKeyChrome = localMachine.OpenSubKey(@"SOFTWARE\Google\Chrome\NativeMessagingHosts\PCapMill", true);

                    if (subKeyChrome == null)
                    {
#if PRIVATE
#else
                        if (Is32BitOperatingSystem == false)
                            localMachine.CreateSubKey(@"SOFTWARE\Wow6432Node\Google\Chrome\NativeMessagingHosts\PCapMill");
                        else
                            localMachine.CreateSubKey(@"SOFTWARE\Google\Chrome\NativeMessagingHosts\PCapMill");
#endif

                    }
#if PRIVATE
#else



                    if (Is32BitOperatingSystem == false)
                        subKeyChrome = localMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Google\Chrome\NativeMessagingHosts\PCapMill", true);
                    else
                        subKeyChrome = localMachine.OpenSubKey(@"SOFTWARE\Google\Chrome\NativeMessagingHosts\PCapMill", true);

                    subKeyChrome.SetValue("", installPath + @"\chrome\PCapMill.json");
                    subKeyChrome.SetValue("name", "com.melrevel.pcapmill");
                    subKeyChrome.SetValue("description", "Native Messaging API for extension");
                    subKeyChrome.SetValue("path", installPath + @"\chrome\PCapMill.exe");
                    subKeyChrome.SetValue("type", "stdio");
                    subKeyChrome.SetValue("allowed_extensions", new[] { "pcapmill@draranor.com" }, RegistryValueKind.MultiString);
                    subKeyChrome.Close();
#endif


                }
            }

        }

        public static void AddHubPortInRegistry(string hubName, int port)
        {
#if PRIVATE
#else
            Microsoft.Win32.RegistryKey BoxlyTray = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\PCAPMILL\MELRARIA");
            if (BoxlyTray != null)
            {
                BoxlyTray.SetValue("HubPort", port);
                BoxlyTray.Close();
            }
#endif




        }

        public static List<string> GetCommandResult(string filename, string workingDir, string args, bool runAsAdmin = false)
        {
            List<string> result = new List<string>();
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = filename,
                    WorkingDirectory = workingDir,
                    Arguments = args,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    StandardOutputEncoding = System.Text.Encoding.UTF8
                };
                if (runAsAdmin)
                    startInfo.Verb = "runas";
                Process process = new Process { StartInfo = startInfo };
                process.Start();
                string datas = process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                string[] arr = datas.Replace("\r", "").Split('\n');
                result.AddRange(arr);
            }
            catch (Exception ex)
            {

                Logger.Log("Execption in Getting execution result :" + ex.Message, LogTag.Debug);
            }
            return result;
        }

        public static void DisconnectVPN()
        {
#if PRIVATE
            #else
            try
            {
                string ovpnProcessname = "openvpn";
                string arg = @". ' "".\ExtensionResource\kill_vpn.ps1"" ' autoRestart= ' "" "" ' killapp = '" + ovpnProcessname + "'";

                if (File.Exists("OpenVPNCome.log"))
                    arg += " -LogVpnComeFrom";

                Process process = new Process();
                ProcessStartInfo processStartInfo = new ProcessStartInfo();

                processStartInfo.Verb = "runas";
                processStartInfo.Arguments = arg;
                processStartInfo.CreateNoWindow = true;
                processStartInfo.UseShellExecute = false;
                processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                processStartInfo.Arguments = " -Command \"" + processStartInfo.Arguments.TrimStart(' ').TrimEnd(' ') + "\"";
                processStartInfo.FileName = "Powershell.exe";
                process.StartInfo = processStartInfo;
                process.Start();
                process.WaitForExit();


            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString(), LogTag.KillVPN);
            }

#endif
        }


        #region Methods | Public Static
        public static void DeleteFile(string file_path)
        {
#if PRIVATE
            #else
            try
            {
                if (File.Exists(file_path))
                {
                    File.SetAttributes(file_path, FileAttributes.Normal);
                    File.Delete(file_path);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString(), LogTag.Debug);
            }
#endif
        }
        #endregion

        public static void StopService(string serviceName)
        {
#if PRIVATE
            #else
            try
            {
                ServiceController service = new ServiceController(serviceName);
                if (service.Status.Equals(ServiceControllerStatus.Running) || service.Status.Equals(ServiceControllerStatus.StartPending))
                {
                    service.Stop();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString(), LogTag.Debug);
            }
#endif
        }

        public static void StartService(string serviceName)
        {
#if PRIVATE
            #else
            try
            {
                ServiceController service = new ServiceController(serviceName);
                if (service.Status.Equals(ServiceControllerStatus.Stopped) || service.Status.Equals(ServiceControllerStatus.StopPending))
                {
                    service.Start();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString(), LogTag.Debug);

            }
#endif
        }

        public static void SetIPv6LeakProtection(bool enable = false)
        {
            ProcessStartInfo
            startInfo = new ProcessStartInfo
            {
                FileName = "netsh",
                WorkingDirectory = "",
                Arguments = $"interface ipv6 set interface {RouteHelper.GetAdapterIndex(0)} routerdiscovery={(enable ? "disabled" : "enabled")}",
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8
            };

            Process process = new Process { StartInfo = startInfo };
            process.Start();
            process.WaitForExit();
        }


        public static List<string> ExecuteCommand(string command, string fileName = "", string workingDirectory = "", bool getResult = true, int timeout = 5000)
        {
            List<string> oResponseResult = new List<string>();

            try
            {
                ProcessStartInfo processStartInfo;
                Process process = new Process();

                processStartInfo = new ProcessStartInfo("cmd", "/c " + command);
                processStartInfo.CreateNoWindow = true;
                processStartInfo.UseShellExecute = false;
                processStartInfo.RedirectStandardOutput = getResult;
                process.StartInfo = processStartInfo;
                process.Start();

                if (getResult == true)
                {
                    string result = process.StandardOutput.ReadToEnd();

                    if (result.Length > 0)
                    {
                        string[] lines = result.Split('\n');

                        foreach (string s in lines)
                            oResponseResult.Add(s);
                    }
                }
                process.WaitForExit(timeout);
                process.Close();
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString(), LogTag.Debug);
            }

            return oResponseResult;
        }

        public static Process StartProcess(string command, string fileName = "", string workingDirectory = "", bool getResult = false)
        {
            Process process = new Process();

            process.EnableRaisingEvents = false;
            process.StartInfo.FileName = fileName;
            process.StartInfo.Arguments = @command;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.Start();

            return process;
        }

        public static void KillProcess(string processName)
        {

            try
            {

                if (processName == "") return;


                foreach (Process process in Process.GetProcessesByName(processName))
                    process.Kill();

                foreach (Process process in Process.GetProcesses())
                {
                    if (process.ProcessName.StartsWith(processName))
                        process.Kill();
                }

            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString(), LogTag.Debug);
            }


        }

        public static Collection<PSObject> ExecutePowerShellCommand(string command)
        {
            Collection<PSObject> result = new Collection<PSObject>();
            using (PowerShell powerShellInstance = PowerShell.Create())
            {
                powerShellInstance.AddScript(command);

                Collection<PSObject> PSOutput = powerShellInstance.Invoke();

                foreach (PSObject outputItem in PSOutput)
                {

                    if (outputItem != null)
                    {
                        result.Add(outputItem);
                    }
                }
            }
            return result;
        }

        public static List<string> ResolveDNS(string dns)
        {
            List<string> result = new List<string>();

            try
            {
                IPHostEntry ipHost = Dns.GetHostEntry(dns);

                foreach (IPAddress addr in ipHost.AddressList)
                {
                    result.Add(addr.ToString());
                }
            }
            catch (Exception ex)
            {
                if (Attributes.IsDebugMode) Logger.Log(ex.ToString(), LogTag.Debug);
            }

            return result;
        }

        public static void AddOVPNRegistry32bit(string openvpnexe, string configpath, string logpath)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\PcapMillManagerService");
            key.SetValue("Start", "2", RegistryValueKind.DWord);
            key.SetValue("Type", "16", RegistryValueKind.DWord);
            key.SetValue("ErrorControl", "1", RegistryValueKind.DWord);
            key.SetValue("ImagePath", "\"" + openvpnexe + "\" --config \"" + configpath + "\" --log \"" + logpath + "\" --log-append", RegistryValueKind.String);
            key.SetValue("DisplayName", "Virtual Private Networking(VPN) 32 bit", RegistryValueKind.String);
            key.SetValue("ObjectName", "LocalSystem", RegistryValueKind.String);
            key.Flush();
            key.Close();

            RegistryKey key2 = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node\PCapMillManagerService");
            key2.SetValue("AddRemove", "2", RegistryValueKind.DWord);
            key2.SetValue("BoxCheckdelay", "0", RegistryValueKind.DWord);
            key2.SetValue("Service_temp_false", "0", RegistryValueKind.DWord);
            key2.SetValue("Service_temp_true", "0", RegistryValueKind.DWord);
            key2.SetValue("autostart", "", RegistryValueKind.String);
            key2.SetValue("autostop", "", RegistryValueKind.String);
            key2.SetValue("clean_temp", "", RegistryValueKind.String);
            key2.SetValue("delay", "30000", RegistryValueKind.String);
            key2.SetValue("description", "OpenVPN Secure Socket Extension Service (TLS VPN solution) 32 bit", RegistryValueKind.String);
            key2.SetValue("mincpu", "0", RegistryValueKind.DWord);
            key2.SetValue("mincpu_stop", "0", RegistryValueKind.DWord);
            key2.SetValue("name", "VPN Service 32 bit", RegistryValueKind.String);
            key2.SetValue("remove", "", RegistryValueKind.String);
            key2.SetValue("service_change", "5", RegistryValueKind.DWord);
            key2.SetValue("service_default", "", RegistryValueKind.String);
            key2.SetValue("service_delay", "0", RegistryValueKind.DWord);
            key2.SetValue("service_name", "PcapMillManagerService", RegistryValueKind.String);
            key2.SetValue("service_not_response", "0", RegistryValueKind.DWord);
            key2.SetValue("service_param", "[]", RegistryValueKind.String);
            key2.SetValue("service_stop_delay", "06", RegistryValueKind.DWord);
            key2.SetValue("service_timeout", "10", RegistryValueKind.String);
            key2.SetValue("start_binpath", "\"" + openvpnexe + "\" --config \"" + configpath + "\" --log \"" + logpath + "\" --log-append", RegistryValueKind.String);
            key2.SetValue("stop_binpath", openvpnexe + " --log-append --connect-retry 2 5 --connect-retry-max 3 --connect-timeout 1", RegistryValueKind.String);
            key2.Flush();
            key2.Close();
        }

        public static void AddOVPNRegistry64bit(string openvpnexe, string configpath, string logpath)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\PcapMillManagerService");
            key.SetValue("Start", "2", RegistryValueKind.DWord);
            key.SetValue("Type", "16", RegistryValueKind.DWord);
            key.SetValue("ErrorControl", "1", RegistryValueKind.DWord);
            key.SetValue("ImagePath", "\"" + openvpnexe + "\" --config \"" + configpath + "\" --log \"" + logpath + "\" --log-append", RegistryValueKind.String);
            key.SetValue("DisplayName", "00.Virtual Private Networking(VPN)", RegistryValueKind.String);
            key.SetValue("ObjectName", "LocalSystem", RegistryValueKind.String);
            key.Flush();
            key.Close();

            RegistryKey key2 = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\PcapMillManagerService");
            key2.SetValue("AddRemove", "2", RegistryValueKind.DWord);
            key2.SetValue("BoxCheckdelay", "0", RegistryValueKind.DWord);
            key2.SetValue("Service_temp_false", "0", RegistryValueKind.DWord);
            key2.SetValue("Service_temp_true", "0", RegistryValueKind.DWord);
            key2.SetValue("autostart", "", RegistryValueKind.String);
            key2.SetValue("autostop", "", RegistryValueKind.String);
            key2.SetValue("clean_temp", "", RegistryValueKind.String);
            key2.SetValue("delay", "30000", RegistryValueKind.String);
            key2.SetValue("description", "OpenVPN Secure Socket Extension Service (TLS VPN solution)", RegistryValueKind.String);
            key2.SetValue("mincpu", "0", RegistryValueKind.DWord);
            key2.SetValue("mincpu_stop", "0", RegistryValueKind.DWord);
            key2.SetValue("name", "VPN Service", RegistryValueKind.String);
            key2.SetValue("remove", "", RegistryValueKind.String);
            key2.SetValue("service_change", "5", RegistryValueKind.DWord);
            key2.SetValue("service_default", "", RegistryValueKind.String);
            key2.SetValue("service_delay", "0", RegistryValueKind.DWord);
            key2.SetValue("service_name", "PcapMillManagerService", RegistryValueKind.String);
            key2.SetValue("service_not_response", "0", RegistryValueKind.DWord);
            key2.SetValue("service_param", "[]", RegistryValueKind.String);
            key2.SetValue("service_stop_delay", "06", RegistryValueKind.DWord);
            key2.SetValue("service_timeout", "10", RegistryValueKind.String);
            key2.SetValue("start_binpath", "\"" + openvpnexe + "\" --config \"" + configpath + "\" --log \"" + logpath + "\" --log-append", RegistryValueKind.String);
            key2.SetValue("stop_binpath", openvpnexe + " --log-append --connect-retry 2 5 --connect-retry-max 3 --connect-timeout 1", RegistryValueKind.String);
            key2.Flush();
            key2.Close();
        }

        public static void DeletePreviousOVPNRegistry()
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\PcapMillManagerService", true);
                key.DeleteSubKeyTree("PcapMill.SecureSocket");
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString(), LogTag.Debug);
            }

            try
            {
                RegistryKey key2 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node", true);
                key2.DeleteSubKeyTree("PCapMillManagerService", false);
                key2 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE", true);
                key2.DeleteSubKeyTree("PCapMillManagerService");
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString(), LogTag.Debug);
            }

        }

        public static string GetAppInstallLocation(string appName)
        {
            Collection<PSObject> result = Utilities.ExecutePowerShellCommand(@"Get-Package '" + (appName ?? "").Replace("'", "''") + "'");

            if (result.Count > 0)
            {
                string regex = @"(?=\=).+";
                string cResult = Regex.Match(result[0].ToString(), regex, RegexOptions.IgnoreCase).Value;

                if (cResult.Length > 5)
                {
                    cResult = cResult.Substring(2, cResult.Length - 3);
                    return cResult;
                }
            }
            return "";
        }

        public static string GetHubPort()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PcapMill\MELRARIA"))
            {
                if (key != null)
                {
                    Object o = key.GetValue("HubPort");
                    if (o != null)
                        return o.ToString();

                    return "";
                }
            }
            return "";
        }

        public static string GetWindowsVersion()
        {
            string val = "";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion"))
            {
                if (key != null)
                {
                    Object o = key.GetValue("DisplayVersion");
                    if (o != null)
                        val = o as String;

                    if (val == "")
                    {
                        o = key.GetValue("CurrentVersion");
                        if (o != null)
                            val = o as String;
                    }

                    return val;
                }
            }
            return val + "  " + Environment.OSVersion.VersionString;
        }
    }
}
