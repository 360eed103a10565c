/*
 * Checks how XmlDataParser turns file elements into FileData entries in the given FileDataWrapper:
 * sorted by size ascending, local paths with backslashes, web paths untouched.
 */
using System.Linq;
using Xunit;

public class XmlDataParserTests
{
    [Fact]
    public void ParseXml_OrdersBySizeAndTurnsSlashesIntoBackslashes()
    {
        string xml =
            "<updater>" +
            "<file name=\"L2.exe\" path=\"system/L2.exe\" md5=\"A\" size=\"500\" webpath=\"system/L2.exe\"/>" +
            "<file name=\"l2.ini\" path=\"system/l2.ini\" md5=\"B\" size=\"20\" webpath=\"system/l2.ini\"/>" +
            "</updater>";

        var files = new XmlDataParser().ParseXml(xml, new FileDataWrapper()).Files;

        // Sizes 500 and 20 reverse the document order, so l2.ini comes first.
        Assert.Equal(new[] { "l2.ini", "L2.exe" }, files.Select(file => file.FileName));
        // FilePath has its slashes turned into backslashes while WebPath keeps them as written.
        Assert.Equal(@"system\L2.exe", files[1].FilePath);
        Assert.Equal("system/L2.exe", files[1].WebPath);
    }

    [Fact]
    public void ParseXml_ReadsBareFileElements()
    {
        // There is no updater root here; the two file elements stand at top level and are still
        // read.
        string xml =
            "<file name=\"a\" path=\"a\" md5=\"A\" size=\"2\" webpath=\"a\"/>" +
            "<file name=\"b\" path=\"b\" md5=\"B\" size=\"1\" webpath=\"b\"/>";

        var files = new XmlDataParser().ParseXml(xml, new FileDataWrapper()).Files;

        Assert.Equal(new[] { "b", "a" }, files.Select(file => file.FileName));
    }

    [Fact]
    public void ParseXml_FileWithoutAnAttributeLeavesTheListAsItWas()
    {
        var wrapper = new FileDataWrapper();
        wrapper.Files.Add(new FileData("old", "old", "A", 1, "old"));
        string xml =
            "<updater>" +
            "<file name=\"a\" path=\"a\" md5=\"A\" size=\"2\" webpath=\"a\"/>" +
            "<file name=\"b\" path=\"b\" size=\"1\" webpath=\"b\"/>" +
            "</updater>";

        var files = new XmlDataParser().ParseXml(xml, wrapper).Files;

        Assert.Equal(new[] { "old" }, files.Select(file => file.FileName));
    }
}
