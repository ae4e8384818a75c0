/*
 * Tests pcWMI's process, drive, operating-system and query methods against the running machine,
 * which here has /bin/sleep and /etc/os-release. Each test instance copies sleep under a random
 * name into its own temporary folder, starts that copy with a 60-second argument, and polls until
 * the observed processes change; Dispose stops any copies still running and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using Xunit;

namespace Root.Tests
{
    // Only a uniquely named copy of /bin/sleep is ever started, counted or stopped here:
    // ProcessStop ends every process of the name it is given.
    public class WmiTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// The random suffix keeps the process name distinct from every other program, so counts
        /// and stops touch only this test's copies.
        /// </summary>
        private readonly string name = "rootsleep" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly string program;
        private readonly pcWMI wmi = new pcWMI();

        public WmiTests()
        {
            program = Path.Combine(folder, name);
            File.Copy("/bin/sleep", program);
        }

        public void Dispose()
        {
            wmi.ProcessStop(name);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Polls up to 100 times with 50 ms pauses, about five seconds, then returns one final
        /// evaluation, since a started or stopped process may not show up at once.
        /// </summary>
        private static bool Within(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        [Fact]
        public void ProcessesAreStartedFoundCountedAndStopped()
        {
            // The asserts show pcWMI matches processes by this backslash form of the path as well
            // as by the bare name.
            string windowsPath = program.Replace('/', '\\');
            Assert.True(wmi.ProcessStart(program + " 60"));
            Assert.True(wmi.ProcessStart("\"" + program + "\" 60"));
            Assert.True(Within(() => wmi.ProcessRunningCount(name) == 2));
            Assert.True(wmi.ProcessIsExisted(name));
            Assert.True(wmi.ProcessIsExisted(windowsPath));
            Assert.Equal(2, wmi.ProcessRunningCount(windowsPath));

            // Stopping by the backslash path ends both copies; the later start then checks that
            // stopping by bare name works too.
            Assert.True(wmi.ProcessStop(windowsPath));
            Assert.True(Within(() => !wmi.ProcessIsExisted(windowsPath)));

            Assert.True(wmi.ProcessStart(program + " 60"));
            Assert.True(Within(() => wmi.ProcessIsExisted(name)));
            Assert.True(wmi.ProcessStop(name));
            Assert.True(Within(() => !wmi.ProcessIsExisted(name)));
            Assert.Equal(0, wmi.ProcessRunningCount(name));
        }

        [Fact]
        public void MissingProgramsAndNamesAreReportedAsAbsent()
        {
            // A program that does not exist makes ProcessStart return false rather than throw.
            Assert.False(wmi.ProcessStart(Path.Combine(folder, "missing") + " 60"));
            Assert.False(wmi.ProcessIsExisted(name));
            Assert.False(wmi.ProcessIsExisted(""));
            Assert.False(wmi.ProcessIsExisted(@"\no\such\" + name));
            Assert.Equal(0, wmi.ProcessRunningCount(@"\no\such\" + name));
        }

        [Fact]
        public void LogicalDrivesAreListed()
        {
            Assert.Contains("/", wmi.GetLogicalDriveCollection());
        }

        [Fact]
        public void OperatingSystemAndQueriesAnswerFromThisMachine()
        {
            // The expected caption is the PRETTY_NAME value with its surrounding quotes removed.
            string prettyName = File.ReadAllLines("/etc/os-release").First(l => l.StartsWith("PRETTY_NAME=")).Substring(12).Trim('"');
            Assert.Equal(prettyName, wmi.GetOSCaption());

            ManagementObjectCollection disks = wmi.GetWMIObjectByQuery("select Name, DriveType from Win32_LogicalDisk where Name = '/'");
            Assert.Equal(1, disks.Count);
            foreach (ManagementBaseObject disk in disks)
            {
                Assert.Equal("3", disk["DriveType"].ToString());
            }
            Assert.Equal(0, wmi.GetWMIObjectByQuery("select * from Win32_LogicalDisk where Name = \"Q:\"").Count);
            // Text that is not a query returns null, while a valid query with no matches returns
            // an empty collection.
            Assert.Null(wmi.GetWMIObjectByQuery("this is no query"));
        }
    }
}
