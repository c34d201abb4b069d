/*
 * Parses tests/data/sample_od.xml with XmlParser and checks what it yields: one object dictionary
 * per axis, the basic object list, and entries looked up by name or by index and sub-index, with
 * their data type, access, logic block and storage type. The second test checks the EDS text an
 * entry writes of itself.
 */
using System.Linq;
using Valrolor.IO.CANopen;
using Valrolor.Parser;
using Xunit;

namespace Tests
{
    public class XmlParserTests
    {
        [Fact]
        public void ParsesAnObjectDictionaryFileIntoAxisDictionaries()
        {
            var parser = new XmlParser();
            parser.parseOD(TestData.File("sample_od.xml"));
            // Element 0 is the same dictionary that First.Value gives in the EDS test.
            ObjectDictionary[] dictionaries = parser.getObjectDictionary().ToArray();
            Assert.Equal(2, dictionaries.Length);
            Assert.Equal(3, parser.getBasicObjectList().Count);

            ObjectDictionary app = dictionaries[0];
            ODEntry status = app.findObject("statusword");
            Assert.Equal(0x6041, status.getIndex());
            Assert.Equal(ODEntry.DATA_TYPE_U16, status.getDataType());
            Assert.Equal(ODEntry.ACCES_TYPE_RO, status.getAccessType());
            Assert.True(status.isPdoMappable());
            Assert.Equal(LogicBlock.APPLICATION, status.LogicBlock);
            Assert.Equal(LogicBlock.COMMUNICATION, app.findObject("node_id").LogicBlock);
            Assert.Equal(StorageType.ROM_MEMORY, app.findObject("node_id").StorageType);

            ODEntry current = app.findObject(0x2010);
            Assert.Equal(2, current.subNodes.Count);
            // Sub-index 2 holds the entry named with [1], so the bracketed number runs one below
            // the sub-index.
            ODEntry second = app.findObject(0x2010, 2);
            Assert.Equal("max_current[1]", second.ID);
            Assert.Equal(ODEntry.ACCES_TYPE_RW, second.getAccessType());
            Assert.Equal(StorageType.CUSTOMER_SETTINGS, second.StorageType);

            // The second axis has its own dictionary, with the storage types of the first.
            ODEntry axis2 = dictionaries[1].findObject("max_current[0]");
            // This is 0x800 above the first axis's 0x2010.
            Assert.Equal(0x2810, axis2.getIndex());
            Assert.Equal(StorageType.CUSTOMER_SETTINGS, axis2.StorageType);

            // A file that cannot be loaded is reported, not read as the document loaded before.
            Assert.ThrowsAny<System.Exception>(() => parser.parseOD(TestData.File("missing_od.xml")));
        }

        // The EDS text of an object: a record lists each of its sub-entries, a variable its access and value.
        [Fact]
        public void EdsExportWritesEverySubEntryAndTheDefaultValue()
        {
            var parser = new XmlParser();
            parser.parseOD(TestData.File("sample_od.xml"));
            ObjectDictionary app = parser.getObjectDictionary().First.Value;

            string record = app.findObject(0x2010).toEdsNode();
            // Each check ends in \n, so the text must break lines with a bare newline right after
            // each value.
            Assert.Contains("SubNumber=2\n", record);
            Assert.Contains("[2010sub2]", record);
            Assert.Contains("DefaultValue=1000\n", record);

            string status = app.findObject("statusword").toEdsNode();
            Assert.Contains("AccessType=ro\n", status);
            Assert.Contains("DefaultValue=0\n", status);
        }
    }
}
