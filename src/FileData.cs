/// <summary>
/// Класс, представляющий данные о файле на сервере.
/// </summary>
public class FileData
{
    public string FileName { get; set; }
    /// <summary>
    /// XmlDataParser fills this from the path attribute after replacing each "/" with "\".
    /// </summary>
    public string FilePath { get; set; }
    public string MD5 { get; set; }
    /// <summary>
    /// XmlDataParser's priority queue returns parsed entries in ascending order of this value.
    /// </summary>
    public long Size { get; set; }
    public string WebPath { get; set; }

    public FileData(string fileName, string filePath, string md5, long size, string webpath)
    {
        FileName = fileName;
        FilePath = filePath;
        MD5 = md5;
        Size = size;
        WebPath = webpath;
    }
}
