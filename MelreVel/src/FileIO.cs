using System;
using System.IO;

namespace MelreVel
{
    public static class FileIO
    {
        /// <summary>The file's text, or an empty string when there is no such file.</summary>
        public static string ReadFile(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }

    public static class FilePath
    {
        /// <summary>The comma-separated DNS servers in use, beside the application's local preferences.</summary>
        public static readonly string DnsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "pelvatec", "dns.txt");
    }

    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
