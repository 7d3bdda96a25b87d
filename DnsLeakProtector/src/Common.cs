/*
 * Computes once, in a static constructor, the name of the application's base directory and keeps
 * it in ExeName for other code to read, while ExecutablesDirectory here always returns null.
 */
using System;
using System.Net.NetworkInformation;
using System.Security.Principal;

namespace DnsLeakProtector
{
    public abstract class Common
    {
        public static string ExeName;

        public static string ExecutablesDirectory
        {
            get
            {
                return null;
            }
        }
        static Common()
        {
            // Drops the trailing separator, splits on backslashes and keeps the last piece; for
            // example "C:\Apps\Tool\" becomes "C:\Apps\Tool" and then yields "Tool", and an empty
            // base directory would make Substring throw.
            ExeName = AppDomain.CurrentDomain.BaseDirectory.Substring(0, AppDomain.CurrentDomain.BaseDirectory.Length - 1).Split('\\')[AppDomain.CurrentDomain.BaseDirectory.Substring(0, AppDomain.CurrentDomain.BaseDirectory.Length - 1).Split('\\').Length - 1];
        }
    }
}
