using System;

namespace Tally
{
    public static class CrashHandlerDelegate
    {
        public static void HandleCrashException(object sender, UnhandledExceptionEventArgs e)
        {
            HockeyAppHelper.SendCrash(e.ExceptionObject as Exception ?? new Exception(Convert.ToString(e.ExceptionObject)));
        }
    }
}
