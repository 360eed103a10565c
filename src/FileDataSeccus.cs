/// <summary>
/// Класс, представляющий данные о файле на сервере.
/// </summary>
public class FileDataSeccus
{
    public string FileName { get; set; }
    public string FilePath { get; set; }
    public string MD5 { get; set; }
    public long Size { get; set; }
    public string WebPath { get; set; }

    /// <summary>
    /// Holds the same five values as FileData; the constructor assigns each argument unchanged, so
    /// a null or mismatched argument is stored as given.
    /// </summary>
    public FileDataSeccus(string fileName, string filePath, string md5, long size, string webpath)
    {
        FileName = fileName;
        FilePath = filePath;
        MD5 = md5;
        Size = size;
        WebPath = webpath;
    }
}
