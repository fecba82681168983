using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JALRIDORActualizacoes2Comon;

/// <summary>
/// The test bed: the stand-ins of stubs/ started once for the run (the SQL Server one on a free
/// port, the web service one on the port of the tests' app.config), a fresh folder for each
/// test's data, and the program's configuration written as frmConfigura saves it.
/// </summary>
static class Bed
{
    public const string Login = "sa", Password = "segredo";
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "scmtests-" + Process.GetCurrentProcess().Id);
    public static readonly string SqlData = Path.Combine(Root, "sql"), WebRoot = Path.Combine(Root, "web");
    public static readonly int WebPort = new Uri(ConfigurationManager.AppSettings["wsActualizacoesURL"]).Port;
    public static readonly int SqlPort = FreePort();
    public static string SqlServer => "127.0.0.1," + SqlPort;
    public static string DownloadURL => "http://127.0.0.1:" + WebPort;
    static readonly List<Process> stands = new List<Process>();

    static Bed()
    {
        Directory.CreateDirectory(SqlData);
        Directory.CreateDirectory(WebRoot);
        Catalog("1.0.0.0");
        StartStub("sqlserver_stub.py", $"--port {SqlPort} --data \"{SqlData}\" --login {Login} --password {Password} --exit-with-parent", SqlPort);
        StartStub("webservice_stub.py", $"--port {WebPort} --root \"{WebRoot}\" --exit-with-parent", WebPort);
        // The tests run in an AppDomain of their own, which ends with DomainUnload, not ProcessExit.
        EventHandler stop = (s, e) => stands.ForEach(p => { try { p.Kill(); } catch { } });
        AppDomain.CurrentDomain.ProcessExit += stop;
        AppDomain.CurrentDomain.DomainUnload += stop;
    }

    static string Stubs()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "stubs"))) return Path.Combine(d.FullName, "stubs");
        throw new DirectoryNotFoundException("stubs");
    }

    static void StartStub(string file, string args, int port)
    {
        stands.Add(Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(Stubs(), file)}\" {args}") { UseShellExecute = false }));
        for (int i = 0; i < 100; i++)
        {
            try { using (new TcpClient("127.0.0.1", port)) return; }
            catch (SocketException) { Thread.Sleep(100); }
        }
        throw new TimeoutException(file);
    }

    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    /// <summary>A new empty folder under the run's root.</summary>
    public static string NewDir(string name)
    {
        string d = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
        Directory.CreateDirectory(d);
        return d;
    }

    /// <summary>
    /// Writes the program's configuration (a new base folder, the download site, the given licence
    /// servers) and empties the Agenda; returns it as the program reads it.
    /// </summary>
    public static ServerConfig Configure(params ConfigServer[] servers)
    {
        File.Delete(ServerConfig.ConfigFile);
        ServerConfig conf = new ServerConfig();
        conf.BaseDir = NewDir("base");
        conf.DownloadURL = DownloadURL;
        conf.Servers.AddRange(servers);
        conf.SaveConfig();
        using (SQLiteConnection c = new SQLiteConnection(conf.ConnectionString))
        {
            c.Open();
            new SQLiteCommand("Delete from Agenda", c).ExecuteNonQuery();
        }
        return new ServerConfig();
    }

    /// <summary>A licence server of the SQL Server stand-in, as frmConfiguraIns makes it.</summary>
    public static ConfigServer Server(string password = Password)
    {
        ConfigServer s = new ConfigServer { Server = SqlServer, Login = Login, Database = "EuroUpdates" };
        s.Password = password;
        return s;
    }

    /// <summary>Runs SQL on a database of the SQL Server stand-in (the file is made when missing).</summary>
    public static void Sql(string database, string sql)
    {
        using (SQLiteConnection c = new SQLiteConnection($"Data Source={Path.Combine(SqlData, database + ".db")};"))
        {
            c.Open();
            new SQLiteCommand(sql, c).ExecuteNonQuery();
        }
    }

    /// <summary>The web service's catalog: its service version and applications.</summary>
    public static void Catalog(string serviceVersion, params App[] apps)
    {
        string list = string.Join(",\n", apps.Select(a =>
            $"{{\"filename\": \"{a.File}\", \"filedesc\": \"{a.Desc}\", \"filever\": \"{a.Version}\", \"parent\": \"{a.Parent}\", \"licids\": [\"{a.LicID}\"]}}"));
        File.WriteAllText(Path.Combine(WebRoot, "catalog.json"), $"{{\"ServiceVersion\": \"{serviceVersion}\", \"applications\": [{list}]}}");
    }

    public class App
    {
        public string File, Desc, Version = "1.0.0", Parent = "", LicID = "LIC1";
    }

    /// <summary>
    /// Compiles a small .NET program with its version information (ProductName "appId;exeName" when
    /// given). It writes the arguments it was given to "file.args" beside itself.
    /// </summary>
    public static string BuildExe(string dir, string file, string version, string description, string product = "")
    {
        string path = Path.Combine(dir, file);
        string code = $@"using System.Reflection;
[assembly: AssemblyTitle(""{description}"")]
[assembly: AssemblyProduct(""{product}"")]
[assembly: AssemblyVersion(""{version}"")]
[assembly: AssemblyFileVersion(""{version}"")]
class P {{ static void Main(string[] a) {{
  System.IO.File.WriteAllText(System.Reflection.Assembly.GetEntryAssembly().Location + "".args"", string.Join("" "", a));
}} }}";
        using (CodeDomProvider cs = CodeDomProvider.CreateProvider("CSharp"))
        {
            CompilerResults r = cs.CompileAssemblyFromSource(new CompilerParameters { OutputAssembly = path, GenerateExecutable = true }, code);
            if (r.Errors.HasErrors) throw new InvalidOperationException(r.Errors[0].ToString());
        }
        return path;
    }

    /// <summary>Zips a file of the download site as X.zip (holding X.exe), with the given time stamp.</summary>
    public static void Zip(string exe, DateTime stamp)
    {
        string zip = Path.Combine(WebRoot, Path.GetFileNameWithoutExtension(exe) + ".zip");
        File.Delete(zip);
        using (ZipArchive z = ZipFile.Open(zip, ZipArchiveMode.Create))
        {
            ZipArchiveEntry entry = z.CreateEntry(Path.GetFileName(exe));
            entry.LastWriteTime = stamp;
            using (Stream s = entry.Open())
            using (FileStream f = File.OpenRead(exe))
                f.CopyTo(s);
        }
    }
}
