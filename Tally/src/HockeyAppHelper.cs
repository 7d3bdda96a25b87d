/*
 * Keeps the application details given once to Configure and turns any exception into a CrashLogger
 * report: SendCrash copies the details, adds the begin point, logs the crash and hands the report
 * to SubmitCrashAsync. Configure also routes unhandled exceptions to the same path.
 */
using System;
using System.Linq;
using System.Threading;

namespace Tally
{   
    public sealed class HockeyAppHelper
    {
        private static AppDomain _currentDomain;

        static string _version;

        static string _identifier;

        static string _applicationName;

        static string _username;

        private HockeyAppHelper()
        {
        }

        public static void Configure(AppDomain appDomain, string version, string identifier, string applicationName, string username = "")
        {
            _currentDomain = appDomain;
            _version = version;
            _identifier = identifier;
            _applicationName = applicationName;
            _username = username;

            // The handler goes on AppDomain.CurrentDomain, not appDomain, and each call adds it
            // again, so configuring twice reports each unhandled crash twice.
            AppDomain.CurrentDomain.UnhandledException += CrashHandlerDelegate.HandleCrashException;
        }

        private static string DescribeFields(object o)
        {
            var fi = o.GetType().GetFields();

            return string.Join("\n", fi.Select(t => t.Name + " => " + t.GetValue(o)));
        }

        public static void SendCrash(Exception exception)
        {
            // The stored domain only marks that Configure ran; before that, crashes are dropped
            // without logging.
            if (_currentDomain == null)
            {
                return;
            }
            
            // The inner exception, if any, is described by its public fields, one "name => value"
            // line each, after the outer exception's text.
            var crash = new CrashLogger
            {
                ApplicationVersion = _version,
                BundleIdentifier = _identifier,
                ApplicationName = _applicationName,
                Username = _username,
                StackTrace = exception.ToString() + ", InnerException: " + ((exception.InnerException == null) ? " None" : DescribeFields(exception.InnerException))
            };
            // A null or blank AppBootStrapper.BeginPoint is reported as STARTUP CRASH!.
            crash.BeginPoint = !string.IsNullOrWhiteSpace(AppBootStrapper.BeginPoint) ? AppBootStrapper.BeginPoint : "STARTUP CRASH!";

            Logger.Log(crash.BeginPoint, LogTag.INFO);
            Logger.Log(exception, LogTag.CRASH, false);

            crash.SubmitCrashAsync();
        }

        public static void SendCrashAsync(Exception exception)
        {
            new Thread(() =>
            {
                SendCrash(exception);
            }).Start();
        }
    }
}
