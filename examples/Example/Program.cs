/*
 * Runs one call from each area of the Root library and prints the results: path shortening and a
 * reverse search in text, an encrypt and decrypt round trip and a hash, an in-place sort and a
 * month length, and the operating system name and a drive type read through WMI.
 */
using System;
using Root;
using Root.Storage;
using Root.Text;

// Calls the library as a caller would and prints what it computed.
class Program
{
    static void Main()
    {
        Console.WriteLine("Shortened path: " + pcString.DisplayPath(@"C:\Dir1\Dir2\Dir3\report.txt", 25));
        Console.WriteLine("Second 'a' from the end of banana: " + new pcString().InStrRevN("a", "banana", 2));

        pcDataProtector protector = new pcDataProtector();
        string cipher = protector.EncryptText("Hello, Root", EncryptionAlgorithm.Rijndael, "sixteen-byte-key", "sixteen-byte-iv!");
        // Decryption gets the same algorithm, key and IV strings as the encryption above; with any
        // of them different the original text does not come back.
        Console.WriteLine("Decrypted again: " + protector.DecryptText(cipher, EncryptionAlgorithm.Rijndael, "sixteen-byte-key", "sixteen-byte-iv!"));
        Console.WriteLine("MD5 of abc: " + pcDataProtector.GetHashCode("abc"));

        int[] numbers = { 5, 3, 9, 1 };
        pcCommon.ArraySort(ref numbers);
        Console.WriteLine("Sorted: " + string.Join(", ", numbers));
        Console.WriteLine("Days in February 2000: " + new pcCommon().getMaxDayOfMonth("2000/2/1"));

        Console.WriteLine("Operating system: " + new pcWMI().GetOSCaption());
        Console.WriteLine("Drive type of /: " + new pcDirFile().DriveType("/"));
    }
}
