// Stand-in for WMI (System.Management) on this machine: answers the Win32 classes that Root
// asks for from /proc, DriveInfo and /etc/os-release, and runs Win32_Process's methods.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management
{
    internal static class Win32Provider
    {
        // select * | property list from Class [where Property = 'value' | "value"]
        private static readonly Regex Wql = new Regex(
            @"^\s*select\s+.+?\s+from\s+(?<class>\w+)(\s+where\s+(?<property>\w+)\s*=\s*(?<value>'(\\.|[^'\\])*'|""(\\.|[^""\\])*""))?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex CommandLine = new Regex(@"^\s*(""(?<file>[^""]*)""|(?<file>\S+))\s*(?<arguments>.*)$", RegexOptions.Singleline);

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);

        internal static List<ManagementObject> Select(string query)
        {
            Match match = Wql.Match(query);
            if (!match.Success)
            {
                // WMI reports a query it cannot parse as ManagementException; this stub throws
                // ArgumentException and understands a single equality in the where clause only,
                // without AND, OR or other operators.
                throw new ArgumentException("Invalid query: " + query);
            }

            List<ManagementObject> objects = Instances(match.Groups["class"].Value);
            if (!match.Groups["property"].Success)
            {
                return objects;
            }

            string property = match.Groups["property"].Value;
            string quoted = match.Groups["value"].Value;
            string value = Regex.Replace(quoted.Substring(1, quoted.Length - 2), @"\\(.)", "$1");
            return objects.FindAll(o =>
            {
                object found;
                return o.Values.TryGetValue(property, out found) && found != null
                    && string.Equals(found.ToString(), value, StringComparison.OrdinalIgnoreCase);
            });
        }

        internal static ManagementBaseObject Invoke(ManagementBaseObject target, string methodName, ManagementBaseObject inParameters)
        {
            ManagementBaseObject result = new ManagementBaseObject("__PARAMETERS");
            string method = target.ClassName + "." + methodName;

            if (method.Equals("Win32_Process.Create", StringComparison.OrdinalIgnoreCase))
            {
                Match command = CommandLine.Match((string)inParameters["CommandLine"]);
                try
                {
                    Process process = Process.Start(new ProcessStartInfo(command.Groups["file"].Value.Replace('\\', '/'), command.Groups["arguments"].Value) { UseShellExecute = false });
                    result["processId"] = (uint)process.Id;
                    result["returnValue"] = 0u;
                }
                catch (Win32Exception)
                {
                    // WMI's code for an unknown failure.
                    result["returnValue"] = 8u;
                }
            }
            else if (method.Equals("Win32_Process.Terminate", StringComparison.OrdinalIgnoreCase))
            {
                Process.GetProcessById(Convert.ToInt32(target["ProcessId"])).Kill();
                result["returnValue"] = 0u;
            }
            else
            {
                throw new NotSupportedException("Method not supported by the WMI stand-in: " + method);
            }

            return result;
        }

        private static List<ManagementObject> Instances(string className)
        {
            switch (className.ToLowerInvariant())
            {
                case "win32_process":
                    return Processes();
                case "win32_logicaldisk":
                    return LogicalDisks();
                case "win32_operatingsystem":
                    return OperatingSystems();
                default:
                    // An unknown class gives ArgumentException in this stub, where WMI throws
                    // ManagementException.
                    throw new ArgumentException("Invalid class: " + className);
            }
        }

        // ExecutablePath is written with backslashes, as WMI writes paths.
        private static List<ManagementObject> Processes()
        {
            List<ManagementObject> processes = new List<ManagementObject>();
            foreach (string folder in Directory.GetDirectories("/proc"))
            {
                int id;
                string state;
                if (!int.TryParse(Path.GetFileName(folder), out id))
                {
                    continue;
                }
                try
                {
                    state = File.ReadAllText(folder + "/stat");
                }
                catch (IOException)
                {
                    // The process ended while the list was read.
                    continue;
                }
                // stat reads "pid (name) state ...": the name may itself hold parentheses.
                int open = state.IndexOf('(');
                int close = state.LastIndexOf(')');
                // A zombie has ended and waits only to be reaped.
                if (state[close + 2] == 'Z')
                {
                    continue;
                }

                string path = ReadLink(folder + "/exe");
                // Only ProcessId, Name and ExecutablePath are set, far fewer than WMI's
                // Win32_Process has, so reading any other property throws.
                ManagementObject process = new ManagementObject("Win32_Process");
                process["ProcessId"] = (uint)id;
                process["Name"] = path == null ? state.Substring(open + 1, close - open - 1) : Path.GetFileName(path);
                process["ExecutablePath"] = path == null ? null : path.Replace('/', '\\');
                processes.Add(process);
            }
            return processes;
        }

        private static string ReadLink(string path)
        {
            byte[] buffer = new byte[4096];
            int length = readlink(path, buffer, buffer.Length);
            return length < 0 ? null : Encoding.UTF8.GetString(buffer, 0, length);
        }

        // DriveInfo's DriveType has WMI's numbering.
        private static List<ManagementObject> LogicalDisks()
        {
            List<ManagementObject> disks = new List<ManagementObject>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                ManagementObject disk = new ManagementObject("Win32_LogicalDisk");
                disk["Name"] = drive.Name;
                disk["Caption"] = drive.Name;
                disk["DriveType"] = (uint)drive.DriveType;
                disk["FreeSpace"] = (ulong)drive.TotalFreeSpace;
                disks.Add(disk);
            }
            return disks;
        }

        private static List<ManagementObject> OperatingSystems()
        {
            ManagementObject system = new ManagementObject("Win32_OperatingSystem");
            foreach (string line in File.ReadAllLines("/etc/os-release"))
            {
                if (line.StartsWith("PRETTY_NAME="))
                {
                    system["Caption"] = line.Substring("PRETTY_NAME=".Length).Trim('"');
                }
            }
            return new List<ManagementObject> { system };
        }
    }
}
