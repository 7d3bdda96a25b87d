// Stand-in for the PowerShell hosting API (System.Management.Automation), with only the members
// MelreVel calls. Invoke hands the script to the Powershell.exe program on PATH (a stand-in of
// stubs/bin here) and returns each line it prints as an object.
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;

namespace System.Management.Automation
{
    public sealed class PowerShell : IDisposable
    {
        private readonly StringBuilder _script = new StringBuilder();

        public static PowerShell Create() => new PowerShell();

        public PowerShell AddScript(string script)
        {
            _script.AppendLine(script);
            return this;
        }

        public Collection<PSObject> Invoke()
        {
            var result = new Collection<PSObject>();
            var info = new ProcessStartInfo("Powershell.exe", "-NoProfile -Command -")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(info))
            {
                process.StandardInput.Write(_script.ToString());
                process.StandardInput.Close();
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                    if (line.Length > 0)
                        result.Add(new PSObject(line));
                process.WaitForExit();
            }
            return result;
        }

        public void Dispose()
        {
        }
    }

    public class PSObject
    {
        private readonly object _baseObject;

        public PSObject(object obj)
        {
            _baseObject = obj;
        }

        public override string ToString() => _baseObject.ToString();
    }
}
