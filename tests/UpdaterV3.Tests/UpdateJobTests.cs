/*
 * Each job runs against a fresh UpdateHost, which points Config.FileUrl and
 * Config.WorkingDirectory at temporary folders, so the shared classes read from a local HTTP
 * server and write into a throwaway game folder. A job that succeeds or is cancelled leaves the
 * stage at Start.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;

/// <summary>
/// The window's jobs, through the shared classes in the order the controller joins them.
/// </summary>
public class UpdateJobTests
{
    /// <summary>
    /// Sizes are 30, 3 and 10 in document order; the parser orders by size, so the list comes back
    /// as a.dat, b.dat, c.dat.
    /// </summary>
    private const string List =
        "<updater>" +
        "<file name=\"c.dat\" path=\"c.dat\" md5=\"0CC175B9C0F1B6A831C399E269772661\" size=\"30\" webpath=\"c.dat\"/>" +
        "<file name=\"a.dat\" path=\"a.dat\" md5=\"900150983CD24FB0D6963F7D28E17F72\" size=\"3\" webpath=\"a.dat\"/>" +
        "<file name=\"b.dat\" path=\"b.dat\" md5=\"0CC175B9C0F1B6A831C399E269772661\" size=\"10\" webpath=\"b.dat\"/>" +
        "</updater>";

    [Fact]
    public async Task Check_ReadsVersionAndListAndFindsTheFilesThatDiffer()
    {
        using var host = new UpdateHost();
        host.Put("Version.txt", "42");
        host.Put("path.xml", List);
        File.WriteAllText(host.WorkingFolder + "a.dat", "abc");
        File.WriteAllText(host.WorkingFolder + "b.dat", "old");
        var stageManager = new StageManager();
        var verificationControl = new VerificationControl();
        verificationControl.StartVerification();
        var downloader = new FileDownloader();

        string version = await downloader.DownloadPathFileAsync(Config.FileUrl + Config.VersionFileName, verificationControl, stageManager);
        string xml = await downloader.DownloadPathFileAsync(Config.PathFileUrl, verificationControl, stageManager);
        var files = new XmlDataParser().ParseXml(xml, new FileDataWrapper()).Files;
        var hasher = new FileHashCalculator();
        var logger = new Logger();
        var differ = new List<string>();
        foreach (var file in files)
        {
            // WorkingDirectory ends with a separator, so plain concatenation gives a full path;
            // c.dat is absent locally, so its hash is null and differs from the listed one.
            string hash = await hasher.CalculateMD5Async(Config.WorkingDirectory + file.FilePath, logger);
            if (hash != file.MD5)
            {
                differ.Add(file.FileName);
            }
        }

        Assert.Equal("42", version);
        // a.dat matches because its "abc" content hashes to the listed value; b.dat holds "old"
        // and c.dat is missing, and they appear in size order.
        Assert.Equal(new[] { "b.dat", "c.dat" }, differ);
        Assert.Equal(ProgramStage.Start, stageManager.CurrentStage);
    }

    [Fact]
    public void FullCheck_SwitchesTheListToFullXml()
    {
        Assert.EndsWith("path.xml", Config.PathFileUrl);
        try
        {
            // Config is static, so the finally block restores FilePath for the tests that run
            // after this one.
            Config.DefaultFile = Config.FileFull;
            Assert.EndsWith("full.xml", Config.PathFileUrl);
        }
        finally
        {
            Config.DefaultFile = Config.FilePath;
        }
    }

    [Fact]
    public async Task Update_WritesTheServedFileIntoItsFolder()
    {
        using var host = new UpdateHost();
        host.Put("system/L2.exe", "client");
        var stageManager = new StageManager();
        // The system subfolder does not exist yet in the working folder, so the download has to
        // create it before writing.
        string target = Path.Combine(Config.WorkingDirectory, "system", "L2.exe");

        await new FileDownloader().DownloadFileAsync(Config.FileUrl + "system/L2.exe", target, new VerificationControl(), stageManager);

        Assert.Equal("client", File.ReadAllText(target));
        Assert.Equal(ProgramStage.Start, stageManager.CurrentStage);
    }

    [Fact]
    public async Task Cancel_StopsTheListDownloadAndLeavesTheStage()
    {
        using var host = new UpdateHost();
        host.Put("path.xml", List);
        var stageManager = new StageManager();
        var verificationControl = new VerificationControl();
        verificationControl.StartVerification();
        // Cancel only takes effect after Start, so both calls are needed for the token to be
        // cancelled before the request.
        verificationControl.CancelVerification();

        string xml = await new FileDownloader().DownloadPathFileAsync(Config.PathFileUrl, verificationControl, stageManager);

        Assert.Null(xml);
        // A cancelled download gives null but, unlike a 404, leaves the stage at Start rather than
        // Fail.
        Assert.Equal(ProgramStage.Start, stageManager.CurrentStage);
    }
}
