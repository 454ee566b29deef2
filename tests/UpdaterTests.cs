/*
 * End-to-end tests of the built updater. Each test gets a fresh temporary folder holding an app
 * folder with copies of the updater and the main program, a folder the local Python HTTPS server
 * serves from, and a self-signed certificate placed in Mono's trust store under a private HOME.
 * The constructor starts that server on a free loopback port and waits until it accepts
 * connections. Serve and ServeList fill the served folder and its listfiles.xml catalog, and
 * StartUpdater runs the updater on a virtual display with the server as its proxy. Results are
 * read back from the app files and the day log in the work folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using Xunit;

// Runs the built updater_ch3.exe under Mono and Xvfb against the download server's stand-in (stubs/server.py).
public class UpdaterTests : IDisposable
{
    internal static readonly string Root = FindRoot();
    /// <summary>
    /// The test binary sits in bin/&lt;configuration&gt;/&lt;framework&gt;, so the parent folder's
    /// name is the configuration, e.g. bin/Debug/net10.0 gives Debug; the other projects' outputs
    /// are found with it.
    /// </summary>
    internal static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
    readonly string work = Directory.CreateTempSubdirectory("updater-").FullName;
    readonly string app, served;
    readonly Process server;

    public UpdaterTests()
    {
        app = Directory.CreateDirectory(Path.Combine(work, "app")).FullName;
        // Mirrors the path part of the download address, so a request for
        // …/UpdateCheck3/1000000/a.txt is answered from this folder.
        served = Directory.CreateDirectory(Path.Combine(work, "srv", "download", "UpdateCheck3", "1000000")).FullName;
        File.Copy(Path.Combine(Root, "002_updater", "src", "bin", Configuration, "net48", "updater_ch3.exe"), Path.Combine(app, "updater_ch3.exe"));
        File.Copy(Path.Combine(Root, "stubs", "Update_check3", "bin", Configuration, "net48", "Update_check3.exe"), Path.Combine(app, "Update_check3.exe"));
        // the stand-in's certificate, trusted by Mono from the user store of the updater's HOME
        Process.Start(new ProcessStartInfo("bash") { ArgumentList = { "-c", "openssl req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=download.updates.example"
            + " -addext subjectAltName=DNS:download.updates.example -keyout key.pem -out cert.pem 2>/dev/null && t=home/.config/.mono/new-certs/Trust"
            + " && mkdir -p $t && cp cert.pem $t/$(openssl x509 -in cert.pem -noout -subject_hash).0 && cat key.pem >> cert.pem" }, WorkingDirectory = work }).WaitForExit();
        // Binding to port 0 lets the system pick a free port, which is read and then released for
        // the server to take.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // cert.pem holds the certificate followed by the key appended by the script above, so the
        // server gets both from one file.
        server = Process.Start(new ProcessStartInfo("python3") { ArgumentList = { Path.Combine(Root, "stubs", "server.py"), Port.ToString(), Path.Combine(work, "srv"), Path.Combine(work, "cert.pem") }, RedirectStandardError = true });
        // Keeps reading the server's error output so a full pipe cannot block it.
        server.BeginErrorReadLine();
        // Waits up to about ten seconds (100 tries, 100 ms apart) until a connection succeeds.
        for (var i = 0; i < 100; i++)
        {
            try { using var c = new TcpClient("127.0.0.1", Port); break; } catch (SocketException) { Thread.Sleep(100); }
        }
    }

    int Port { get; }

    static string FindRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "GameClub.slnx"))) dir = dir.Parent;
        return dir.FullName;
    }

    string Serve(string name, string text)
    {
        var path = Path.Combine(served, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        // Returns the lowercase hex MD5 of the bytes as written to disk, the form the catalog
        // entries carry.
        return Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(path)));
    }

    void ServeList(params (string pach, string hesh)[] entries) =>
        File.WriteAllText(Path.Combine(served, "listfiles.xml"), "<?xml version=\"1.0\"?><Catalog><Paches>"
            + string.Concat(entries.Select(e => $"<PachList><Pach>{e.pach}</Pach><Hesh>{e.hesh}</Hesh></PachList>")) + "</Paches></Catalog>");

    // started from another folder; with pressOk a loop clicks the OK of each warning box while the updater runs
    Process StartUpdater(bool pressOk = false)
    {
        // Without pressOk, exec makes mono itself the shell's process. With it, mono runs in the
        // background, kill -0 checks every half second whether it is alive, any window titled
        // exactly OK is clicked, and wait returns the updater's exit code.
        var run = pressOk ? "mono app/updater_ch3.exe & p=$!; while kill -0 $p 2>/dev/null; do for w in $(xdotool search --name '^OK$'); do xdotool mousemove --window $w 5 5 click 1; done; sleep 0.5; done; wait $p"
            : "exec mono app/updater_ch3.exe";
        // -a picks a free display number; the work folder is the working directory, so the log
        // lands there and app/ is relative to it.
        var start = new ProcessStartInfo("xvfb-run") { ArgumentList = { "-a", "bash", "-c", run }, WorkingDirectory = work };
        // Sends the updater's requests to the local server, and HOME points Mono at the
        // certificate store set up in the constructor.
        start.Environment["http_proxy"] = "http://127.0.0.1:" + Port;
        start.Environment["HOME"] = Path.Combine(work, "home");
        return Process.Start(start);
    }

    string LogPath => Path.Combine(work, $"log-{DateTime.Now.Month}-{DateTime.Now.Day}.log");
    string Log() => File.ReadAllText(LogPath);
    /// <summary>
    /// Pieces after splitting minus one is the number of occurrences, e.g. "aXbX" split on X gives
    /// 3 pieces, so 2; with no log yet the count is 0.
    /// </summary>
    int Count(string line) => File.Exists(LogPath) ? Log().Split(line).Length - 1 : 0;
    const string ListDownload = "DownloadFile https://download.updates.example/download/UpdateCheck3/1000000/listfiles.xml";

    [Fact]
    public void UpdatesChangedAndMissingFilesThenStartsTheMainProgram()
    {
        // Old content that the catalog's hash no longer matches, so the file must be replaced.
        File.WriteAllText(Path.Combine(app, "a.txt"), "old");
        // The file the ../x entry would reach; it must not be copied out of the served folder into
        // the work folder.
        File.WriteAllText(Path.Combine(work, "srv", "download", "UpdateCheck3", "x"), "outside");
        var updater = File.ReadAllBytes(Path.Combine(app, "updater_ch3.exe"));
        // The catalog holds a changed file, a file in a missing subfolder, a path climbing out of
        // the folder with a dummy hash, and the updater itself with different content.
        ServeList(("a.txt", Serve("a.txt", "new a")), ("sub/b.txt", Serve("sub/b.txt", "new b")), ("../x", "0"), ("updater_ch3.exe", Serve("updater_ch3.exe", "not me")));

        using var run = StartUpdater();
        try
        {
            Assert.True(run.WaitForExit(60000));
            Assert.Equal(0, run.ExitCode);
        }
        finally { run.Kill(true); }

        Assert.Equal("new a", File.ReadAllText(Path.Combine(app, "a.txt")));
        Assert.Equal("new b", File.ReadAllText(Path.Combine(app, "sub", "b.txt")));
        Assert.False(File.Exists(Path.Combine(work, "x")));
        // The running updater's own file must stay as it was even though the catalog lists other
        // content for it.
        Assert.Equal(updater, File.ReadAllBytes(Path.Combine(app, "updater_ch3.exe")));
        // The main program is started after the updater exits, so its marker file is awaited for
        // up to ten seconds.
        for (var i = 0; i < 100 && !File.Exists(Path.Combine(app, "Update_check3.started")); i++) Thread.Sleep(100);
        Assert.True(File.Exists(Path.Combine(app, "Update_check3.started")));
        Assert.Contains("Skip ../x", Log());
        Assert.Contains("DownloadFile https://download.updates.example/download/UpdateCheck3/1000000/sub/b.txt", Log());
    }

    [Fact]
    public void AFailedCheckIsTriedOnceMore()
    {
        Serve("listfiles.xml", "not a catalog");
        using var run = StartUpdater();
        try
        {
            // Waits up to thirty seconds for the second download of an unparsable catalog, then
            // checks that no third one came.
            for (var i = 0; i < 300 && Count(ListDownload) < 2; i++) Thread.Sleep(100);
            Assert.Equal(2, Count(ListDownload));
            Assert.Contains("There is an error in XML document", Log());
        }
        finally { run.Kill(true); }
    }

    [Fact]
    public void AFailedDownloadIsLoggedAndTriedAgainUntilFiveErrors()
    {
        // Each error raises a box that must be clicked away before the updater goes on.
        using var run = StartUpdater(pressOk: true); // no listfiles.xml is served: 404
        try
        {
            Assert.True(run.WaitForExit(60000));
        }
        finally { run.Kill(true); }
        // Every failed download is logged, and the run ends after the fifth.
        Assert.Equal(5, Count("Error The remote server returned an error: (404)"));
        Assert.Equal(5, Count(ListDownload));
    }

    /// <summary>
    /// xUnit creates and disposes a new instance for each test, so each test gets its own server
    /// and folder.
    /// </summary>
    public void Dispose()
    {
        server.Kill(true);
        Directory.Delete(work, true);
    }
}
