/*
 * Covers Tally's Logger and crash reporting: lines written to LogPath, removal of old logs, and
 * crash reports reaching a CrashReceiver that runs in this process on a free loopback port. The
 * crash test depends on order, because a report sent before Configure must not arrive and one sent
 * after it must.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Tally;
using Xunit;

namespace Tests
{
    public class TallyTests
    {
        [Fact]
        public void LogWritesFormattedLinesToLogPath()
        {
            // A fresh Guid ties the matched lines to this run even when the log file already holds
            // earlier output.
            var id = Guid.NewGuid().ToString();
            Logger.Log("tagged " + id, LogTag.WARNING);
            // The eLogOnly state is expected to be written with the INFO tag.
            Logger.Log("state " + id, eLogState.eLogOnly);

            var lines = File.ReadAllLines(Logger.LogPath);
            // Each line ends with " TAG\tmessage" and carries the writing thread's id in brackets.
            Assert.Contains(lines, l => l.EndsWith(" WARNING\ttagged " + id) && l.Contains("[" + Thread.CurrentThread.ManagedThreadId + "]"));
            Assert.Contains(lines, l => l.EndsWith(" INFO\tstate " + id));
        }

        [Fact]
        public void ClearLogsDeletesOnlyLogsOlderThanTwelveHours()
        {
            var folder = Path.GetDirectoryName(Logger.LogPath);
            var old = Path.Combine(folder, "old.log");
            File.WriteAllText(old, "old");
            // A day old, past the twelve-hour cutoff; the fresh line written just after ensures
            // LogPath exists and is new enough to survive.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-1));
            Logger.Log("fresh");

            Logger.ClearLogs();

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(Logger.LogPath));
        }

        [Fact]
        public void CrashesReachTheReceiverOnlyOnceConfigured()
        {
            var store = Path.Combine(Stubs.State, "crashes-" + Guid.NewGuid());
            // Port 0 makes the OS choose a free port, which is released right away so the receiver
            // can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            new Thread(() => CrashReceiver.Program.Main(new[] { url, store })) { IsBackground = true }.Start();
            Environment.SetEnvironmentVariable("CRASH_REPORT_URL", url);
            // Gives the receiver a second to start listening.
            Thread.Sleep(1000);

            HockeyAppHelper.SendCrash(new Exception("before configure"));
            Thread.Sleep(1000);
            // Without Configure nothing is delivered, so the store folder is never created.
            Assert.False(Directory.Exists(store));

            HockeyAppHelper.Configure(AppDomain.CurrentDomain, "2.1", "tests-app", "Tests");
            // Calls the unhandled-exception handler directly, as the runtime would on a crash.
            CrashHandlerDelegate.HandleCrashException(this, new UnhandledExceptionEventArgs(new InvalidOperationException("unhandled"), false));

            var folder = Path.Combine(store, "tests-app");
            // Polls up to 100 times at 100 ms, about 10 seconds, for a report in the folder named
            // after the app id.
            for (var i = 0; i < 100 && !(Directory.Exists(folder) && Directory.GetFiles(folder).Any()); i++)
                Thread.Sleep(100);
            var report = File.ReadAllText(Directory.GetFiles(folder).Single());
            Assert.Contains("System.InvalidOperationException: unhandled", report);
            Assert.Contains("Begin point: STARTUP CRASH!", report);
            Assert.Contains("Version: 2.1", report);
        }
    }
}
