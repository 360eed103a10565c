using System.Collections.Generic;

/// <summary>
/// Класс, представляющий обертку для списка данных о файлах на сервере.
/// </summary>
public class FileDataWrapper
{
    /// <summary>
    /// Свойство, представляющее список данных о файлах на сервере.
    /// </summary>
    public List<FileData> Files { get; set; }

    public FileDataWrapper()
    {
        // Starts empty, so Files is not null unless it is reassigned.
        Files = new List<FileData>();
    }
}
