/*
 * Compares the server's version file text with the local copy and returns true only when they are
 * exactly equal. It sets Success on a match and Fail when the download returns null. A missing
 * local file or a differing text returns false and leaves the stage unchanged.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Threading;
using UpdaterV3;

namespace UpdaterV3.Model
{
    internal class CheckVersion
    {
        public async Task<bool> Check(Logger logger, FileDownloader fileDownloader, VerificationControl downloadControl, StageManager stageManager)
        {
            // Null means the download failed.
            var serverVersion = await fileDownloader.DownloadPathFileAsync(Config.FileUrl + Config.VersionFileName, downloadControl, stageManager);
            if (serverVersion != null)
            {
                // The path is plain concatenation, so WorkingDirectory must end with a separator
                // for it to point inside that folder.
                if (File.Exists(Config.WorkingDirectory + Config.VersionFileName))
                {
                    var ver = File.ReadAllText(Config.WorkingDirectory + Config.VersionFileName);

                    // Ordinal, exact comparison: a trailing newline or space on either side counts
                    // as a mismatch.
                    if (serverVersion != ver)
                    {
                        logger.Debug($"CheckVersion | Check | Локальная версия патча не совпадает с версией на сайте");
                        return false;
                    }
                    else
                    {
                        logger.Debug($"CheckVersion | Check | Локальная версия патча совпадает с версией на сайте");
                        stageManager.SetStage(ProgramStage.Success);
                        return true;
                    }
                }
                else
                {
                    logger.Debug($"CheckVersion | Check | Локальная файл версии патча не найден");
                    return false;
                }
            }
            else
            {
                logger.Debug($"CheckVersion | Check | Не удалось получить версию патча с сервера");
                stageManager.SetStage(ProgramStage.Fail);
                return false;
            }
        }
    }
}
