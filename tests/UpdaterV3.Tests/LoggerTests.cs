/*
 * Checks that Logger writes its lines to a file named after the current date, yyyy-MM-dd.log, in
 * the folder given to its constructor.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

public class LoggerTests
{
    [Fact]
    public void TenLines_ReachTheDaysFileInTheGivenFolder()
    {
        string folder = UpdateHost.NewFolder();
        var logger = new Logger(folder);

        for (int i = 0; i < 10; i++)
        {
            logger.Info($"line {i}");
        }

        // The file is read straight after the tenth call with no wait, so all ten lines must
        // already be written by then.
        string[] lines = File.ReadAllLines(Path.Combine(folder, $"{DateTime.Now:yyyy-MM-dd}.log"));
        Assert.Equal(10, lines.Length);
        Assert.EndsWith("line 9", lines[9]);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void OneLine_ReachesTheDaysFileWithoutFurtherLines()
    {
        string folder = UpdateHost.NewFolder();
        string path = Path.Combine(folder, $"{DateTime.Now:yyyy-MM-dd}.log");

        new Logger(folder).Error("last line");

        // A single line may arrive later, so this polls every 100 ms, for at most 10 s, until the
        // file exists and is not empty.
        for (int waited = 0; waited < 10000 && !(File.Exists(path) && new FileInfo(path).Length > 0); waited += 100)
        {
            Thread.Sleep(100);
        }
        Assert.EndsWith("last line", File.ReadAllText(path).Trim());
        Directory.Delete(folder, true);
    }
}
