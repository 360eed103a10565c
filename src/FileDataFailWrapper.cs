using System.Collections.Generic;

/// <summary>
/// Класс, представляющий обертку для списка данных о файлах на сервере.
/// </summary>
public class FileDataFailWrapper
{
    /// <summary>
    /// Свойство, представляющее список данных о файлах на сервере.
    /// </summary>
    public List<FileDataFail> Files { get; set; }

    public FileDataFailWrapper()
    {
        // Starts empty, so Files is not null unless it is reassigned.
        Files = new List<FileDataFail>();
    }
}
