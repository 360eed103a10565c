/*
 * Checks how FileDownloader reports failure through the StageManager passed in: a 404 from the
 * local UpdateHost, or a target outside Config.WorkingDirectory, sets ProgramStage.Fail and leaves
 * no file behind.
 */
using System.IO;
using System.Threading.Tasks;
using Xunit;

public class FileDownloaderTests
{
    [Fact]
    public async Task DownloadPathFileAsync_MissingFileGivesNullAndFail_AndFailStopsLaterReads()
    {
        using var host = new UpdateHost();
        host.Put("Version.txt", "42");
        var stageManager = new StageManager();
        var downloader = new FileDownloader();

        Assert.Null(await downloader.DownloadPathFileAsync(Config.FileUrl + "missing.xml", new VerificationControl(), stageManager));
        Assert.Equal(ProgramStage.Fail, stageManager.CurrentStage);
        // Version.txt does exist on the host, yet this read still gives null because the same
        // stageManager is already at Fail from the missing file.
        Assert.Null(await downloader.DownloadPathFileAsync(Config.FileUrl + "Version.txt", new VerificationControl(), stageManager));
    }

    [Fact]
    public async Task DownloadFileAsync_PathOutsideWorkingDirectorySetsFailAndWritesNothing()
    {
        using var host = new UpdateHost();
        host.Put("a.dat", "abc");
        var stageManager = new StageManager();
        // HostFolder is a separate temporary folder, not under Config.WorkingDirectory, so this
        // target lies outside it.
        string outside = Path.Combine(host.HostFolder, "copy.dat");

        await new FileDownloader().DownloadFileAsync(Config.FileUrl + "a.dat", outside, new VerificationControl(), stageManager);

        Assert.Equal(ProgramStage.Fail, stageManager.CurrentStage);
        Assert.False(File.Exists(outside));
    }

    [Fact]
    public async Task DownloadFileAsync_FailedDownloadSetsFail()
    {
        using var host = new UpdateHost();
        var stageManager = new StageManager();
        // Nothing was put on the host, so the request for a.dat gets a 404.
        string target = Path.Combine(Config.WorkingDirectory, "a.dat");

        await new FileDownloader().DownloadFileAsync(Config.FileUrl + "a.dat", target, new VerificationControl(), stageManager);

        Assert.Equal(ProgramStage.Fail, stageManager.CurrentStage);
        Assert.False(File.Exists(target));
    }
}
