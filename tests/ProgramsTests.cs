/*
 * Runs OpenVPNInstallation.exe and RestartApplication.exe under mono as separate processes and
 * checks their effects on the services folder under Stubs.State, on the registry and on the
 * process list. The assembly attribute turns off parallel test runs, because every test class here
 * shares that folder, the registry and PATH.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class OpenVPNInstallationTests
    {
        static string Services => Path.Combine(Stubs.State, "services");

        /// <summary>
        /// The argument is one comma-joined string: -install or -uninstall, optionally followed by
        /// the program folder; the program runs from the test folder.
        /// </summary>
        static void Install(string args) => Stubs.Mono("OpenVPNInstallation.exe", args, Stubs.Dir);

        [Fact]
        public void InstallWritesServiceRightsAndRegistry()
        {
            Install("-install," + Stubs.Dir);

            // Install stores the rights granted to the service beside its file and writes the
            // config, log and exe paths under SOFTWARE\OpenVPN, with exe_path built from the given
            // folder.
            Assert.Equal("everyone=LQSETOPIU", File.ReadAllText(Path.Combine(Services, "OpenVpnService.grants")).Trim());
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\OpenVPN"))
            {
                Assert.Equal("/usr/share/pure_ovpn/config", key.GetValue("config_dir"));
                Assert.Equal("/usr/share/pelvatec/logs", key.GetValue("log_dir"));
                Assert.Equal(Path.Combine(Stubs.Dir, "bin\\openvpn.exe"), key.GetValue("exe_path"));
            }
        }

        [Fact]
        public void InstallWaitsForAServiceWrapperThatTakesSeconds()
        {
            // Uninstalls first so the service file checked below can only come from this install.
            Install("-uninstall," + Stubs.Dir);
            var program = Directory.CreateDirectory(Path.Combine(Stubs.State, "slow", "bin")).Parent.FullName;
            // A wrapper that sleeps 2 seconds before running the openvpnserv2.exe found on PATH,
            // so the install must wait for it to finish.
            File.WriteAllText(Path.Combine(program, "bin", "openvpnserv2.exe"), "#!/bin/sh\nsleep 2; exec openvpnserv2.exe \"$@\"\n");
            // File.WriteAllText leaves the script without execute permission.
            Stubs.Run("chmod", "+x bin/openvpnserv2.exe", program);

            Install("-install," + program);

            Assert.True(File.Exists(Path.Combine(Services, "OpenVpnService")));
        }

        [Fact]
        public void UninstallRemovesServiceAndKeys()
        {
            Install("-install," + Stubs.Dir);
            Install("-uninstall," + Stubs.Dir);

            Assert.False(File.Exists(Path.Combine(Services, "OpenVpnService")));
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\OpenVPN"));
        }

        [Fact]
        public void WithoutPathReadsApplicationPathFromPreferences()
        {
            // Uninstalls first so the service file can only come from the install that reads the
            // preferences.
            Install("-uninstall," + Stubs.Dir);
            var preferences = "/usr/share/pelvatec/local_preferences.json";
            Directory.CreateDirectory(Path.GetDirectoryName(preferences));
            // With no folder after -install, the folder comes from ApplicationPath in this JSON
            // file; the finally block deletes it so other tests don't pick it up.
            File.WriteAllText(preferences, "{\"ApplicationPath\": \"" + Stubs.Dir + "\"}");
            try
            {
                Install("-install");
                Assert.True(File.Exists(Path.Combine(Services, "OpenVpnService")));
            }
            finally
            {
                File.Delete(preferences);
            }
        }
    }

    public class RestartApplicationTests
    {
        [Fact]
        public void KillsTheRunningProgramAndStartsItFromItsFolder()
        {
            var running = Process.Start(Stubs.LongRunning("demoapp"));

            // Runs from / so the restart cannot rely on the working directory to find the program.
            Stubs.Mono("RestartApplication.exe", "demoapp", "/");

            Assert.True(running.WaitForExit(5000));
            // Exactly one demoapp should remain, the newly started one, and it is killed so no
            // process outlives the test.
            var restarted = Process.GetProcesses().Where(p => p.ProcessName == "demoapp").ToList();
            Assert.Single(restarted);
            restarted[0].Kill();
        }
    }
}
