using System;
using System.Linq;
using System.Xml;

/// <summary>
/// Класс для разбора XML-данных и получения данных файлов.
/// </summary>
public class XmlDataParser
{
    private readonly Logger logger = new Logger();

    /// <summary>
    /// Начальный разбор XML.
    /// </summary>
    /// <param name="xmlData">XML-данные для разбора.</param>
    /// <param name="fileDataWrapper">Коллекция данных файлов, в которую добавляются данные файлов из XML.</param>
    /// <returns>Коллекция данных файлов.</returns>
    public FileDataWrapper ParseXml(string xmlData, FileDataWrapper fileDataWrapper)
    {
        try
        {
            // Загружаем XML-документ
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities named in the list are not fetched.
            xmlDoc.XmlResolver = null;
            // A bare run of file elements is wrapped in one root so LoadXml accepts it. Text that
            // already contains "<updater>" is loaded as is.
            if (!xmlData.Contains("<updater>"))
            {
                xmlData = "<updater>" + xmlData + "</updater>";
            }
            xmlDoc.LoadXml(xmlData);

            // Получаем корневой элемент XML
            XmlNode rootNode = xmlDoc.SelectSingleNode("updater");
            if (rootNode != null)
            {
                // Получаем список всех элементов "file" внутри корня XML
                XmlNodeList fileNodes = rootNode.SelectNodes("//file");

                // Создаем очередь для хранения данных файлов с приоритетом
                PriorityQueue<FileData, long> fileDataQueue = new PriorityQueue<FileData, long>((FileData file) => file.Size);

                // Итерируемся по каждому элементу "file" и разбираем данные
                // Добавляем данные файлов в очередь
                foreach (XmlNode fileNode in fileNodes)
                {
                    // A missing attribute or a non-numeric size throws. The catch then drops the
                    // whole list and leaves Files as passed in.
                    string fileName = fileNode.Attributes["name"].Value;
                    string filePath = fileNode.Attributes["path"].Value;
                    string md5 = fileNode.Attributes["md5"].Value;
                    // Получаем размер файла из XML
                    long size = long.Parse(fileNode.Attributes["size"].Value);
                    string webpath = fileNode.Attributes["webpath"].Value;

                    // Заменяем "/" на "\" в filePath
                    string correctedPath = filePath.Replace("/", @"\");

                    // FilePath is stored with backslashes: "bin/x.dll" becomes "bin\x.dll".
                    FileData fileData = new FileData(fileName, correctedPath, md5, size, webpath);

                    fileDataQueue.Enqueue(fileData);
                }

                // Извлекаем элементы из очереди в порядке возрастания размера файла и добавляем их в список данных файлов
                fileDataWrapper.Files = fileDataQueue.DequeueAll().ToList();
            }
        }
        catch (Exception ex)
        {
            logger.Error($"Error parsing XML: {ex.Message}");
        }

        // Returns the wrapper that was passed in. After an error it comes back unchanged, and only
        // the log records the error.
        return fileDataWrapper;
    }
}
