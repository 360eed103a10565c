using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

// Config is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test stand-in for the update host: an HttpListener on 127.0.0.1 that serves the files of a
/// temporary folder at their web paths (404 for the rest). Config.FileUrl points at it and
/// Config.WorkingDirectory at a second temporary folder, the local game folder.
/// </summary>
public sealed class UpdateHost : IDisposable
{
    private readonly HttpListener listener = new HttpListener();

    public string HostFolder { get; } = NewFolder();

    /// <summary>
    /// Ends with a separator, as AppDomain.CurrentDomain.BaseDirectory does.
    /// </summary>
    public string WorkingFolder { get; } = NewFolder() + Path.DirectorySeparatorChar;

    public UpdateHost()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Config.FileUrl = $"http://127.0.0.1:{port}/";
        Config.WorkingDirectory = WorkingFolder;
        listener.Prefixes.Add(Config.FileUrl);
        listener.Start();
        Task.Run(Listen);
    }

    /// <summary>
    /// Puts a file on the host at the given web path.
    /// </summary>
    public void Put(string webPath, string text)
    {
        string path = Path.Combine(HostFolder, webPath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    private async Task Listen()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            string path = Path.Combine(HostFolder, context.Request.Url.AbsolutePath.TrimStart('/'));
            if (File.Exists(path))
            {
                byte[] body = File.ReadAllBytes(path);
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
        Directory.Delete(HostFolder, true);
        Directory.Delete(WorkingFolder, true);
    }

    public static string NewFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "UpdaterV3.Tests." + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }
}
