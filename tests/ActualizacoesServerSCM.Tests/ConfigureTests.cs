/*
 * Tests drive frmConfigura, frmConfiguraIns, frmAgenda and frmActualizacoesSCM through their named
 * controls, using the SQL server and web site that Bed starts. They also check MainMod's licence
 * lookup and value readers and eListView's keyed rows. Each form test first calls Bed.Configure
 * for a fresh configuration and then Ui.Reset, before any form is opened. Ins and Refused build
 * the steps given to Ui.Expect ahead of the click that opens frmConfiguraIns. Results are read
 * back through the list's rows, Ui.Messages and a new ServerConfig loaded from the saved file.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActualizacoesServerSCM;
using JALRIDORActualizacoes2Comon;
using Xunit;

/// <summary>Configuring, MainMod.GetLicID, and the library's rules the forms rest on.</summary>
public class ConfigureTests
{
    /// <summary>A step for frmConfiguraIns: types server, login and password and presses Ok.</summary>
    static Action<Form> Ins(string password, string server = null) => f =>
    {
        Ui.Type(f, "txtServer", server ?? Bed.SqlServer);
        Ui.Type(f, "txtLogin", Bed.Login);
        Ui.Type(f, "txtPassword", password);
        Ui.Click(f, "butGravar");
    };

    /// <summary>A step for frmConfiguraIns that must stay open after Ok: it notes so and cancels.</summary>
    static Action<Form> Refused(Action<Form> step, bool[] stayed) => f =>
    {
        // The step's own Ok comes first, so f.Visible afterwards shows whether the form refused to
        // close; the one-element array carries that back to the test, and the cancel then closes
        // the form.
        step(f);
        stayed[0] = f.Visible;
        Ui.Click(f, "butCancelar");
    };

    static eListView Servers(frmConfigura f) => Ui.Get<eListView>(f, "eLvwServers");

    /// <summary>
    /// Reads each row's value for the column, in list order; an empty list gives an empty array.
    /// </summary>
    static string[] Rows(eListView l, string column) =>
        Enumerable.Range(0, l.Items.Count).Select(i => l.getColumnValue(i, column, true).ToString()).ToArray();

    /// <summary>Licence ids LIC1, LIC2 in EuroUpdates, and G-x in each database Verba x.</summary>
    static void Licences(params string[] verba)
    {
        // Licenca in EuroUpdates is dropped and rebuilt each call, but each Verba table is created
        // without a guard, so every VerbaX file must not exist yet; the GetLicID test deletes
        // VerbaA and VerbaB afterwards for this reason.
        Bed.Sql("EuroUpdates", "Drop Table If Exists Licenca; Create Table Licenca(LicID, Licenca); Insert Into Licenca Values ('LIC1', ''), ('LIC2', '')");
        foreach (string v in verba)
            Bed.Sql("Verba" + v, $"Create Table Licenca(LicGUID, Licenca); Insert Into Licenca Values ('G-{v}', '')");
    }

    [Fact]
    public void Configure_ServersNeedAWorkingLoginAreChangedDeletedSavedEncryptedAndShownAgain()
    {
        Bed.Configure();
        Ui.Reset();
        // The same port under another host name, so the list can hold two distinct server rows.
        string other = "localhost," + Bed.SqlPort;
        bool[] stayed = { false };
        using (frmConfigura f = new frmConfigura())
        {
            f.Show();
            // A wrong password must leave the dialog open, add no row and produce exactly one
            // message with the connection-failure prefix.
            Ui.Expect(Refused(Ins("errada"), stayed));
            Ui.Click(f, "butAdicionar");
            Assert.True(stayed[0]);
            Assert.StartsWith("Não foi possível estabelecer uma ligação", Assert.Single(Ui.Messages));
            Assert.Empty(Servers(f).Items);

            Ui.Expect(Ins(Bed.Password));
            Ui.Click(f, "butAdicionar");
            Ui.Expect(Ins(Bed.Password, other));
            Ui.Click(f, "butAdicionar");
            Assert.Equal(new[] { Bed.SqlServer, other }, Rows(Servers(f), "Server"));

            // Deleting the first row leaves only the row for other.
            Servers(f).Items[0].Selected = true;
            Ui.Expect(Ui.Ok);
            Ui.Click(f, "butEliminar");
            Assert.Equal(new[] { other }, Rows(Servers(f), "Server"));

            string shown = null;
            Servers(f).Items[0].Selected = true;
            // Captures the password box as the edit dialog opens it, showing the stored password
            // comes back in plain text, then resubmits it.
            Ui.Expect(ins => { shown = Ui.Get<TextBox>(ins, "txtPassword").Text; Ins(Bed.Password)(ins); });
            Ui.Click(f, "butAlterar");
            Assert.Equal(Bed.Password, shown);
            Ui.Click(f, "butGravar");
            Assert.True(f.IsDisposed);
        }
        // A second form loads the saved configuration; only one server remains after the deletion.
        using (frmConfigura f = new frmConfigura())
            Assert.Equal(new[] { Bed.SqlServer, Bed.Login }, new[] { Rows(Servers(f), "Server")[0], Rows(Servers(f), "Login")[0] });
        // The password must not appear in the saved file, yet ServerConfig reads it back; Database
        // is never typed, but is saved as EuroUpdates.
        Assert.DoesNotContain(Bed.Password, File.ReadAllText(ServerConfig.ConfigFile));
        ConfigServer saved = Assert.Single(new ServerConfig().Servers);
        Assert.Equal(new[] { Bed.Password, "EuroUpdates" }, new[] { saved.Password, saved.Database });
    }

    [Fact]
    public void Configure_OwnChecksCatchAnEmptyServerAndAMissingBaseFolder()
    {
        string baseDir = Bed.Configure().BaseDir;
        Ui.Reset();
        bool[] stayed = { false };
        using (frmConfigura f = new frmConfigura())
        {
            f.Show();
            Ui.Expect(Refused(Ins(Bed.Password, " "), stayed));
            Ui.Click(f, "butAdicionar");
            Assert.True(stayed[0]);
            Assert.Empty(Servers(f).Items);

            // A base folder that does not exist makes Gravar refuse, so the form stays undisposed.
            Ui.Type(f, "txtPathBase", Path.Combine(Bed.Root, "nao-existe"));
            Ui.Click(f, "butGravar");
            Assert.False(f.IsDisposed);
        }
        // Both refusals give their messages in this order, and the saved base folder is unchanged
        // because nothing was written.
        Assert.Equal(new[] { "Tem que indicar o SQL Server!", "A Localização de trabalho é inválida!" }, Ui.Messages);
        Assert.Equal(baseDir, new ServerConfig().BaseDir);
    }

    [Fact]
    public void Configure_AndAgendaSayWhyAndCloseWhenTheConfigurationCannotBeRead()
    {
        Bed.Configure();
        // An unfinished document that the configuration cannot be read from; both forms must then
        // return Cancel.
        File.WriteAllText(ServerConfig.ConfigFile, "<ServerConfig>");
        Ui.Reset();
        try
        {
            using (frmConfigura f = new frmConfigura())
                Assert.Equal(DialogResult.Cancel, f.ShowDialog());
            using (frmAgenda f = new frmAgenda("App1.exe", "Aplicação Um"))
                Assert.Equal(DialogResult.Cancel, f.ShowDialog());
        }
        finally { File.Delete(ServerConfig.ConfigFile); }
        // One read-error message per form, two in all.
        Assert.Equal(2, Ui.Messages.Count(m => m.StartsWith("Ocorreu um erro ao ler as configurações:")));
    }

    [Fact]
    public void Configure_SuporteButtonClearsTheLastSupportUpdateOnGravar()
    {
        ServerConfig conf = Bed.Configure();
        // A saved support date makes the support button visible; clicking it hides the button, and
        // Gravar saves the date as empty.
        conf.LastSuporteUpdate = "2026-01-02 10:00";
        conf.SaveConfig();
        Ui.Reset();
        using (frmConfigura f = new frmConfigura())
        {
            f.Show();
            Button suporte = Ui.Get<Button>(f, "butLastUpdateSuporte");
            Assert.True(suporte.Visible);
            Ui.Expect(Ui.Ok);
            Ui.Click(f, "butLastUpdateSuporte");
            Assert.False(suporte.Visible);
            Ui.Click(f, "butGravar");
        }
        Assert.Equal("", new ServerConfig().LastSuporteUpdate);
    }

    [Fact]
    public void Configure_FromTheMainWindowTheListsFollowTheNewServer()
    {
        Licences();
        string site = Bed.NewDir("site");
        File.WriteAllText(Path.Combine(site, "AppCfg.exe"), "x");
        Bed.Zip(Path.Combine(site, "AppCfg.exe"), new DateTime(2026, 1, 2));
        Bed.Catalog("1.0.0.0", new Bed.App { File = "AppCfg.exe", Desc = "Aplicação" });
        Bed.Configure();
        Ui.Reset();
        try
        {
            using (frmActualizacoesSCM f = new frmActualizacoesSCM())
            {
                eListView list = Ui.Get<eListView>(f, "eLvwListaServer");
                // The configuration has no server yet, so nothing is listed.
                Assert.Empty(list.Items);
                // The steps follow the order the windows open: frmConfigura first, then the
                // frmConfiguraIns that its Add button opens.
                Ui.Expect(cfg => { Ui.Click(cfg, "butAdicionar"); Ui.Click(cfg, "butGravar"); }, Ins(Bed.Password));
                Ui.Click(f, "butConfigura");
                // Once a server is saved, the main list is reloaded from the catalog.
                Assert.Equal(new[] { "AppCfg.exe" }, Rows(list, "FileName"));
            }
        }
        finally { Bed.Catalog("1.0.0.0"); }
    }

    [Fact]
    public void GetLicID_ReadsTheDatabaseTheVerbaDatabasesOrBothAndAWrongPasswordFails()
    {
        // The Verba databases are created B then A, yet the results expected read G-A before G-B.
        Licences("B", "A");
        ConfigServer s = Bed.Server();
        try
        {
            // The flags select the sources: (true, false) reads only the named database, (false,
            // true) only the Verba databases, and the defaults read both, the named database
            // first.
            Assert.Equal(new[] { "LIC1", "LIC2" }, MainMod.GetLicID(s.Server, s.Login, s.Password, s.Database, true, false));
            Assert.Equal(new[] { "G-A", "G-B" }, MainMod.GetLicID(s.Server, s.Login, s.Password, "master", false, true));
            Assert.Equal(new[] { "LIC1", "LIC2", "G-A", "G-B" }, MainMod.GetLicID(s.Server, s.Login, s.Password, s.Database));
            // A wrong password surfaces as SqlException rather than an empty result.
            Assert.Throws<SqlException>(() => MainMod.GetLicID(s.Server, s.Login, "errada", s.Database));
        }
        finally { Array.ForEach(new[] { "A", "B" }, v => File.Delete(Path.Combine(Bed.SqlData, $"Verba{v}.db"))); }
    }

    [Fact]
    public void ListView_KeyedRowsCaseBlindColumnsDateOrderAndMissingKey()
    {
        Bed.Configure();
        Ui.Reset();
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            eListView l = Ui.Get<eListView>(f, "eLvwClientFiles");
            _ = l.Handle; // Mono reports a selection only once the list has its window
            // Shown as 02-01-2020 and 01-02-2020: by text a.exe would come first.
            foreach (var (file, date) in new[] { ("b.exe", new DateTime(2020, 1, 2)), ("a.exe", new DateTime(2020, 2, 1)) })
            {
                // Rows are keyed by file name, so ContainsKey and Items[key] find them.
                l.AddNewItem(file);
                l.setColumnValue(file, "FileName", file);
                l.setColumnValue(file, "FileDate", date);
            }
            Assert.True(l.Items.ContainsKey("a.exe"));
            // "Filename" differs in case from the column FileName and still matches.
            Assert.Equal("a.exe", l.getColumnValue(l.Items["a.exe"].Index, "Filename", true));
            l.OrderByField("FileDate", System.Windows.Forms.SortOrder.Ascending);
            // Sorting goes by the date values: b.exe (2 January) comes before a.exe (1 February).
            Assert.Equal(new[] { "b.exe", "a.exe" }, Rows(l, "FileName"));

            l.setSelectedItem("a.exe");
            // Selecting a key that is absent leaves a.exe as the selection.
            l.setSelectedItem("c.exe");
            Assert.Equal("a.exe", l.getColumnValue("FileName", true));
        }
    }

    [Fact]
    public void MainMod_drintAndDrdatetimeReadTheValuesTheProgramHandsThem()
    {
        // drint accepts a long, numeric strings and padded digits (" 12 " gives 12); DBNull, null,
        // empty or non-numeric text gives 0.
        Assert.Equal(new[] { 5, 8090, 12, 0, 0, 0, 0 }, new object[] { 5L, "8090", " 12 ", DBNull.Value, null, "", "porta" }.Select(MainMod.drint));

        DateTime d = new DateTime(2026, 3, 4, 9, 30, 0);
        // drdatetime passes a DateTime through and parses ISO text, keeping fractions (".12" adds
        // 120 ms); DBNull, null and unparsable text give DateTime.MinValue.
        Assert.Equal(new[] { d, d, d.AddMilliseconds(120), DateTime.MinValue, DateTime.MinValue, DateTime.MinValue },
            new object[] { d, "2026-03-04T09:30", d.AddMilliseconds(120).ToString("yyyy-MM-ddTHH:mm:ss.ff"), DBNull.Value, null, "amanhã" }.Select(MainMod.drdatetime));
    }
}
