/*
 * Tests the main window's listing of downloadable applications and its download run against Bed's
 * SQL server and web site. Prepare seeds the licence rows, writes a configuration with one server,
 * zips each built executable with its own stamp plus irs.zip, and publishes the catalog; WSolo.exe
 * needs VERBA1 and every other entry LIC1. It returns the download folder the tests inspect.
 * Download shows the form, clicks Download and waits up to a minute for the single new message.
 * Dispose deletes VerbaTeste.db after each test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using ActualizacoesServerSCM;
using JALRIDORActualizacoes2Comon;
using Xunit;

/// <summary>
/// Listing the versions to download and downloading them: licence LIC1 in EuroUpdates and VERBA1 (WSolo's) in a
/// Verba database of the SQL stand-in; groups WSAL and WPOC, WSuporte, WSolo and irs.zip alone.
/// </summary>
public class DownloadTests : IDisposable
{
    /// <summary>
    /// Files and Parents pair by index: WSalA/WSalB share WSAL and WPocA/WPocB share WPOC, while an
    /// empty parent stands alone.
    /// </summary>
    static readonly string[] Files = { "WSuporte.exe", "WSalA.exe", "WSalB.exe", "WPocA.exe", "WPocB.exe", "WSolo.exe" };
    static readonly string[] Parents = { "", "WSAL", "WSAL", "WPOC", "WPOC", "" };
    static readonly DateTime IrsStamp = new DateTime(2024, 3, 1, 8, 0, 10);
    static readonly string Exes = Bed.NewDir("exes");

    /// <summary>
    /// Seven minutes apart from 10:20:30, so Stamp(1) is 10:27:30 and Stamp(3) is 10:41:30.
    /// </summary>
    static DateTime Stamp(int i) => new DateTime(2024, 3, 5, 10, 20, 30).AddMinutes(7 * i);

    static string Exe(int i)
    {
        string path = Path.Combine(Exes, Files[i]);
        return File.Exists(path) ? path : Bed.BuildExe(Exes, Files[i], "1." + i + ".0.0", "App " + i);
    }

    static void ZipIrs(DateTime stamp)
    {
        // Holds one empty irs.mdb entry that carries the stamp.
        string irs = Path.Combine(Bed.WebRoot, "irs.zip");
        File.Delete(irs);
        using (ZipArchive z = ZipFile.Open(irs, ZipArchiveMode.Create))
            z.CreateEntry("irs.mdb").LastWriteTime = stamp;
    }

    /// <summary>The licence, a configuration with its server, the site's zips and catalog.</summary>
    static string Prepare(string password = Bed.Password)
    {
        // Create-if-missing followed by delete-and-insert gives each test exactly one 'antiga' row
        // in each database.
        Bed.Sql("EuroUpdates", "Create Table If Not Exists Licenca(LicID, Licenca)");
        Bed.Sql("EuroUpdates", "Delete from Licenca; Insert into Licenca values ('LIC1', 'antiga')");
        Bed.Sql("VerbaTeste", "Create Table If Not Exists Licenca(LicGUID, Licenca)");
        Bed.Sql("VerbaTeste", "Delete from Licenca; Insert into Licenca values ('VERBA1', 'antiga')");
        // Bed.Configure replaces the configuration and base folder, so the download path is read
        // from what it returns.
        string dl = Bed.Configure(Bed.Server(password)).DownloadPath;
        for (int i = 0; i < Files.Length; i++) Bed.Zip(Exe(i), Stamp(i));
        ZipIrs(IrsStamp);
        Bed.Catalog("1.0.0.0", Files.Select((f, i) => new Bed.App { File = f, Desc = "Aplicação " + i, Version = "1." + i + ".0.0", Parent = Parents[i], LicID = i == 5 ? "VERBA1" : "LIC1" })
            .Append(new Bed.App { File = "irs.zip", Desc = "IRS" }).ToArray());
        Ui.Reset();
        return dl;
    }

    /// <summary>
    /// For IrsStamp this gives "irs2024_03_01_08_00_10.zip".
    /// </summary>
    static string IrsName(DateTime stamp) => "irs" + stamp.ToString("yyyy_MM_dd_HH_mm_ss") + ".zip";

    /// <summary>
    /// Dates are compared to the minute, so seconds rounded on the way through a zip do not matter.
    /// </summary>
    static string Minute(string path) => File.GetLastWriteTime(path).ToString("yyyy-MM-dd HH:mm");

    /// <summary>Download, pumping until the support update is offered (answered with the given step).</summary>
    static void Download(Form f, Action<Form> offer)
    {
        // Only messages shown after this count are checked.
        int before = Ui.Messages.Count;
        f.Show();   // downloads start from the shown window
        Ui.Expect(offer);
        Ui.Click(f, "butDownload");
        Assert.True(Ui.Wait(() => Ui.Messages.Count > before, 60000), "no support update offered");
        Assert.StartsWith("Para poder disponibilizar as atualizações", Assert.Single(Ui.Messages.Skip(before)));
    }

    [Fact]
    public void ListVersions_ShowsTheLicenceAppsCheckedAndKeepsGroupsTogether()
    {
        Prepare();
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            eListView list = Ui.Get<eListView>(f, "eLvwListaServer");
            Dictionary<string, Aplicacao> apps = Ui.Get<Dictionary<string, Aplicacao>>(f, "mAppDownload");
            // Exactly the six executables are listed; the irs.zip catalog entry gets no row.
            Assert.Equal(Files.OrderBy(x => x), list.Items.Cast<ListViewItem>().Select(i => i.Name).OrderBy(x => x));
            Assert.All(list.Items.Cast<ListViewItem>(), i => Assert.True(i.Checked));
            int a = list.getItemIndex("WSalA.exe");
            // FileDate is the zip's stamp, and each row's image key is its file name.
            Assert.Equal(new object[] { "Aplicação 1", "1.1.0.0", Stamp(1), "WSalA.exe" },
                new[] { "FileDesc", "FileVer", "FileDate" }.Select(c => list.getColumnValue(a, c, true)).Append(list.Items[a].ImageKey));

            // Unchecking one member of WSAL unchecks its partner and clears DownloadApp for both
            // (the dictionary keys are lower case), while WPOC stays checked.
            list.Items[a].Checked = false;
            Assert.False(list.Items["WSalB.exe"].Checked || apps["wsala.exe"].DownloadApp || apps["wsalb.exe"].DownloadApp);
            Assert.True(list.Items["WPocA.exe"].Checked && apps["wpoca.exe"].DownloadApp);

            list.Items["WSuporte.exe"].Checked = false;
            // WSuporte.exe cannot be unchecked.
            Assert.True(list.Items["WSuporte.exe"].Checked && apps["wsuporte.exe"].DownloadApp);
        }
    }

    [Fact]
    public void ListVersions_LicenceServerRefusingLoginSaysSoAndListsNothing()
    {
        // A wrong password, plus a file already waiting in the download folder.
        string waiting = Path.Combine(Prepare("errada"), Files[0]);
        File.Copy(Exe(0), waiting);
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            Assert.StartsWith("Ocorreu uma excepção ao recolher a lista das aplicações", Assert.Single(Ui.Messages));
            Assert.Empty(Ui.Get<eListView>(f, "eLvwListaServer").Items);
        }
        Assert.True(File.Exists(waiting));   // a list that failed to load deletes nothing
    }

    [Fact]
    public void Download_FetchesCheckedAppsWithServerDatesThenRunsTheSupportUpdate()
    {
        string dl = Prepare();
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            // WSolo.exe, the VERBA1 application, is left out of this download.
            Ui.Get<eListView>(f, "eLvwListaServer").Items["WSolo.exe"].Checked = false;
            int window = Thread.CurrentThread.ManagedThreadId, elsewhere = 0;
            WebClient web = Ui.Get<WebClient>(f, "mWebCl");
            // Counts progress and completion events raised off the window's thread.
            web.DownloadProgressChanged += (s, e) => { if (Thread.CurrentThread.ManagedThreadId != window) Interlocked.Increment(ref elsewhere); };
            web.DownloadFileCompleted += (s, e) => { if (Thread.CurrentThread.ManagedThreadId != window) Interlocked.Increment(ref elsewhere); };
            Download(f, Ui.Ok);
            Assert.Equal(0, elsewhere);   // the download's events are handled on the window's thread

            // The download leaves both licence values untouched.
            Assert.Equal(new object[] { "antiga", "antiga" }, new[] { Licence("EuroUpdates"), Licence("VerbaTeste") });
            // Indexes 0 to 4 only: each downloaded file carries its server stamp, and the
            // unchecked WSolo.exe is absent.
            for (int i = 0; i < 5; i++)
                Assert.Equal(Stamp(i).ToString("yyyy-MM-dd HH:mm"), Minute(Path.Combine(dl, Files[i])));
            Assert.False(File.Exists(Path.Combine(dl, "WSolo.exe")));
            // The single zip kept is irs.zip, renamed with its stamp.
            Assert.Equal(new[] { IrsName(IrsStamp) }, Directory.GetFiles(dl, "*.zip").Select(Path.GetFileName));
            Assert.Equal(IrsStamp.ToString("yyyy-MM-dd HH:mm"), Minute(Path.Combine(dl, IrsName(IrsStamp))));
            Assert.Equal(5, Ui.Get<eListView>(f, "eLvwDownloadedFiles").Items.Count);
            // The ".args" file, written by the built program when run, shows WSuporte.exe was
            // started.
            Assert.True(File.Exists(Path.Combine(dl, "WSuporte.exe.args")));
            // The support date saved is WSuporte's stamp in MainMod's string form.
            Assert.Equal(MainMod.DateTimeToString(Stamp(0)), new ServerConfig().LastSuporteUpdate);

            int shown = Ui.Messages.Count;
            // A second click leaves the worker idle, and no message appears within a second.
            Ui.Click(f, "butDownload");
            Assert.False(Ui.Get<BackgroundWorker>(f, "backDownload").IsBusy);
            Ui.Wait(() => false, 1000);
            Assert.Equal(shown, Ui.Messages.Count);
        }
    }

    [Fact]
    public void Download_AgainFetchesOnlyWhatTheServerDatedAnew()
    {
        string dl = Prepare();
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            Download(f, Ui.Cancel);
            // Cancelling the offer saves no support date.
            Assert.Equal("", new ServerConfig().LastSuporteUpdate);

            string pocA = Path.Combine(dl, "WPocA.exe");
            File.WriteAllText(pocA, "local");
            // The local WPocA is dated 20 seconds after its server stamp, WSalA is re-zipped two
            // hours later and irs one day later.
            File.SetLastWriteTime(pocA, Stamp(3).AddSeconds(20));
            Bed.Zip(Exe(1), Stamp(1).AddHours(2));
            ZipIrs(IrsStamp.AddDays(1));
            Ui.Click(f, "butDownload_Refresh");
            Download(f, Ui.Cancel);

            // The newer local WPocA is kept, WSalA takes its new date, and the older irs zip is
            // replaced by the one with the new stamp.
            Assert.Equal("local", File.ReadAllText(pocA));
            Assert.Equal(Stamp(1).AddHours(2).ToString("yyyy-MM-dd HH:mm"), Minute(Path.Combine(dl, "WSalA.exe")));
            Assert.Equal(new[] { IrsName(IrsStamp.AddDays(1)) }, Directory.GetFiles(dl, "*.zip").Select(Path.GetFileName));
        }
    }

    static object Licence(string database)
    {
        using (SQLiteConnection c = new SQLiteConnection($"Data Source={Path.Combine(Bed.SqlData, database + ".db")};"))
        {
            c.Open();
            // Reads the Licenca value of the first row.
            return new SQLiteCommand("Select Licenca from Licenca", c).ExecuteScalar();
        }
    }

    /// <summary>
    /// Deleting VerbaTeste.db lets the next Prepare recreate it.
    /// </summary>
    public void Dispose() => File.Delete(Path.Combine(Bed.SqlData, "VerbaTeste.db"));
}
