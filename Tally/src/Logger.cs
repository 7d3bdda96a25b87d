/*
 * Writes timestamped log lines to a single file under the user's application-data folder, and
 * serialises writes and cleanup through one shared lock object. Log builds each line and appends
 * it. ForceLog and the exception overload both route through Log, and the exception overload can
 * also hand the exception to a crash-report helper. ClearLogs removes older files from the same
 * folder. Failures while writing are printed to the console instead of thrown.
 */
using System;
using System.Linq;
using System.Threading;
using System.IO;

namespace Tally
{
    public class Logger
    {
        /// <summary>
        /// Each read recomputes the path and creates the folder if it is absent, so any caller
        /// reading LogPath gets a directory that exists.
        /// </summary>
        private static String _LogPath
        {
            get
            {
                string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string logFolderLocation = Path.Combine(appDataFolder, "ExtractLogs");
                if (!Directory.Exists(logFolderLocation))
                {
                    Directory.CreateDirectory(logFolderLocation);
                }

                return Path.Combine(logFolderLocation, "log.log");
            }
        }

        /// <summary>
        /// Used only as the lock object shared by ClearLogs and Log; the function itself is never
        /// invoked here.
        /// </summary>
        private static Func<string, bool> _syncRoot = a => true;
        public static string LogPath { get { return _LogPath; } }
        private static void EnsureDirectory(string filePath) { Directory.CreateDirectory(Path.GetDirectoryName(filePath)); }

        private static void CreateLogDirectory(string filePath) { Directory.CreateDirectory(Path.GetDirectoryName(filePath)); }

        public static void ClearLogs()
        {
            lock (_syncRoot)
            {
                // Deletes every file in the log folder, not only the log file, if it was created
                // more than 12 hours before now: a file 13 hours old is removed, one 11 hours old
                // stays.
                foreach (var f in new DirectoryInfo(Path.GetDirectoryName(LogPath)).GetFiles().Where(f => f.CreationTime < DateTime.Now.AddHours(-12)))
                {
                    f.Delete();
                }
            }
        }

        public static void ForceLog(string LogMessage, LogTag TAG = LogTag.INFO, string origin = "PelvaTec")
        {
            Log(LogMessage, TAG, origin, true);
        }

        public static void Log(string LogMessage, LogTag TAG = LogTag.INFO, string origin = "PelvaTec", bool isForcedLog = false)
        {
            if (isForcedLog)
            {
                lock (_syncRoot)
                {
                    try
                    {
                        // Produces "timestamp [thread id]  TAG<tab>message" plus a newline; the
                        // thread id helps separate lines from interleaved callers.
                        var formattedString = DateTime.Now + " [" + Thread.CurrentThread.ManagedThreadId + "] " + " " + TAG + "\t" + LogMessage + Environment.NewLine;

                        if (!Directory.Exists(Path.GetDirectoryName(LogPath)))
                        {
                            CreateLogDirectory(LogPath);
                        }

                        // AppendAllText creates the file on first use and appends to it
                        // afterwards.
                        File.AppendAllText(LogPath, formattedString);
                    }
                    catch (Exception ex)
                    {
                        // Logging errors are caught here so a failed write never breaks the
                        // caller.
                        Console.WriteLine(ex.ToString());
                    }
                }
            }
            else if (IsDebugLog)
            {
                lock (_syncRoot)
                {
                    try
                    {
                        var formattedString = DateTime.Now + " [" + Thread.CurrentThread.ManagedThreadId + "] " + " " + TAG + "\t" + LogMessage + Environment.NewLine;

                        if (!Directory.Exists(Path.GetDirectoryName(LogPath)))
                        {
                            CreateLogDirectory(LogPath);
                        }

                        File.AppendAllText(LogPath, formattedString);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                    }
                }
            }
        }

        public static void Log(string LogMessage, eLogState logState)
        {
            Log(LogMessage);
        }

        public static bool IsDebugLog { get { return true; } }

        /// <summary>
        /// Passes isForcedLog through, so exceptions reach the file by the same branches as text
        /// messages; setting reportError to false skips the crash helper.
        /// </summary>
        public static void Log(Exception exception, LogTag TAG = LogTag.ERROR, bool reportError = true, string origin = "PelvaTec", bool isForcedLog= false)
        {
                    Log(exception.ToString(), TAG, origin, isForcedLog);
                    if (reportError)
                    {
                        HockeyAppHelper.SendCrashAsync(exception);
                    }
        }

        /// <summary>
        /// Writes to the console only, never to the log file.
        /// </summary>
        public static void TestLog(string message)
        {
            if (IsDebugLog)
            {
                Console.WriteLine(message);
            }
        }

        private Logger()
        {
        }
    }
}
