using System;

/// <summary>
/// Represents the configuration for the updater application.
/// </summary>
public class Config
{
    /// <summary>
    /// Gets the path to the default file.
    /// </summary>
    /// <remarks>
    /// This property returns the file URL concatenated with the default file name.
    /// </remarks>
    public static string PathFileUrl => FileUrl + _defaultFile;

    /// <summary>
    /// Gets or sets the name of the path list file.
    /// </summary>
    public static string FilePath { get; set; } = "path.xml";

    /// <summary>
    /// Gets or sets the name of the full list file.
    /// </summary>
    public static string FileFull { get; set; } = "full.xml";

    /// <summary>
    /// Backing field for the default file.
    /// </summary>
    private static string _defaultFile = FilePath;

    /// <summary>
    /// Gets or sets the file URL.
    /// </summary>
    public static string FileUrl { get; set; } = "https://files.contoso.example/file/updater/";

    /// <summary>
    /// Gets or sets the updater user agent.
    /// </summary>
    public static string UpdaterUserAgent { get; set; } = "Contoso Updater";

    /// <summary>
    /// Gets or sets the name of the version file.
    /// </summary>
    public static string VersionFileName { get; set; } = "Version.txt";

    /// <summary>
    /// Gets or sets the working directory path.
    /// </summary>
    public static string WorkingDirectory { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>
    /// Gets or sets the default file path.
    /// </summary>
    public static string DefaultFile
    {
        // Static initializers run in textual order, so this starts as the initial value of
        // FilePath, "path.xml". Later assignments to FilePath do not change it.
        get => _defaultFile;
        // PathFileUrl is rebuilt as FileUrl + this value on every read, so setting this to
        // "full.xml" switches the list URL without touching FileUrl.
        set => _defaultFile = value;
    }

    /// <summary>
    /// This variable indicates whether debug logging should be enabled or disabled.
    /// </summary>
    public static bool EnableDebugLogging { get; } = false;

    /// <summary>
    /// Number of verification streams.
    /// </summary>
    public static int VerefyStreams = 8;

    /// <summary>
    /// Gets or sets the connection limit.
    /// </summary>
    public static int ConnectLimit = 10;

    /// <summary>
    /// Gets or sets a value indicating whether the program should perform a version check at start.
    /// </summary>
    public static bool EnableStartVersionCheck { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether the checkfile should be enabled at the start of the program.
    /// </summary>
    public static bool EnableStartAutoCheckFile { get; set; } = true;

    /// <summary>
    /// Gets or sets a value indicating whether the updateFile should be enabled at the start of the program.
    /// </summary>
    public static bool EnableStartAutoUpdateFile { get; set; } = true;
}
