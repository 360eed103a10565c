using System.Collections.Generic;

/// <summary>
/// Класс, представляющий обертку для списка данных о файлах на сервере.
/// </summary>
public class FileDataSeccusWrapper
{
    /// <summary>
    /// Свойство, представляющее список данных о файлах на сервере.
    /// </summary>
    public List<FileDataSeccus> Files { get; set; }

    public FileDataSeccusWrapper()
    {
        // Starts empty, so Files is not null unless it is reassigned.
        Files = new List<FileDataSeccus>();
    }
}
