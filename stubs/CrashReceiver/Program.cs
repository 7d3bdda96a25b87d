// Stand-in for the crash-report service that Tally's CrashLogger sends to: it listens on the
// prefix it is given (default http://127.0.0.1:5080/) and stores each report it receives at
// /api/2/apps/<identifier>/crashes as a file in <store>/<identifier>/ (default $STUB_STATE/crashes).
using System;
using System.IO;
using System.Net;

namespace CrashReceiver
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            var store = args.Length > 1 ? args[1] : Path.Combine(Environment.GetEnvironmentVariable("STUB_STATE") ?? "/tmp/stub-state", "crashes");
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Receiving crash reports at " + prefix + ", storing them in " + store);
            while (true)
            {
                var context = listener.GetContext();
                var parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                if (context.Request.HttpMethod == "POST" && parts.Length == 5 && parts[0] == "api" && parts[2] == "apps" && parts[4] == "crashes")
                {
                    var folder = Directory.CreateDirectory(Path.Combine(store, Uri.UnescapeDataString(parts[3]))).FullName;
                    var file = Path.Combine(folder, DateTime.UtcNow.Ticks + ".log");
                    using (var reader = new StreamReader(context.Request.InputStream))
                        File.WriteAllText(file, reader.ReadToEnd());
                    Console.WriteLine("Stored " + file);
                    context.Response.StatusCode = 201;
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }
    }
}
