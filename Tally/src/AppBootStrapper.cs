namespace Tally
{
    /// <summary>
    /// Where the application's start has got to; a crash report names it as its begin point.
    /// </summary>
    public static class AppBootStrapper
    {
        public static string BeginPoint;
    }
}
