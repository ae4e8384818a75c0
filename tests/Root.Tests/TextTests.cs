/*
 * Exercises the Root.Text helpers through xUnit: pcDataProtector is checked for machine-bound and
 * key-based symmetric round trips of text and files, for how its failures surface through
 * RootException.Source, and for its hash strings, while pcString is checked for occurrence
 * searching, path handling and number and date recognition. xUnit builds a new class instance for
 * each test, so the protector and pcString fields carry no state from one test to the next. The
 * file test writes only inside a fresh, uniquely named temporary folder, which it deletes at the
 * end.
 */
using System;
using System.IO;
using Root.Text;
using Xunit;

namespace Root.Tests
{
    public class TextTests
    {
        private readonly pcDataProtector protector = new pcDataProtector();
        /// <summary>
        /// InStrN and InStrRevN are instance methods while the path, number and date helpers are
        /// called statically, so only the search test uses this field.
        /// </summary>
        private readonly pcString text = new pcString();

        [Fact]
        public void MachineKeyProtectsAndUnprotectsText()
        {
            // Passing the same text both ways proves a lossless round trip, and the mixed CJK and
            // ASCII input checks that non-ASCII characters survive.
            string cipher = protector.EncryptTextByMachine("機密 secret");
            Assert.NotEqual("機密 secret", cipher);
            Assert.Equal("機密 secret", protector.DecryptTextByMachine(cipher));

            // With the flag set, the output must contain none of plus, slash, space, colon,
            // backslash or hash, and decryption must be given the same flag to read it back.
            string urlSafe = protector.EncryptTextByMachine("機密 secret", true);
            Assert.Equal(-1, urlSafe.IndexOfAny("+/ :\\#".ToCharArray()));
            Assert.Equal("機密 secret", protector.DecryptTextByMachine(urlSafe, true));
        }

        [Fact]
        public void MachineKeyRejectsTextThatWasNotProtected()
        {
            // These 64 bytes were never produced by EncryptTextByMachine but are valid Base64, so
            // the failure comes from unprotecting, and Source names the method as a
            // slash-separated path.
            RootException e = Assert.Throws<RootException>(() => protector.DecryptTextByMachine(Convert.ToBase64String(new byte[64])));
            Assert.Equal("/pcDataProtector/DecryptTextByMachine", e.Source);
        }

        /// <summary>
        /// Each row pairs an algorithm with a key and IV of the character lengths used here: Des 8
        /// and 8, Rc2 16 and 8, Rijndael 32 and 16, TripleDes 24 and 8.
        /// </summary>
        [Theory]
        [InlineData(EncryptionAlgorithm.Des, "8bytekey", "8byte-iv")]
        [InlineData(EncryptionAlgorithm.Rc2, "sixteen-byte-key", "8byte-iv")]
        [InlineData(EncryptionAlgorithm.Rijndael, "a 32 byte key for rijndael here!", "sixteen-byte-iv!")]
        [InlineData(EncryptionAlgorithm.TripleDes, "a 24-byte key for 3des!!", "8byte-iv")]
        public void SymmetricAlgorithmsRoundTrip(EncryptionAlgorithm algorithm, string key, string iv)
        {
            // The plaintext carries plus, slash and hash so that characters the flagged output
            // must avoid still come back intact after decryption.
            string cipher = protector.EncryptText("Root 文字 + / #", algorithm, key, iv);
            Assert.Equal("Root 文字 + / #", protector.DecryptText(cipher, algorithm, key, iv));

            string urlSafe = protector.EncryptText("Root 文字 + / #", algorithm, key, iv, true);
            Assert.Equal(-1, urlSafe.IndexOfAny("+/ :\\#".ToCharArray()));
            Assert.Equal("Root 文字 + / #", protector.DecryptText(urlSafe, algorithm, key, iv, true));
        }

        [Fact]
        public void BadKeysAndAlgorithmsSurfaceAsRootException()
        {
            // "too long a key" has 14 characters rather than the 8 used for Des elsewhere, and
            // this Source ends with a trailing slash.
            RootException badKey = Assert.Throws<RootException>(() => protector.EncryptText("x", EncryptionAlgorithm.Des, "too long a key", "8byte-iv"));
            Assert.Equal("/pcDataProtector/EncryptText/", badKey.Source);

            // The expected Source shows that the rejection of this cast value is raised in
            // EncryptTransformer's CreateAlgorithm, its path appended after DecryptText's own.
            RootException badAlgorithm = Assert.Throws<RootException>(() => protector.DecryptText("AAAAAAAAAAA=", (EncryptionAlgorithm)3, "8bytekey", "8byte-iv"));
            Assert.Equal("/pcDataProtector/DecryptText//EncryptTransformer/CreateAlgorithm", badAlgorithm.Source);
        }

        [Fact]
        public void FilesAreEncryptedAndDecrypted()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string plain = Path.Combine(folder, "plain.txt");
            string secret = Path.Combine(folder, "secret.bin");
            string back = Path.Combine(folder, "back.txt");
            // Ten thousand repeated characters plus a trailing marker span many cipher blocks, and
            // the marker is what the next check looks for in the encrypted file.
            File.WriteAllText(plain, new string('R', 10000) + " end");

            protector.EncryptByFile(plain, secret, EncryptionAlgorithm.Rijndael, "sixteen-byte-key", "sixteen-byte-iv!");
            Assert.DoesNotContain("end", File.ReadAllText(secret));
            protector.DecryptByFile(secret, back, EncryptionAlgorithm.Rijndael, "sixteen-byte-key", "sixteen-byte-iv!");
            Assert.Equal(File.ReadAllText(plain), File.ReadAllText(back));

            // A wrong key fails at the last block, and both files are released all the same.
            Assert.Throws<RootException>(() => protector.DecryptByFile(secret, back, EncryptionAlgorithm.Rijndael, "a-wrong-16-bytes", "sixteen-byte-iv!"));
            // An open with FileShare.None throws if any other handle remains, so these two opens
            // are what actually verify the comment above.
            File.Open(secret, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            File.Open(back, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();

            // Assert.Throws matches the exact type, so a missing source file must be wrapped as
            // RootException itself.
            Assert.Throws<RootException>(() => protector.EncryptByFile(Path.Combine(folder, "missing"), secret, EncryptionAlgorithm.Des, "8bytekey", "8byte-iv"));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void HashCodesUseMd5OrSha1()
        {
            // The one-argument overload must equal an explicit MD5 request, so MD5 is its default;
            // results are uppercase hex byte pairs joined by hyphens, 16 for MD5 and 20 for SHA1.
            Assert.Equal("CE-14-73-CF-80-C6-B3-FD-A8-E3-DF-C0-06-AD-C3-15", pcDataProtector.GetHashCode("abc"));
            Assert.Equal("CE-14-73-CF-80-C6-B3-FD-A8-E3-DF-C0-06-AD-C3-15", pcDataProtector.GetHashCode("abc", pcDataProtector.HashCodeAlgorithm.MD5));
            Assert.Equal("9F-04-F4-1A-84-85-14-16-20-50-E3-D6-8C-1A-7A-BB-44-1D-C2-B5", pcDataProtector.GetHashCode("abc", pcDataProtector.HashCodeAlgorithm.SHA1));
        }

        [Fact]
        public void NthOccurrenceFromStartAndEnd()
        {
            // Positions are 1-based and 0 means the occurrence does not exist: "banana" has "a" at
            // 2, 4 and 6, so the 2nd is at 4 and a 4th gives 0.
            Assert.Equal(2, text.InStrN("a", "banana"));
            Assert.Equal(4, text.InStrN("a", "banana", 2));
            Assert.Equal(0, text.InStrN("a", "banana", 4));
            // Counting from the end, the 1st "a" is at 6 and the 2nd at 4, yet the result is still
            // a position from the start; "b" has no 2nd occurrence, giving 0.
            Assert.Equal(6, text.InStrRevN("a", "banana"));
            Assert.Equal(4, text.InStrRevN("a", "banana", 2));
            Assert.Equal(0, text.InStrRevN("a", "banana", 4));
            Assert.Equal(0, text.InStrRevN("b", "banana", 2));
        }

        [Fact]
        public void PathPieces()
        {
            // The input is trimmed before the backslash is added, and a backslash already present
            // is not doubled.
            Assert.Equal(@"C:\Data\", pcString.AddBackSlash(@" C:\Data "));
            Assert.Equal(@"C:\Data\", pcString.AddBackSlash(@"C:\Data\"));
            // The 28-character path overflows 25, so Dir1 and Dir2 become "..." for 22 characters;
            // at 20 Dir3 goes too, leaving 17; at 4 only the first 4 characters of the file name
            // remain.
            Assert.Equal(@"C:\...\Dir3\report.txt", pcString.DisplayPath(@"C:\Dir1\Dir2\Dir3\report.txt", 25));
            Assert.Equal(@"C:\...\report.txt", pcString.DisplayPath(@"C:\Dir1\Dir2\Dir3\report.txt", 20));
            Assert.Equal("repo", pcString.DisplayPath(@"C:\Dir1\report.txt", 4));
            Assert.Equal(@"C:\Data\report.txt", pcString.SetPath("report.txt", @"C:\Data"));
            // An empty folder leaves only the trimmed file name, with no separator added.
            Assert.Equal("report.txt", pcString.SetPath(" report.txt ", ""));
            Assert.Equal("report.txt", pcString.GetFileName("/tmp/report.txt"));
            // For a path beginning with a slash, the drive is the slash itself.
            Assert.Equal("/", pcString.GetDrive("/tmp/report.txt"));
            // The trailing separator is dropped, and a bare file name gives an empty path.
            Assert.Equal(@"C:\Data", pcString.GetPath(@"C:\Data\report.txt"));
            Assert.Equal("", pcString.GetPath("report.txt"));
            // Only the last extension is removed, so ".tar" stays, and a name with no dot comes
            // back whole.
            Assert.Equal("report.tar", pcString.GetBaseFileName("/tmp/report.tar.gz"));
            Assert.Equal("README", pcString.GetBaseFileName("/tmp/README"));
        }

        [Fact]
        public void NumbersAndDatesAreRecognised()
        {
            // The ref variables start at known values so the checks can see what each call writes
            // back.
            int i = 0;
            float f = 0;
            DateTime d = DateTime.MinValue;
            Assert.True(pcString.IsInt("42"));
            Assert.False(pcString.IsInt("4.2"));
            Assert.True(pcString.IsInt32("-7", ref i));
            Assert.Equal(-7, i);
            Assert.False(pcString.IsInt32("x", ref i));
            // A failed IsInt32 resets the ref argument to 0 instead of keeping the earlier -7.
            Assert.Equal(0, i);
            Assert.True(pcString.IsFloat("2.5"));
            Assert.True(pcString.IsFloat("2.5", ref f));
            Assert.Equal(2.5f, f);
            Assert.False(pcString.IsFloat("two", ref f));
            Assert.True(pcString.IsDateTime("2002/2/25"));
            Assert.True(pcString.IsDateTime("2002/2/25", ref d));
            Assert.Equal(new DateTime(2002, 2, 25), d);
            // February 30 is rejected because the date does not exist, though its format matches
            // the accepted one.
            Assert.False(pcString.IsDateTime("2002/2/30", ref d));
        }
    }
}
