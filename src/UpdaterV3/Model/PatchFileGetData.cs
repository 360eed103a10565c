/*
 * Logs, then downloads the patch file list from Config.PathFileUrl and returns its text unparsed;
 * MainController hands it to XmlDataParser.
 */
using System;
using System.Threading.Tasks;
using UpdaterV3;

namespace UpdaterV3.Model
{
    internal class PatchFileGetData
    {
        public async Task<string> Get(Logger logger, FileDownloader fileDownloader, VerificationControl downloadControl, StageManager stageManager)
        {
            logger.Debug($"PatchFileGetData | Get | Загрузка ПатчФайла");

            return await fileDownloader.DownloadPathFileAsync(Config.PathFileUrl, downloadControl, stageManager);
        }
    }
}
