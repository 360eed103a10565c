/*
 * Computes the MD5 digest of a file by reading it asynchronously in 4096-byte chunks and returns
 * it as an uppercase hexadecimal string, or returns null after logging when opening or reading the
 * file throws.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

public class FileHashCalculator
{
    /// <summary>
    /// Асинхронно вычисляет MD5-хеш файла.
    /// </summary>
    /// <param name="filename">Путь к файлу.</param>
    /// <param name="logger">Логгер для записи ошибок.</param>
    /// <returns>Задача, представляющая вычисление MD5-хеша.</returns>
    public async Task<string> CalculateMD5Async(string filename, Logger logger)
    {
        // Вычисляет MD5-хеш файла.
        try
        {
            using (var md5 = MD5.Create())
            using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true))
            {
                byte[] buffer = new byte[4096];
                int bytesRead;
                while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    md5.TransformBlock(buffer, 0, bytesRead, null, 0);
                }
                // The empty final block completes the hash, and md5.Hash is only available after
                // this call.
                md5.TransformFinalBlock(buffer, 0, 0);
                // Each of the 16 hash bytes becomes two hex digits, so the result has 32
                // characters; for example, bytes 10 and 31 give "0A1F" once the dashes are
                // removed.
                return BitConverter.ToString(md5.Hash).Replace("-", "").ToUpperInvariant();
            }
        }
        catch (Exception ex)
        {
            logger.Error($"An error occurred while calculating MD5 for file '{filename}': {ex.Message}");
            return null;
        }
    }
}
