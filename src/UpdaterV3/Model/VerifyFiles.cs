/*
 * Hashes every listed file, at most Config.VerefyStreams at a time, and puts each into the success
 * wrapper when its MD5 matches and into the fail wrapper otherwise. A file missing on disk goes to
 * the fail wrapper with "NotFound" as its hash. Wrapper lists and counters are changed only inside
 * Invoke on the dispatcher of the thread that called VerifyAsync, so that thread must keep
 * processing messages while the tasks run. Cancellation is checked before a file starts and again
 * before its result is recorded, and a cancelled file records nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace UpdaterV3.Model
{
    internal class VerifyFiles
    {
        /// <summary>
        /// Read once at construction. It must be at least 1: with 0 WaitAsync never completes, and
        /// a negative value makes the SemaphoreSlim constructor throw.
        /// </summary>
        private readonly int maxParallelTasks = Config.VerefyStreams;
        public async Task VerifyAsync(FileDataWrapper fileDataWrapper, FileDataFailWrapper fileDataFailWrapper, FileDataSeccusWrapper fileDataSeccusWrapper, FileHashCalculator Hasher,
            Logger logger, FileDataCount fileDataCount, StageManager stageManager, CancellationToken cancellationToken)
        {
            var mainDispatcher = Dispatcher.CurrentDispatcher;
            // Only All is assigned; Check, Fail and Seccus are incremented from whatever values
            // they already hold.
            fileDataCount.All = fileDataWrapper.Files.Count;

            using (var semaphore = new SemaphoreSlim(maxParallelTasks))
            {
                // Select is lazy; Task.WhenAll enumerates it, which starts one lambda per file,
                // and each then waits on the semaphore.
                var tasks = fileDataWrapper.Files.Select(async file =>
                {
                    // Waits without the token, so a cancel does not wake waiting files; each one
                    // returns at the check that follows.
                    await semaphore.WaitAsync();
                    try
                    {
                        if (cancellationToken.IsCancellationRequested) return;

                        // Run without the token: a cancelled file returns at the checks above and
                        // below, so a cancel never makes Task.WhenAll throw.
                        await Task.Run(async () =>
                        {
                            mainDispatcher.Invoke(() =>
                            {
                                fileDataCount.Check++;
                                fileDataCount.CheckFileName = file.FileName;
                                // Check and CheckedSize are counted before the existence test, so
                                // missing files are included. Sizes are rounded to MB per file,
                                // e.g. 1,572,864 bytes adds 1.5.
                                fileDataCount.CheckedSize += Math.Round(file.Size / 1024d / 1024d, 2);
                            });

                            // With a single argument Path.Combine returns it unchanged, so
                            // FilePath must begin with a separator or WorkingDirectory must end
                            // with one.
                            var localFilePath = Path.Combine(Config.WorkingDirectory + file.FilePath);

                            if (File.Exists(localFilePath))
                            {
                                var hash = await Hasher.CalculateMD5Async(localFilePath, logger);

                                // Case-insensitive, so uppercase and lowercase hex digests compare
                                // equal.
                                if (!string.Equals(hash, file.MD5, StringComparison.OrdinalIgnoreCase))
                                {
                                    // A cancel arriving after hashing discards this file's result.
                                    if (cancellationToken.IsCancellationRequested) return;

                                    FileDataFail fileDataFail = new(file.FileName, file.FilePath, file.MD5, file.Size, file.WebPath);
                                    mainDispatcher.Invoke(() =>
                                    {
                                        fileDataFailWrapper.Files.Add(fileDataFail);
                                        fileDataCount.Fail++;
                                    });
                                    logger.Debug($"VerifyFiles | VerifyAsync | File: {file.FileName} Local Hash: {hash} Seccus Hash: {file.MD5} | FAIL | File Number ");
                                }
                                else
                                {
                                    if (cancellationToken.IsCancellationRequested) return;

                                    FileDataSeccus fileDataSeccus = new(file.FileName, file.FilePath, file.MD5, file.Size, file.WebPath);
                                    mainDispatcher.Invoke(() =>
                                    {
                                        fileDataSeccusWrapper.Files.Add(fileDataSeccus);
                                        fileDataCount.Seccus++;
                                    });
                                    logger.Debug($"VerifyFiles | VerifyAsync | File: {file.FileName} | Local Hash: {hash} | Seccus Hash {file.MD5} | SUCCEEDED");
                                }
                            }
                            else
                            {
                                if (cancellationToken.IsCancellationRequested) return;

                                FileDataFail fileDataFail = new(file.FileName, file.FilePath, "NotFound", file.Size, file.WebPath);
                                mainDispatcher.Invoke(() =>
                                {
                                    fileDataFailWrapper.Files.Add(fileDataFail);
                                    fileDataCount.Fail++;
                                });
                                logger.Debug($"VerifyFiles | VerifyAsync | File: {file.FileName} | File Not Found | FAIL");
                            }
                        });
                    }
                    finally
                    {
                        // Released in finally, so early returns and exceptions still free a slot
                        // for the next file.
                        semaphore.Release();
                    }
                });

                // If any file's work throws, this await rethrows only after every task has
                // finished, and the semaphore is disposed after that.
                await Task.WhenAll(tasks);
            }
        }
    }
}
