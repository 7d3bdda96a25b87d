/*
 * Builds a plain-text crash report from the application's details and a stack trace, and posts it
 * to the configured service. HockeyAppHelper fills the properties and calls SubmitCrashAsync; the
 * report is built on the caller's thread, and only the upload runs on a new thread, whose failure
 * is logged rather than thrown.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace Tally
{
    /// <summary>
    /// One crash report for the crash-report service, whose address is the setting CRASH_REPORT_URL
    /// (an environment variable); without it no report leaves the machine.
    /// </summary>
    public class CrashLogger
    {
        public string ApplicationVersion { get; set; }
        public string BundleIdentifier { get; set; }
        public string ApplicationName { get; set; }
        public string Username { get; set; }
        public string StackTrace { get; set; }
        public string BeginPoint { get; set; }

        /// <summary>
        /// Labelled lines, the current UTC time in round-trip "o" form, a blank line, then the
        /// stack trace; a null property leaves its label with nothing after it.
        /// </summary>
        private string Report()
        {
            return new StringBuilder()
                .AppendLine("Package: " + BundleIdentifier)
                .AppendLine("Application: " + ApplicationName)
                .AppendLine("Version: " + ApplicationVersion)
                .AppendLine("OS: " + Environment.OSVersion)
                .AppendLine("User: " + Username)
                .AppendLine("Date: " + DateTime.UtcNow.ToString("o"))
                .AppendLine("Begin point: " + BeginPoint)
                .AppendLine()
                .AppendLine(StackTrace)
                .ToString();
        }

        public void SubmitCrashAsync()
        {
            var serviceUrl = Environment.GetEnvironmentVariable("CRASH_REPORT_URL");
            if (string.IsNullOrEmpty(serviceUrl))
            {
                Logger.Log("No crash-report service is set; the crash stays in the log", LogTag.CRASH);
                return;
            }

            // Built before the thread starts, so the report's date is the moment of submission.
            var report = Report();
            new Thread(() =>
            {
                try
                {
                    using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    {
                        client.UploadString(serviceUrl.TrimEnd('/') + "/api/2/apps/" + Uri.EscapeDataString(BundleIdentifier ?? "") + "/crashes", report);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log("Crash report not sent: " + ex.Message, LogTag.ERROR);
                }
            }).Start();
        }
    }
}
