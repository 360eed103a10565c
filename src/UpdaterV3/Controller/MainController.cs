/*
 * Runs a version check, then an optional file check, then an update. Checker compares the server's
 * version with the local one, and only on a mismatch downloads and parses the patch list. It then
 * hashes every listed file (if enabled), which splits the files into the success and fail
 * wrappers, and sets the stage from the counters. Updater downloads each entry of the fail wrapper
 * into the working directory and moves one count from fail to success per file, so it relies on an
 * earlier verify having filled that wrapper. The two methods share state only through the wrapper,
 * counter and stage objects passed in.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Net.Http;
using UpdaterV3;
using UpdaterV3.Model;

namespace UpdaterV3.Controller
{
    internal class MainController
    {
        /// <summary>
        /// Dispatcher of the thread that constructs the controller; Updater sends its CheckFileName
        /// writes through it, and Invoke blocks until that thread processes them.
        /// </summary>
        private Dispatcher mainDispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// Being async void, the caller gets no task to await, and an exception thrown after the
        /// first await is raised on the captured context instead of reaching the caller.
        /// </summary>
        public async void Checker(Logger logger, FileDataWrapper fileDataWrapper, FileDataFailWrapper fileDataFailWrapper, FileDataSeccusWrapper fileDataSeccusWrapper,
             FileDownloader fileDownloader, FileHashCalculator fileHashCalculator, VerifyFiles verefyFiles, CheckVersion checkVersion, XmlDataParser xmlDataParser, PatchFileGetData patchFileGetData,
            FileDataCount fileDataCount,  VerificationControl verificationControl, StageManager stageManager)
        {
            // Local function that assigns the outer fileDataWrapper parameter, so the later
            // VerifyAsync call sees the parsed list even though the caller ignores the return
            // value.
            async Task<FileDataWrapper> GetDataFile(XmlDataParser xmlDataParser)
            {
                string fileXml = await patchFileGetData.Get(logger, fileDownloader, verificationControl, stageManager);

                fileDataWrapper = xmlDataParser.ParseXml(fileXml, fileDataWrapper);
                logger.Debug($"GetDataFile | Checker | Controller | MainController | Данные о {fileDataWrapper.Files.Count} файлах загружены ");

                return fileDataWrapper;
            }
            // The version is downloaded even when the start check is disabled; Check itself sets
            // Success on a match and Fail on a failed download.
            var checkEquals = await checkVersion.Check(logger, fileDownloader, verificationControl, stageManager);


            // Replaces any non-Fail stage, including the Success that Check set on a match, with
            // Check; a match gets Success back only in the else branch below, and with the start
            // check off the stage stays Check.
            if(stageManager.CurrentStage != ProgramStage.Fail) { stageManager.SetStage(ProgramStage.Check); }
            

            if (Config.EnableStartVersionCheck)
            {
                logger.Debug($"Checker | Controller | MainController | Автопроверка версии при старте включена");
                


                // False covers three cases: versions differ, no local version file, or the server
                // download failed (stage already Fail); the patch list is fetched in all three.
                if (checkEquals == false)
                {
                    logger.Debug($"Checker | Controller | MainController | Несоответствие версий");
                    logger.Debug($"Checker | Controller | MainController | Запущена загрузка данных о файлах");
                    await GetDataFile(xmlDataParser);

                    if (Config.EnableStartAutoCheckFile)
                    {
                        logger.Debug($"Checker | Controller | MainController | Автопроверка файлов при старте включена");
                        // Cancelling through verificationControl makes the remaining files return
                        // without being recorded, so the counters read afterwards are partial.
                        await verefyFiles.VerifyAsync(fileDataWrapper, fileDataFailWrapper, fileDataSeccusWrapper, fileHashCalculator, logger, fileDataCount, stageManager, verificationControl.GetCancellationToken());
                        logger.Debug($"Checker | Controller | MainController | Проверка Выявила: Соответствующих файлов: {fileDataSeccusWrapper.Files.Count} || Не соответствующих файлов: {fileDataFailWrapper.Files.Count}");
                        // Success needs a nonzero total, every file matching and no failures.
                        // CheckSeccus needs some failures. With an empty list the stage stays Check;
                        // a cancelled run is already Fail (btn_cancel_Click), which both branches leave alone.
                        if (fileDataCount.all != 0 && fileDataCount.all == fileDataCount.seccus && fileDataCount.fail == 0 && stageManager.CurrentStage != ProgramStage.Fail) { stageManager.SetStage(ProgramStage.Success); }
                        else if (fileDataCount.all != 0 && fileDataCount.seccus != fileDataCount.all && fileDataCount.fail != 0 && stageManager.CurrentStage != ProgramStage.Fail) { stageManager.SetStage(ProgramStage.CheckSeccus); }
                    }
                    else
                    {
                        logger.Debug($"Checker | Controller | MainController | Автопроверка файлов при старте Выключена");
                    }
                }
                else
                {
                    
                    logger.Debug($"Checker | Controller | MainController | Версия клиента совпадает с версией на сервере");
                    // Check returns true only after a successful download, so this restores the
                    // Success that the Check assignment above replaced.
                    stageManager.SetStage(ProgramStage.Success);
                }
            }
            else
            {
                // The stage is left as Check, or Fail if the version download failed.
                logger.Debug($"Checker | Controller | MainController | Автопроверка версии при старте выключена");
            }
        }
        /// <summary>
        /// Update is set unconditionally, so a Fail from an earlier run does not stop this loop
        /// from starting.
        /// </summary>
        public async void Updater(Logger logger, FileDataFailWrapper fileDataFailWrapper, FileDataCount fileDataCount, FileDownloader downloader, VerificationControl verificationControl, StageManager stageManager)
        {
            stageManager.SetStage(ProgramStage.Update);
            logger.Debug($"Updater | Controller | MainController | Модуль начал работу");
            if (Config.EnableStartAutoUpdateFile)
            {
                logger.Debug($"Updater | Controller | MainController | Автообновление файлов при старте Включено");
                // With an empty fail list the stage stays Update.
                if (fileDataFailWrapper.Files.Count > 0)
                {
                    logger.Debug($"Updater | Controller | MainController | {fileDataFailWrapper.Files.Count} Файлов будут обновлены");
                    foreach (var fileDataFail in fileDataFailWrapper.Files)
                    {
                        // Tested per entry, so a Fail set during a download stops the loop at the
                        // next entry through the break below.
                        if (stageManager.CurrentStage != ProgramStage.Fail)
                        {
                            // A rooted FilePath makes Path.Combine return FilePath itself, and
                            // ".." segments can climb out; the check below skips both.
                            var localFilePath = Path.Combine(Config.WorkingDirectory, fileDataFail.FilePath);
                            if (!IsInsideWorkingDirectory(localFilePath))
                            {
                                logger.Debug($"Updater | Controller | MainController | Путь файла {fileDataFail.FilePath} выходит за пределы рабочей папки, файл пропущен");
                                continue;
                            }
                            // If Config.FileUrl ends with '/', Path.Combine just appends WebPath;
                            // otherwise it inserts the platform separator between them.
                            var webUrl = Path.Combine(Config.FileUrl, fileDataFail.WebPath);

                            mainDispatcher.Invoke(() =>
                            {
                                fileDataCount.CheckFileName = fileDataFail.FileName;
                            });
                            // The download result is not inspected; whether the file counts as
                            // updated depends only on the stage afterwards.
                            await downloader.DownloadFileAsync(webUrl, localFilePath, verificationControl, stageManager);

                            // The Fail > 0 guard keeps the counter from going negative. Example:
                            // Fail 2 and Seccus 5 become 1/6 after the first file, then 0/7 with
                            // Success after the second.
                            if (fileDataCount.Fail > 0 && stageManager.CurrentStage != ProgramStage.Fail)
                            {
                                fileDataCount.Seccus++;
                                fileDataCount.Fail--;
                                if (fileDataCount.Fail == 0)
                                {
                                    stageManager.SetStage(ProgramStage.Success);
                                }
                            }
                        }
                        else if(stageManager.CurrentStage == ProgramStage.Fail)
                        {
                            logger.Debug($"Updater | Controller | MainController | Операция обновления прервана");
                            break;
                        }
                    }
                }
                else
                {
                    logger.Debug($"Updater | Controller | MainController | Нет файлов для обновления");
                }
            }
            else
            {
                logger.Debug($"Updater | Controller | MainController | Автообновление файлов при старте Выключено");
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form and tests a case-insensitive prefix; an empty
        /// WorkingDirectory means the current directory.
        /// </summary>
        private static bool IsInsideWorkingDirectory(string path)
        {
            try
            {
                var baseDir = Path.GetFullPath(string.IsNullOrEmpty(Config.WorkingDirectory) ? "." : Config.WorkingDirectory);
                // The trailing separator stops a sibling folder from matching: base "C:\Game"
                // becomes "C:\Game\", which "C:\Game2\a.dat" does not start with.
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }
                return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any path Path.GetFullPath rejects is treated as outside, so that file is
                // skipped.
                return false;
            }
        }
    }
}
