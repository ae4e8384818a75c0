/*
 * Tests pcDirFile's file and printer listings, path helpers, drive type and date folders, and
 * pcRegistry's write and read, against this machine. Each test instance gets a fresh temporary
 * folder that Dispose deletes; paths go to the library with backslashes; printers are added and
 * removed with lpadmin; registry keys are deleted after use.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Root.Storage;
using Xunit;

namespace Root.Tests
{
    public class StorageTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly pcDirFile dirFile = new pcDirFile();

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // Paths written with backslashes, as the library's callers write them; MONO_IOMAP=all maps them.
        private string Windows(string path)
        {
            return path.Replace('/', '\\');
        }

        private static void Run(string program, string arguments)
        {
            // The program is started directly rather than through a shell, and a nonzero exit code
            // fails the test, so a failed lpadmin stops it before any check.
            Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false });
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
        }

        [Fact]
        public void FilesMatchingAPatternAreListed()
        {
            File.WriteAllText(Path.Combine(folder, "a.txt"), "");
            File.WriteAllText(Path.Combine(folder, "b.txt"), "");
            File.WriteAllText(Path.Combine(folder, "c.log"), "");

            // Any backslashes in the results are turned into / first, as Path.GetFileName on this
            // platform splits on / only; the names are sorted so the listing's order does not
            // matter.
            string[] files = dirFile.DirArray(Windows(folder) + @"\*.txt");
            string[] names = Array.ConvertAll(files, f => Path.GetFileName(f.Replace('\\', '/')));
            Array.Sort(names);
            Assert.Equal(new[] { "a.txt", "b.txt" }, names);
            // ? matches exactly one character, so ?.log matches c.log, and the enumerator must
            // yield it and then end.
            IEnumerator listed = dirFile.DirCollection(Windows(folder) + @"\?.log");
            Assert.True(listed.MoveNext());
            Assert.EndsWith("c.log", (string)listed.Current);
            Assert.False(listed.MoveNext());
        }

        [Fact]
        public void InstalledPrintersAreListed()
        {
            string printer = "RootTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Run("lpadmin", "-p " + printer + " -E -v file:///dev/null");
            try
            {
                string[] printers = null;
                // PrintersArray fills the ref array and returns how many names it put there.
                int count = dirFile.PrintersArray(ref printers);
                Assert.Equal(printers.Length, count);
                Assert.Contains(printer, printers);

                ArrayList collected = new ArrayList();
                IEnumerator e = dirFile.PrintersCollection();
                while (e.MoveNext())
                {
                    collected.Add(e.Current);
                }
                // The enumerator must give the same printers in the same order as the array.
                Assert.Equal(printers, collected.ToArray(typeof(string)));
            }
            finally
            {
                // The printer is removed even when an assertion above fails.
                Run("lpadmin", "-x " + printer);
            }
        }

        [Fact]
        public void PathsAreEndedAndShortened()
        {
            // Spaces around the path are trimmed before the backslash is added, and a path already
            // ending in one gets no second.
            Assert.Equal(@"C:\Data\", dirFile.AddBackSlash(" C:\\Data "));
            Assert.Equal(@"C:\Data\", dirFile.AddBackSlash(@"C:\Data\"));
            // The full path has 28 characters; within 25 the middle folders become ..., giving
            // C:\...\Dir3\report.txt with 22, while keeping Dir2 too would need 27; within 20 Dir3
            // goes as well, giving 17.
            Assert.Equal(@"C:\...\Dir3\report.txt", dirFile.DisplayPath(@"C:\Dir1\Dir2\Dir3\report.txt", 25));
            Assert.Equal(@"C:\...\report.txt", dirFile.DisplayPath(@"C:\Dir1\Dir2\Dir3\report.txt", 20));
            // When even C:\...\report.txt exceeds the limit, the result is the file name cut to
            // that length: report.txt within 4 gives repo.
            Assert.Equal("repo", dirFile.DisplayPath(@"C:\Dir1\report.txt", 4));
            Assert.Equal("", dirFile.DisplayPath("", 50));
        }

        [Fact]
        public void DriveTypeOfTheRootIsHardDrive()
        {
            // 3 is WMI's code for a local disk; both the root and the temporary folder are
            // expected to report it.
            Assert.Equal(3, dirFile.DriveType("/"));
            Assert.Equal(3, dirFile.DriveType(folder));
        }

        [Fact]
        public void FoldersAreCreatedByDate()
        {
            string root = Windows(folder) + @"\archive";
            DateTime date = new DateTime(2024, 3, 5);

            // For 2024-03-05, Simple gives 2024 for Year, 202403 for Month and 20240305 for Day,
            // and Cascade gives 2024\03\05; months and days are padded to two digits.
            Assert.Equal(root + @"\2024\", pcDirFile.CreateFolderByDate(root, date, pcDirFile.CreateFolderType.Simple, pcDirFile.CreateDateBase.Year, false));
            Assert.Equal(root + @"\202403\", pcDirFile.CreateFolderByDate(root, date, pcDirFile.CreateFolderType.Simple, pcDirFile.CreateDateBase.Month, false));
            // A trailing space on the root is trimmed before the date folder is appended.
            Assert.Equal(root + @"\20240305\", pcDirFile.CreateFolderByDate(root + " ", date, pcDirFile.CreateFolderType.Simple, pcDirFile.CreateDateBase.Day, false));
            Assert.Equal(root + @"\2024\03\05\", pcDirFile.CreateFolderByDate(root, date, pcDirFile.CreateFolderType.Cascade, pcDirFile.CreateDateBase.Day, false));
            // NotByDate adds no folder and returns the root with a single trailing backslash, even
            // when it already has one.
            Assert.Equal(root + @"\", pcDirFile.CreateFolderByDate(root + @"\", date, pcDirFile.CreateFolderType.NotByDate, pcDirFile.CreateDateBase.Day, false));
            // The value 3 cast to the enum gives an empty string rather than an exception.
            Assert.Equal("", pcDirFile.CreateFolderByDate(root, date, (pcDirFile.CreateFolderType)3, pcDirFile.CreateDateBase.Day, false));
            // Each folder named in the return values must really exist on disk.
            foreach (string created in new[] { "2024", "202403", "20240305", "2024/03/05" })
            {
                Assert.True(Directory.Exists(Path.Combine(folder, "archive", created)), created);
            }

            // The 4 is passed as it stands; the check is only that every level of the backslash
            // path is created.
            pcDirFile.CreateRootFolder(Windows(folder) + @"\made\by\hand\", 4);
            Assert.True(Directory.Exists(Path.Combine(folder, "made/by/hand")));
            // An empty root is refused with RootException.
            Assert.Throws<RootException>(() => pcDirFile.CreateFolderByDate("", date, pcDirFile.CreateFolderType.Simple, pcDirFile.CreateDateBase.Year, false));
        }

        [Fact]
        public void OverwriteEmptiesTheFoldersItRecreates()
        {
            string root = Windows(folder) + @"\archive";
            DateTime date = new DateTime(2024, 3, 5);
            pcDirFile.CreateFolderByDate(root, date, pcDirFile.CreateFolderType.Cascade, pcDirFile.CreateDateBase.Day, false);
            // Content is placed at each level: beside the year folder, in the year folder, in a
            // sibling month 04 and in the day folder.
            File.WriteAllText(Path.Combine(folder, "archive/keep.txt"), "");
            File.WriteAllText(Path.Combine(folder, "archive/2024/year.txt"), "");
            Directory.CreateDirectory(Path.Combine(folder, "archive/2024/04"));
            File.WriteAllText(Path.Combine(folder, "archive/2024/03/05/day.txt"), "");

            // Without overwrite, repeating the call keeps what the day folder holds.
            pcDirFile.CreateFolderByDate(root, date, pcDirFile.CreateFolderType.Cascade, pcDirFile.CreateDateBase.Day, false);
            Assert.True(File.Exists(Path.Combine(folder, "archive/2024/03/05/day.txt")));

            // With overwrite and Month depth only 2024\03 is recreated: its contents, day 05
            // included, are removed, while the root file, the year file and month 04 survive.
            pcDirFile.CreateFolderByDate(root, date, pcDirFile.CreateFolderType.Cascade, pcDirFile.CreateDateBase.Month, true);
            Assert.True(File.Exists(Path.Combine(folder, "archive/keep.txt")));
            Assert.True(File.Exists(Path.Combine(folder, "archive/2024/year.txt")));
            Assert.True(Directory.Exists(Path.Combine(folder, "archive/2024/04")));
            Assert.False(Directory.Exists(Path.Combine(folder, "archive/2024/03/05")));
            Assert.True(Directory.Exists(Path.Combine(folder, "archive/2024/03")));
        }

        [Theory]
        [InlineData(pcRegistry.RegistryMember.CurrentUser)]
        [InlineData(pcRegistry.RegistryMember.LocalMachine)]
        public void RegistryValuesAreWrittenAndReadBackInTheirHive(pcRegistry.RegistryMember hive)
        {
            // A random subkey keeps runs apart; the finally deletes it with DeleteSubKeyTree,
            // whose false argument makes a missing key no error.
            string key = @"Software\RootTests\" + Guid.NewGuid().ToString("N");
            pcRegistry registry = new pcRegistry();
            try
            {
                // The non-ASCII value checks that the text survives the write and read unchanged.
                Assert.True(registry.RegistryWrite(hive, key, "Greeting", "你好"));
                Assert.Equal("你好", registry.RegistyRead(hive, key, "Greeting"));
                // A missing value comes back as the fixed text Error : Data miss rather than null
                // or an exception.
                Assert.Equal("Error : Data miss", registry.RegistyRead(hive, key, "Missing"));
            }
            finally
            {
                (hive == pcRegistry.RegistryMember.CurrentUser ? Registry.CurrentUser : Registry.LocalMachine).DeleteSubKeyTree(key, false);
            }
        }
    }
}
