using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;


/// <summary>
/// Queues lines and appends them to a file named yyyy-MM-dd.log by local date. It writes when 10
/// lines are queued, when a new line arrives more than 5 seconds after the last write, every 5
/// seconds on a background thread, and when the process exits.
/// </summary>
public class Logger
{
    private readonly string logFolderPath;
    private readonly object lockObject = new object();
    private readonly Queue<string> messageQueue = new Queue<string>();
    private const int maxMessagesInQueue = 10;
    private const int timeoutMilliseconds = 5000; // 5 секунд
    private DateTime lastWriteTime = DateTime.UtcNow;

    /// <summary>
    /// Конструктор логгера, в котором указывается путь к папке, в которой будут сохраняться логи.
    /// Если путь не указан, то по умолчанию будет использоваться путь к корневой папке программы.
    /// </summary>
    /// <param name="logFolderPath">Путь к папке, в которой будут сохраняться логи. Если не указан, то будет использоваться путь по умолчанию.</param>
    public Logger(string logFolderPath = null)
    {
        // Если путь не указан, используется путь по умолчанию
        if (string.IsNullOrEmpty(logFolderPath))
        {
            // Создаем папку для логов, если ее нет
            logFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
            // Only the default folder is created. A folder passed in must already exist, or
            // writing to it throws.
            Directory.CreateDirectory(logFolderPath);
        }

        this.logFolderPath = logFolderPath;

        // Запуск фонового потока для записи логов
        Thread fileWriterThread = new Thread(() =>
        {
            while (true)
            {
                Thread.Sleep(timeoutMilliseconds);
                WriteLogMessages();
            }
        });
        // A background thread does not keep the process alive at exit.
        fileWriterThread.IsBackground = true;
        // The thread writes the queue every timeoutMilliseconds, so a partial queue reaches the
        // file without a later call.
        fileWriterThread.Start();
        // The background thread stops at exit, so the lines queued since its last write are
        // written then.
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => WriteLogMessages();
    }

    /// <summary>
    /// Записывает информационное сообщение в лог-файл с указанным уровнем "Info".
    /// </summary>
    /// <param name="message">Сообщение, которое необходимо записать в лог.</param>
    public void Info(string message)
    {
        Log("Info", message);
    }

    /// <summary>
    /// Ф-я записывает сообщение об ошибке в лог.
    /// </summary>
    /// <param name="message">Сообщение об ошибке, которое необходимо записать.</param>
    public void Error(string message)
    {
        Log("Error", message);
    }

    /// <summary>
    /// Записывает сообщение в лог-файл.
    /// </summary>
    /// <param name="message">Сообщение для записи.</param>
    public void Debug(string message)
    {
        Log("Debug", message);
    }

    /// <summary>
    /// Записывает сообщение в лог-файл.
    /// </summary>
    /// <param name="level">Уровень логирования (например, "Info", "Error", "Debug").</param>
    /// <param name="message">Сообщение для записи в лог.</param>
    private void Log(string level, string message)
    {
        string logMessage = $"[{level}]|[{DateTime.Now:yyyy-MM-dd HH:mm:ss}]: {message}";

        // WriteLogMessages takes the same lock again, which Monitor allows on the same thread.
        lock (lockObject)
        {
            // Встраиваем сообщение в очередь для записи
            messageQueue.Enqueue(logMessage);

            // Если в очереди собралось определенное количество сообщений, записываем их сразу
            if (messageQueue.Count >= maxMessagesInQueue)
            {
                WriteLogMessages();
            }
            // Если с момента последней записи прошло определенное время, записываем сообщения сразу
            else if ((DateTime.UtcNow - lastWriteTime).TotalMilliseconds > timeoutMilliseconds)
            {
                // The background thread writes a partial queue without a later call.
                WriteLogMessages();
            }
        }
    }

    /// <summary>
    /// Записывает все сообщения из очереди в лог-файл.
    /// </summary>
    private void WriteLogMessages()
    {
        // Обновляем время последней записи
        lastWriteTime = DateTime.UtcNow;

        // FileShare.ReadWrite lets other Logger instances append to the same daily file while it
        // is open.
        lock (lockObject)
        {
            // Если в очереди есть сообщения
            if (messageQueue.Count > 0)
            {
                // Создаем имя файла лога на основе текущей даты
                string logFileName = $"{DateTime.Now:yyyy-MM-dd}.log";

                // Открываем файл для записи в режиме Append
                using (FileStream fileStream = File.Open(Path.Combine(logFolderPath, logFileName), FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (StreamWriter writer = new StreamWriter(fileStream))
                {
                    // Извлекаем сообщения из очереди и записываем их в файл
                    while (messageQueue.Count > 0)
                    {
                        string message = messageQueue.Dequeue();
                        writer.WriteLine(message);
                    }
                }
            }
        }
    }
}
