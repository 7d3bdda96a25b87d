/*
 * Forwards each unhandled AppDomain exception to HockeyAppHelper, which logs and reports it.
 */
using System;

namespace Tally
{
    public static class CrashHandlerDelegate
    {
        public static void HandleCrashException(object sender, UnhandledExceptionEventArgs e)
        {
            HockeyAppHelper.SendCrash((Exception)e.ExceptionObject);
        }
    }
}
