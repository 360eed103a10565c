using System;
using System.IO;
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

        string[] lines = File.ReadAllLines(Path.Combine(folder, $"{DateTime.Now:yyyy-MM-dd}.log"));
        Assert.Equal(10, lines.Length);
        Assert.EndsWith("line 9", lines[9]);
        Directory.Delete(folder, true);
    }
}
