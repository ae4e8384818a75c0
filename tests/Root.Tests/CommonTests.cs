/*
 * Tests pcCommon's sorting, binary save and load and month lengths, and pcXML's simple list files
 * and XPath reads. Each test instance creates its own empty temporary folder, which Dispose
 * deletes with its contents; xUnit creates a new instance for every test, so no two tests share a
 * folder. Several checks open a file with FileShare.None right after a call, which throws if the
 * library left a handle to that file open.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using Xunit;

namespace Root.Tests
{
    public class CommonTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ArraysAreSortedInPlace()
        {
            // Duplicates and negative values are included, and because the arrays go by ref the
            // assertions read whatever array ArraySort leaves in each variable.
            string[] words = { "pear", "apple", "fig", "apple" };
            int[] numbers = { 3, -1, 2, 2 };
            float[] floats = { 1.5f, -0.5f, 1.25f };
            pcCommon.ArraySort(ref words);
            pcCommon.ArraySort(ref numbers);
            pcCommon.ArraySort(ref floats);
            Assert.Equal(new[] { "apple", "apple", "fig", "pear" }, words);
            Assert.Equal(new[] { -1, 2, 2, 3 }, numbers);
            Assert.Equal(new[] { -0.5f, 1.25f, 1.5f }, floats);
        }

        [Fact]
        public void ObjectsAreSavedAndLoadedBack()
        {
            string file = Path.Combine(folder, "list.bin");
            pcCommon common = new pcCommon();
            // The list mixes a string, a boxed int and a DateTime, and Assert.Equal compares
            // ArrayLists item by item with Equals, so types and values must both survive the round
            // trip.
            common.SerializeToFile(new ArrayList { "one", 2, new DateTime(2002, 2, 25) }, file);
            Assert.Equal(new ArrayList { "one", 2, new DateTime(2002, 2, 25) }, (ArrayList)common.DeserializeFromFile(file));
            // Assert.Throws needs exactly System.Exception, not a subclass, so the library must
            // report a missing file with that type.
            Assert.Throws<Exception>(() => common.DeserializeFromFile(Path.Combine(folder, "missing.bin")));

            // A smaller object leaves no bytes of the larger one behind it.
            string fresh = Path.Combine(folder, "fresh.bin");
            // fresh.bin has never held anything larger, so its bytes are the reference for "one"
            // alone.
            common.SerializeToFile("one", fresh);
            common.SerializeToFile("one", file);
            Assert.Equal(File.ReadAllBytes(fresh), File.ReadAllBytes(file));

            // A failed save (this class is not serializable) or load releases the file.
            Assert.Throws<Exception>(() => common.SerializeToFile(this, file));
            // FileShare.None fails with an IOException while any other handle to the file is open,
            // so this line fails the test if the failed call kept its stream.
            File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            Assert.Throws<Exception>(() => common.DeserializeFromFile(file));
            File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }

        [Fact]
        public void DaysInMonth()
        {
            pcCommon common = new pcCommon();
            // Only the month and year matter: days 25, 1 and 3 all give the full length of their
            // month.
            Assert.Equal(28, common.getMaxDayOfMonth(new DateTime(2002, 2, 25)));
            Assert.Equal(31, common.getMaxDayOfMonth(new DateTime(2002, 8, 1)));
            Assert.Equal(30, common.getMaxDayOfMonth(new DateTime(2002, 11, 1)));
            Assert.Equal(31, common.getMaxDayOfMonth("2002/12/3"));
            // Leap years cover each rule: 2000 is divisible by 400 and gets 29, 1900 by 100 but
            // not 400 and gets 28, 2004 by 4 only and gets 29.
            Assert.Equal(29, common.getMaxDayOfMonth("2000/2/1"));
            Assert.Equal(28, common.getMaxDayOfMonth("1900/2/1"));
            Assert.Equal(29, common.getMaxDayOfMonth("2004/2/1"));
            // Text that cannot be read as a date yields -1 rather than an exception.
            Assert.Equal(-1, common.getMaxDayOfMonth("not a date"));
        }

        [Fact]
        public void SimpleXmlIsWrittenAndReadBack()
        {
            string named = Path.Combine(folder, "named.xml");
            string plain = Path.Combine(folder, "plain.xml");
            // The four-argument form names the root and row elements; the two-argument form uses
            // defaults, which the read further down shows to be Item rows. The comma in the second
            // item checks that items are not split on commas.
            Assert.True(pcXML.SimpleXMLWrite(new ArrayList { "first", "second, with a comma" }, "Root", "Row", named));
            Assert.True(pcXML.SimpleXMLWrite(new ArrayList { "one" }, plain));
            // An empty or null list is refused with false, and plain.xml keeps the content of the
            // earlier successful write, as the read below relies on.
            Assert.False(pcXML.SimpleXMLWrite(new ArrayList(), plain));
            Assert.False(pcXML.SimpleXMLWrite(null, plain));

            Assert.Equal(new[] { "first", "second, with a comma" }, pcXML.SimpleXMLReader(named));
            Assert.Equal(new[] { "one" }, pcXML.SimpleXMLReader(plain));
            File.Open(plain, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            // XPath positions start at 1, so Row[1] is the first item written.
            Assert.Equal("first", new pcXML().ReadInnerText(named, "Row[1]"));
            Assert.Equal("one", new pcXML().ReadInnerText(plain, "Item"));
            // A missing file reaches the caller as RootException.
            Assert.Throws<RootException>(() => pcXML.SimpleXMLReader(Path.Combine(folder, "missing.xml")));

            // A write that fails on a null item releases the file.
            Assert.Throws<NullReferenceException>(() => pcXML.SimpleXMLWrite(new ArrayList { "one", null }, "Root", "Row", named));
            File.Open(named, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            Assert.Throws<NullReferenceException>(() => pcXML.SimpleXMLWrite(new ArrayList { "one", null }, plain));
            File.Open(plain, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }

        [Fact]
        public void XPathReadsTextAttributesAndNodes()
        {
            string plain = Path.Combine(folder, "plain.xml");
            string spaced = Path.Combine(folder, "spaced.xml");
            File.WriteAllText(plain, "<config><add key='a' value='1'>alpha</add><add key='b' value='2'>beta</add></config>");
            // Every element of spaced.xml is in the urn:root namespace under prefix c; the reads
            // below bind the same URI to prefix x, showing that only the URI has to match.
            File.WriteAllText(spaced, "<c:config xmlns:c='urn:root'><c:add key='a'>alpha</c:add><c:add key='b'>beta</c:add></c:config>");
            pcXML xml = new pcXML();

            Assert.Equal("beta", xml.ReadInnerText(plain, "add[@key='b']"));
            Assert.Equal("2", xml.ReadAttriValue(plain, "add[@key='b']", "value"));
            XmlNodeList nodes = xml.ReadNodes(plain, "add");
            Assert.Equal(2, nodes.Count);
            // ReadNodes also takes a node and evaluates the XPath relative to it; text() of the
            // first add gives its text node, alpha.
            Assert.Equal("alpha", xml.ReadNodes(nodes[0], "text()")[0].Value);

            Assert.Equal("beta", xml.ReadInnerText(spaced, "x", "urn:root", "x:add[@key='b']"));
            Assert.Equal("a", xml.ReadAttriValue(spaced, "x", "urn:root", "x:add[1]", "key"));
            Assert.Equal(2, xml.ReadNodes(spaced, "x", "urn:root", "x:add").Count);

            // No matching node or attribute gives null.
            Assert.Null(xml.ReadInnerText(plain, "remove"));
            Assert.Null(xml.ReadAttriValue(plain, "remove", "value"));
            Assert.Null(xml.ReadAttriValue(plain, "add", "missing"));
            Assert.Null(xml.ReadInnerText(spaced, "x", "urn:root", "x:remove"));
            Assert.Null(xml.ReadAttriValue(spaced, "x", "urn:root", "x:remove", "key"));
            Assert.Null(xml.ReadAttriValue(spaced, "x", "urn:root", "x:add", "missing"));

            // Without a namespace binding the prefix x is undefined, and add[ is a malformed
            // expression; the library reports both as RootException.
            Assert.Throws<RootException>(() => xml.ReadInnerText(spaced, "x:add"));
            Assert.Throws<RootException>(() => xml.ReadNodes(plain, "add["));
        }
    }
}
