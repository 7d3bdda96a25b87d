// A caller of Tally: logs, configures crash reporting, then reports a caught exception to the
// crash-report service named by CRASH_REPORT_URL.
using System;
using Tally;

class Program
{
    static void Main()
    {
        Logger.Log("Example started");
        Logger.ForceLog("Forced line", LogTag.WARNING);
        Console.WriteLine("Logged to " + Logger.LogPath);

        HockeyAppHelper.Configure(AppDomain.CurrentDomain, "1.0.0", "tally-example", "TallyExample", Environment.UserName);
        AppBootStrapper.BeginPoint = "Example.Main";
        try
        {
            throw new InvalidOperationException("Example failure");
        }
        catch (Exception ex)
        {
            HockeyAppHelper.SendCrash(ex);
        }
        Console.WriteLine("Crash reported to " + Environment.GetEnvironmentVariable("CRASH_REPORT_URL"));
    }
}
