/*
 * Hashes a real file on disk: the expected string is the MD5 of the three bytes "abc" in
 * upper-case hex, and a path that doesn't exist gives null instead of throwing.
 */
using System.IO;
using System.Threading.Tasks;
using Xunit;

public class FileHashCalculatorTests
{
    [Fact]
    public async Task CalculateMD5Async_GivesUpperCaseHex_AndNullForAMissingFile()
    {
        string folder = UpdateHost.NewFolder();
        string path = Path.Combine(folder, "a.dat");
        File.WriteAllText(path, "abc");
        var hasher = new FileHashCalculator();
        var logger = new Logger();

        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", await hasher.CalculateMD5Async(path, logger));
        Assert.Null(await hasher.CalculateMD5Async(Path.Combine(folder, "missing.dat"), logger));
        Directory.Delete(folder, true);
    }
}
