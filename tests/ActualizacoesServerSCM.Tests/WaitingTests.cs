/*
 * Tests the waiting and available lists of the main window and the updates-server update. Prepare
 * seeds a licence and a web catalog that groups AppA and AppB under the parent AppA.exe plus Solo,
 * then builds the three waiting executables. The zips are built once per run, guarded by the
 * static zipped flag, while conf is set again for each test. Rows and Cell read an eListView by
 * item name and column, so assertions don't depend on display order. Each test constructs the
 * form, acts through Ui clicks or file changes, then checks folders, lists and message texts.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using ActualizacoesServerSCM;
using JALRIDORActualizacoes2Comon;
using Xunit;

/// <summary>
/// The waiting versions (listing, making available, deleting), the available versions (listing,
/// deleting), and updating the updates server.
/// </summary>
public class WaitingTests
{
    /// <summary>
    /// Static, so only the first test of this class that runs in the process builds the zips.
    /// </summary>
    static bool zipped;
    ServerConfig conf;

    /// <summary>
    /// The web catalog offers LIC1 AppA and AppB (one parent group) and Solo; the waiting folder
    /// holds AppA 1.2.3.4 and AppB 1.2.3.5 (both "ABC;AppA") and Solo.
    /// </summary>
    void Prepare()
    {
        Bed.Sql("EuroUpdates", "Create Table If Not Exists Licenca(LicID, Licenca)");
        Bed.Sql("EuroUpdates", "Delete from Licenca");
        Bed.Sql("EuroUpdates", "Insert into Licenca values ('LIC1', '')");
        conf = Bed.Configure(Bed.Server());
        Bed.Catalog("1.0.0.0",
            new Bed.App { File = "AppA.exe", Desc = "A", Parent = "AppA.exe" },
            new Bed.App { File = "AppB.exe", Desc = "B", Parent = "AppA.exe" },
            new Bed.App { File = "Solo.exe", Desc = "S" });
        if (!zipped)
        {
            string dir = Bed.NewDir("zips");
            foreach (string app in new[] { "AppA", "AppB", "Solo" })
                Bed.Zip(Bed.BuildExe(dir, app + ".exe", "1.0.0.0", app), DateTime.Now);
            zipped = true;
        }
        // AppA and AppB share a group but get different versions, which the listing test expects
        // to paint both red.
        Bed.BuildExe(conf.DownloadPath, "AppA.exe", "1.2.3.4", "Aplicação A", "ABC;AppA");
        Bed.BuildExe(conf.DownloadPath, "AppB.exe", "1.2.3.5", "Aplicação B", "ABC;AppA");
        Bed.BuildExe(conf.DownloadPath, "Solo.exe", "2.0.0.0", "Sozinha");
        Ui.Reset();
    }

    /// <summary>
    /// Item names sorted, so the control's own order doesn't matter.
    /// </summary>
    static string[] Rows(eListView l) => l.Items.Cast<ListViewItem>().Select(i => i.Name).OrderBy(n => n).ToArray();

    /// <summary>
    /// Finds the row by file name, then returns the named column's value as text.
    /// </summary>
    static string Cell(eListView l, string file, string column) => l.getColumnValue(l.getItemIndex(file), column, false).ToString();

    [Fact]
    public void Waiting_ListsOfferedExesDeletesOthersMarksDbAppAndPaintsDifferingGroupRed()
    {
        Prepare();
        // A fixed write time gives a known FileDate column value.
        File.SetLastWriteTime(Path.Combine(conf.DownloadPath, "AppA.exe"), new DateTime(2024, 5, 6, 7, 8, 0));
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            eListView l = Ui.Get<eListView>(f, "eLvwDownloadedFiles");
            Assert.Equal(new[] { "AppA.exe", "AppB.exe", "Solo.exe" }, Rows(l));
            Assert.Equal(new[] { "", "AppA.exe", "AppA.exe" }, l.Items.Cast<ListViewItem>().Select(i => Cell(l, i.Name, "Parent")));
            Assert.Equal(new[] { "Aplicação A", "1.2.4", "06-05-2024 07:08", "AppA.exe" },
                new[] { "FileDesc", "FileVer", "FileDate", "AppUpdateDB" }.Select(c => Cell(l, "AppA.exe", c)));
            Assert.Equal("AppA.exe", Cell(l, "AppB.exe", "AppUpdateDB"));
            Assert.Equal("", Cell(l, "Solo.exe", "AppUpdateDB"));
            Assert.Equal(new[] { Color.Red, Color.Red }, new[] { "AppA.exe", "AppB.exe" }.Select(x => l.Items[x].BackColor));
            Assert.NotEqual(Color.Red, l.Items["Solo.exe"].BackColor);

            // An exe outside the catalog and AppB rebuilt at AppA's version: after refresh the
            // stray file is deleted from disk and no row is red.
            Bed.BuildExe(conf.DownloadPath, "Stray.exe", "1.0.0.0", "Stray");
            Bed.BuildExe(conf.DownloadPath, "AppB.exe", "1.2.3.4", "Aplicação B", "ABC;AppA");
            Ui.Click(f, "butWaitFiles_Refresh");
            Assert.False(File.Exists(Path.Combine(conf.DownloadPath, "Stray.exe")));
            Assert.Equal(3, l.Items.Count);
            Assert.DoesNotContain(l.Items.Cast<ListViewItem>(), i => i.BackColor == Color.Red);
            Assert.Empty(Ui.Messages);
        }
    }

    [Fact]
    public void MakeAvailable_CopiesCheckedWithTheirGroupAndListsOfferedOnes()
    {
        Prepare();
        // Other.exe is not in the waiting folder and must survive; the old AppA is backdated a day
        // so it is older than the waiting one.
        Bed.BuildExe(conf.BaseDir, "Other.exe", "1.0.0.0", "Other");
        Bed.BuildExe(conf.BaseDir, "AppA.exe", "1.0.0.0", "Aplicação A antiga", "ABC;AppA");
        File.SetLastWriteTime(Path.Combine(conf.BaseDir, "AppA.exe"), DateTime.Now.AddDays(-1));
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            eListView l = Ui.Get<eListView>(f, "eLvwDownloadedFiles");
            // Checking AppB also checks AppA, its group member, while Solo stays unchecked.
            l.Items["AppB.exe"].Checked = true;
            Assert.True(l.Items["AppA.exe"].Checked && !l.Items["Solo.exe"].Checked);
            Ui.Expect(Ui.Ok);
            Ui.Click(f, "butWaitFiles_Disp");

            // Only the checked group is copied, replacing the old AppA; Solo is not copied, and
            // Other.exe is kept.
            Assert.Equal(new[] { "AppA.exe", "AppB.exe", "Other.exe" }, Directory.GetFiles(conf.BaseDir, "*.exe").Select(Path.GetFileName).OrderBy(n => n));
            eListView available = Ui.Get<eListView>(f, "eLvwClientFiles");
            // The available list holds only catalog apps, so Other.exe is left out.
            Assert.Equal(new[] { "AppA.exe", "AppB.exe" }, Rows(available));
            Assert.Equal("1.2.4", Cell(available, "AppA.exe", "FileVer"));
            Assert.Equal(new[] { "Disponibilizar os aplicativos Assinalados?" }, Ui.Messages);
        }
    }

    [Fact]
    public void FolderWatchers_RefreshBothListsWhenTheFoldersChange()
    {
        Prepare();
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            // Reading Handle forces the window handle to be created before the folders change.
            Assert.NotEqual(IntPtr.Zero, f.Handle);
            File.Copy(Path.Combine(conf.DownloadPath, "Solo.exe"), Path.Combine(conf.BaseDir, "Solo.exe"));
            // Wait pumps messages until the refresh shows the copied file, failing after its
            // ten-second default.
            Assert.True(Ui.Wait(() => Ui.Get<eListView>(f, "eLvwClientFiles").Items.ContainsKey("Solo.exe")), "available list");
            File.Delete(Path.Combine(conf.DownloadPath, "Solo.exe"));
            Assert.True(Ui.Wait(() => !Ui.Get<eListView>(f, "eLvwDownloadedFiles").Items.ContainsKey("Solo.exe")), "waiting list");
        }
    }

    [Fact]
    public void Delete_OnEachTabDeletesTheSelectedOnlyAfterConfirmation()
    {
        Prepare();
        foreach (string app in new[] { "AppA.exe", "Solo.exe" })
            File.Copy(Path.Combine(conf.DownloadPath, app), Path.Combine(conf.BaseDir, app));
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            // The same cancel-then-confirm sequence runs on the waiting tab and then on the
            // available tab, each against its own folder.
            foreach (var (list, button, dir) in new[] { ("eLvwDownloadedFiles", "butWaitFiles_Delete", conf.DownloadPath), ("eLvwClientFiles", "butLocFiles_Delete", conf.BaseDir) })
            {
                eListView l = Ui.Get<eListView>(f, list);
                l.Items["Solo.exe"].Selected = true;
                Ui.Expect(Ui.Cancel);
                Ui.Click(f, button);
                Assert.True(File.Exists(Path.Combine(dir, "Solo.exe")));

                Ui.Expect(Ui.Ok);
                Ui.Click(f, button);
                Assert.False(File.Exists(Path.Combine(dir, "Solo.exe")));
                Assert.True(File.Exists(Path.Combine(dir, "AppA.exe")));
                Assert.DoesNotContain("Solo.exe", Rows(l));
            }
            // Two confirmations per tab, one cancelled and one accepted.
            Assert.Equal(4, Ui.Messages.Count);
        }
    }

    [Fact]
    public void ServerUpdate_DownloadsSetupStopsServiceRunsItAndCloses()
    {
        Prepare();
        // The setup executable is placed in the web root for the update button to download.
        Bed.BuildExe(Bed.WebRoot, "SetupJalridorActualizacoesServer.exe", "1.0.0.0", "Setup");
        ServiceController service = new ServiceController { ServiceName = "JALRIDORActualizacoesServer" };
        service.Start();
        string setup = Path.Combine(conf.BaseDir, "ServerUpdate", "SetupJalridorActualizacoesServer.exe");

        // Not in a using block, because the confirmed update disposes the form itself.
        frmActualizacoesSCM f = new frmActualizacoesSCM();
        // Cancelling still downloads the setup but leaves the service running and the form open.
        Ui.Expect(Ui.Cancel);
        Ui.Click(f, "butServerUpdate");
        Assert.True(File.Exists(setup));
        Assert.Equal(ServiceControllerStatus.Running, service.Status);
        Assert.False(f.IsDisposed);

        Ui.Expect(Ui.Ok);
        Ui.Click(f, "butServerUpdate");
        // Each of the two clicks shows one box mentioning repair; the second is accepted.
        Assert.Equal(2, Ui.Messages.Count(m => m.Contains("reparar")));
        Assert.Equal(ServiceControllerStatus.Stopped, service.Status);
        // The setup's args file appears only once it has run, after the service was stopped.
        Assert.True(Ui.Wait(() => File.Exists(setup + ".args")), "the setup did not run");
        Assert.True(f.IsDisposed);
    }
}
