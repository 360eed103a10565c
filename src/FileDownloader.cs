using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

/// <summary>
/// Downloads update files and the file list. Any error moves the shared StageManager to Fail, and
/// each method returns early once it is in Fail.
/// </summary>
public class FileDownloader
{
    /// <summary>
    /// Every downloader creates its own Logger, and each Logger starts a thread. All of them append
    /// to the same daily log folder.
    /// </summary>
    private readonly Logger logger = new Logger();

    /// <summary>
    /// Downloads a file from the specified URL and saves it to the specified file path.
    /// If the stage manager is in the fail state, exits.
    /// </summary>
    /// <param name="fileUrl">The URL of the file to download.</param>
    /// <param name="filePath">The file path where the downloaded file will be saved.</param>
    /// <param name="verificationControl">The verification control.</param>
    /// <param name="stageManager">The stage manager.</param>
    /// <returns>A task representing the asynchronous download operation.</returns>
    /// <remarks>
    /// This method uses the WebClient class to download the file from the specified URL. The downloaded data is then saved to the specified file path.
    /// If the stage manager is in the fail state, the method returns without performing any further actions.
    /// If an exception occurs during the download process, it is caught and logged, and the stage manager is set to the fail state.
    /// </remarks>
    public async Task DownloadFileAsync(string fileUrl, string filePath, VerificationControl verificationControl, StageManager stageManager)
    {
        // If the stage manager is in the fail state, exit
        if (stageManager.CurrentStage == ProgramStage.Fail)
        {
            // A Fail set by any earlier download stops this one before any network work.
            return;
        }

        // Set the connection limit
        ServicePointManager.DefaultConnectionLimit = Config.ConnectLimit;

        // The connection limit set above applies only to service points created after the change,
        // so it must be set before the request is made.
        logger.Debug($"DownloadFileAsync | Загрузка файла: {filePath}");

        using (var client = new WebClient())
        {
            // Set the user agent 
            client.Headers.Add(HttpRequestHeader.UserAgent, Config.UpdaterUserAgent);

            {
                // The path check runs before the download, so nothing is fetched for a rejected
                // path.
                try
                {
                    // The target file must be located inside the working directory
                    if (!IsInsideWorkingDirectory(filePath))
                    {
                        logger.Error($"DownloadFileAsync | Путь файла вне рабочей папки: {filePath}");
                        stageManager.SetStage(ProgramStage.Fail);
                        // A path outside the working directory fails the whole run, not just this
                        // file.
                        return;
                    }

                    // Asynchronously download the file
                    var response = await client.DownloadDataTaskAsync(fileUrl);

                    // Create the directory if it doesn't exist
                    var directoryPath = Path.GetDirectoryName(filePath);
                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }

                    // If the stage manager is in the fail state, exit
                    if (stageManager.CurrentStage == ProgramStage.Fail)
                    {
                        // Checked again after the await: another download may have set Fail while
                        // this one was in flight, and then these bytes are not written.
                        return;
                    }

                    // Synchronously write the file
                    File.WriteAllBytes(filePath, response);
                }
                catch (Exception ex)
                {
                    // Any exception, including a directory or write error, fails the whole run.
                    logger.Error($"DownloadFileAsync | Ошибка при загрузке файла: {ex.Message}");
                    // Set the stage manager to the fail state
                    stageManager.SetStage(ProgramStage.Fail);
                }
            }
        }
    }

    /// <summary>
    /// Checks whether the specified file path resolves to a location inside the working directory.
    /// </summary>
    /// <param name="filePath">The file path to check.</param>
    /// <returns>True if the path is inside the working directory; otherwise, false.</returns>
    private static bool IsInsideWorkingDirectory(string filePath)
    {
        // A null or empty WorkingDirectory falls back to the process current directory.
        string baseDirectory = string.IsNullOrEmpty(Config.WorkingDirectory) ? Directory.GetCurrentDirectory() : Config.WorkingDirectory;
        string basePath = Path.GetFullPath(baseDirectory);
        // Without the trailing separator, a base of C:\app would also match C:\app2\x.dll.
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            basePath += Path.DirectorySeparatorChar;
        }
        // GetFullPath resolves ".." and relative segments first, so "a\..\..\x" is compared by
        // where it really points.
        string fullPath = Path.GetFullPath(filePath);
        // Case-insensitive, matching Windows path comparison.
        return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Downloads a path file from a specified URL.
    /// </summary>
    /// <param name="fileUrl">The URL of the file to download.</param>
    /// <param name="verificationControl">Verification control whose cancellation stops the download.</param>
    /// <param name="stageManager">Stage manager to manage the download stages.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    public async Task<string> DownloadPathFileAsync(string fileUrl, VerificationControl verificationControl, StageManager stageManager)
    {
        // Если менеджер этапов находится в состоянии "Fail", выйти
        if (stageManager.CurrentStage != ProgramStage.Fail)
        {
            // Установить предел подключения
            ServicePointManager.DefaultConnectionLimit = Config.ConnectLimit;

            logger.Debug($"DownloadPathFileAsync | Загрузка файла: {fileUrl}");

            using (var client = new HttpClient())
            {
                // Установить User-Agent
                client.DefaultRequestHeaders.UserAgent.ParseAdd(Config.UpdaterUserAgent);

                {
                    try
                    {
                        // Проверить, был ли запрошен отмена
                        if (verificationControl.GetCancellationToken().IsCancellationRequested)
                        {
                            // Cancellation is checked once, before the request. A request already
                            // sent is not interrupted by the token.
                            return null;
                        }

                        // Асинхронно загрузить данные из URL
                        string response = await client.GetStringAsync(fileUrl);

                        // Callers get null for cancellation, an error or an earlier Fail, and must
                        // check for it before parsing.
                        return response;
                    }
                    catch (Exception ex)
                    {
                        logger.Error($"DownloadPathFileAsync | Ошибка при загрузке файла: {ex.Message}");
                        // Установить менеджер этапов в состояние "Fail"
                        stageManager.SetStage(ProgramStage.Fail);
                        // Unlike cancellation, an error also sets Fail.
                        return null;
                    }
                }
            }
        }
        else
        {
            // Already in Fail: returns null without logging.
            return null;
        }
    }
}
