using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace Tests
{
    // Runs the programs as the README starts them, with the stand-ins of stubs/bin first on PATH.
    static class Stubs
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string State = Path.Combine(Path.GetTempPath(), "stub-state-tests");

        static Stubs()
        {
            if (Directory.Exists(State))
                Directory.Delete(State, true);
            Environment.SetEnvironmentVariable("STUB_STATE", State);
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Dir, "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>This machine's active Ethernet adapter, the one the DNS helpers act on.</summary>
        public static NetworkInterface Adapter => NetworkInterface.GetAllNetworkInterfaces().First(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType == NetworkInterfaceType.Ethernet);

        public static void Run(string file, string args, string workingDirectory)
        {
            using (var process = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = workingDirectory, UseShellExecute = false }))
                process.WaitForExit();
        }

        /// <summary>Builds a program of that name in the test folder that runs until it is killed.</summary>
        public static string LongRunning(string name)
        {
            var app = Path.Combine(Dir, name);
            File.WriteAllText(app + ".c", "#include <unistd.h>\nint main(void){for(;;)pause();}\n");
            Run("cc", "-o \"" + app + "\" \"" + app + ".c\"", Dir);
            return app;
        }

        public static void Mono(string exe, string args, string workingDirectory) =>
            Run("mono", "\"" + Path.Combine(Dir, exe) + "\" " + args, workingDirectory);
    }
}
