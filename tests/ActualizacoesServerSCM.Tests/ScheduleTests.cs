/*
 * Covers scheduling database updates for an application and running the Agenda rows that are due.
 * Prepare seeds a licence and a configured server. Agenda and Insert read and write the Agenda
 * table directly through SQLite. The forms frmActualizacoesSCM, frmAgenda and frmAgendaIns are
 * driven through Ui, whose queued Ui.Expect steps answer nested dialogs in the order they open.
 * Passwords are stored encrypted with MainMod.benc, so expected rows are compared against Enc.
 * Whether the service was restarted is read from the last-write time of a state file that
 * StartService backdates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using ActualizacoesServerSCM;
using JALRIDORActualizacoes2Comon;
using Xunit;

/// <summary>Scheduling a database update (frmAgenda, frmAgendaIns) and running the due ones (tmrActDB).</summary>
public class ScheduleTests
{
    /// <summary>
    /// Encrypted form of the test password as stored in rows; both inserted rows and rows written
    /// by the forms are compared against it.
    /// </summary>
    static readonly string Enc = MainMod.BlowfishEncrypt(Bed.Password, MainMod.benc);

    /// <summary>A licence server with LIC1, and App1.exe (its own database-update application) and
    /// WSuporte.exe in the waiting folder and in the web catalog.</summary>
    static ServerConfig Prepare()
    {
        // Empties and refills the licence table so each test sees exactly one licence, LIC1.
        Bed.Sql("EuroUpdates", "Create Table If Not Exists Licenca(LicID, Licenca); Delete From Licenca; Insert Into Licenca Values ('LIC1', 'L')");
        ServerConfig conf = Bed.Configure(Bed.Server());
        Bed.Zip(Bed.BuildExe(conf.DownloadPath, "App1.exe", "1.2.0.0", "Aplicação Um", "ABC;App1"), DateTime.Now);
        Bed.Zip(Bed.BuildExe(conf.DownloadPath, "WSuporte.exe", "2.1.0.0", "Suporte"), DateTime.Now);
        Bed.Catalog("1.0.0.0", new Bed.App { File = "App1.exe", Desc = "Aplicação Um" }, new Bed.App { File = "WSuporte.exe", Desc = "Suporte" });
        return conf;
    }

    /// <summary>Runs SQL on the Agenda and returns its rows as "Server|Login|Password|DateExec|AppCall|Enabled|Completed".</summary>
    static List<string> Agenda(string sql = "")
    {
        List<string> rows = new List<string>();
        using (SQLiteConnection c = new SQLiteConnection(new ServerConfig().ConnectionString))
        {
            c.Open();
            // With the default empty sql only the select runs, so Agenda() is a plain read;
            // ordering by Server keeps comparisons independent of insert order.
            if (sql.Length > 0) new SQLiteCommand(sql, c).ExecuteNonQuery();
            SQLiteDataReader r = new SQLiteCommand("Select Server, Login, Password, DateExec, AppCall, Enabled, Completed From Agenda Order By Server", c).ExecuteReader();
            while (r.Read()) rows.Add(string.Join("|", r[0], r[1], r[2], r[3], r[4], r[5], r[6]));
        }
        return rows;
    }

    /// <summary>
    /// Builds one insert with Login fixed to sa and Completed 0; values are spliced in as text, so
    /// arguments must not contain quotes. Results can be concatenated into one batch because each
    /// ends with a semicolon.
    /// </summary>
    static string Insert(string server, string password, string date, string app, int enabled) =>
        $"Insert Into Agenda (Server, Login, Password, DateExec, AppCall, Enabled, Completed) Values ('{server}', 'sa', '{password}', '{date}', '{app}', {enabled}, 0);";

    static readonly ServiceController Service = new ServiceController { ServiceName = "JALRIDORActualizacoesServer" };
    /// <summary>
    /// The state file's write time reveals whether the service was stopped and started between two
    /// points in a test.
    /// </summary>
    static readonly string ServiceState = Path.Combine(Path.GetTempPath(), Service.ServiceName + ".service-state");
    static readonly DateTime Stamp = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>Starts the service stand-in and dates its state file back: a stop and start writes it anew.</summary>
    static void StartService()
    {
        Service.Start();
        File.SetLastWriteTimeUtc(ServiceState, Stamp);
    }

    /// <summary>
    /// Expected Agenda row for App1.exe with the test login and the encrypted password, in the
    /// column order Agenda returns.
    /// </summary>
    static string Row(string server, string date, int enabled, int completed) =>
        $"{server}|{Bed.Login}|{Enc}|{date}|App1.exe|{enabled}|{completed}";

    /// <summary>
    /// Returns a dialog step that fills the server form and saves it; used as the answer to the
    /// insert dialog opened from the agenda.
    /// </summary>
    static Action<Form> AddServer(string server, string password) => ins =>
    {
        Ui.Type(ins, "txtServer", server);
        Ui.Type(ins, "txtLogin", Bed.Login);
        Ui.Type(ins, "txtPassword", password);
        Ui.Click(ins, "butGravar");
    };

    [Fact]
    public void Schedule_RefusedUntilSupportUpdatedThenWritesOneRowPerServer()
    {
        ServerConfig conf = Prepare();
        // hora is captured inside the agenda step and checked only after the form closes.
        string day = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"), hora = null;
        Ui.Reset();
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            f.Show();   // the list selects only once shown, on its own tab
            Ui.Get<TabControl>(f, "tabMain").SelectedTab = Ui.Get<TabPage>(f, "tabAguarda");
            Ui.Get<eListView>(f, "eLvwDownloadedFiles").setSelectedItem("App1.exe");
            // The first click is refused with a message about updating the support application;
            // cancelling it leaves LastSuporteUpdate empty.
            Ui.Expect(Ui.Cancel);
            Ui.Click(f, "butWaitFiles_UpdateDB");
            Assert.Contains("tem que atualizar o suporte", Assert.Single(Ui.Messages));
            Assert.Equal("", new ServerConfig().LastSuporteUpdate);

            // Three modals in order: the confirmation box (answered Ok), the agenda (the step
            // below), and the insert dialog its add-server button opens (AddServer).
            Ui.Expect(Ui.Ok, agenda =>
            {
                Ui.Click(agenda, "butAddServer");
                // Saving with an empty time raises the third message; no step is left for it, so
                // the timer answers OK and the agenda stays open.
                Ui.Type(agenda, "txtHora", "");
                Ui.Click(agenda, "butGravar");
                Ui.Type(agenda, "txtHora", "9");
                // Validating a bare hour pads it, so 9 becomes 09:00.
                Ui.Call(agenda, "txtHora_Validating", null, new CancelEventArgs());
                hora = Ui.Get<TextBox>(agenda, "txtHora").Text;
                Ui.Get<MonthCalendar>(agenda, "calDiaAct").SelectionStart = DateTime.Today.AddDays(1);
                Ui.Click(agenda, "butGravar");
            }, AddServer("localhost," + Bed.SqlPort, Bed.Password));
            Ui.Click(f, "butWaitFiles_UpdateDB");
        }
        // Accepting the update records the support exe's write time, formatted by
        // MainMod.DateTimeToString, as LastSuporteUpdate.
        Assert.Equal(MainMod.DateTimeToString(File.GetLastWriteTime(Path.Combine(conf.DownloadPath, "WSuporte.exe"))), new ServerConfig().LastSuporteUpdate);
        Assert.Equal("Não indicou a hora para a atualização!", Ui.Messages[2]);
        Assert.Equal("09:00", hora);
        // One row per listed server, both due tomorrow at 09:00: the configured SQL server
        // unchecked (Enabled 0) and the added local server checked (Enabled 1).
        Assert.Equal(new[] { Row(Bed.SqlServer, day + "T09:00", 0, 0), Row("localhost," + Bed.SqlPort, day + "T09:00", 1, 0) }, Agenda());
    }

    [Fact]
    public void RunDue_StopsServiceRunsTheAvailableAppAndMarksCompleted()
    {
        ServerConfig conf = Prepare();
        // An hour in the past makes this row due when the tick runs.
        string due = DateTime.Now.AddHours(-1).ToString("yyyy-MM-ddTHH:mm");
        Agenda(Insert(Bed.SqlServer, Enc, due, "App1.exe", 1));
        // Puts an empty images archive named for id ABC in the waiting folder for the ACT_IMG run
        // checked below.
        File.WriteAllText(Path.Combine(conf.DownloadPath, "imagensoficiaisABC2026_01_01.zip"), "");
        StartService();
        Ui.Reset();
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
            Ui.Call(f, "tmrActDB_Tick");

        Assert.Empty(Ui.Messages);
        Assert.True(File.Exists(Path.Combine(conf.BaseDir, "App1.exe")));
        // The args file beside the temp copy shows the database run was given ACT_DB, the server,
        // 0, the login and the decrypted password, joined by <@>.
        Assert.Equal($"<@>ACT_DB<@>{Bed.SqlServer}<@>0<@>sa<@>{Bed.Password}<@>", File.ReadAllText(Path.Combine(conf.DownloadPath, "temp", "App1.exe.args")));
        // App1's id ABC has three letters: its official images are loaded too, from the waiting folder.
        Assert.Equal($"<@>ACT_IMG<@>{Bed.SqlServer}<@>0<@>sa<@>{Bed.Password}<@>", File.ReadAllText(Path.Combine(conf.DownloadPath, "App1.exe.args")));
        // Only Completed changes, from 0 to 1; every other column is kept.
        Assert.Equal(new[] { Row(Bed.SqlServer, due, 1, 1) }, Agenda());
        Assert.Equal(ServiceControllerStatus.Running, Service.Status);
        Assert.NotEqual(Stamp, File.GetLastWriteTimeUtc(ServiceState));   // stopped and started again
    }

    [Fact]
    public void Agenda_ShowsTheAppsStoredServersAltersThroughTestConnectionAndDeletes()
    {
        Bed.Configure(Bed.Server());
        // Two days ahead keeps every row in the future, so nothing is due.
        string day = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"), local = "localhost," + Bed.SqlPort;
        // Three rows: App1.exe on the configured server (enabled), App1.exe on the local server
        // (disabled, old password), and a row for another application that the agenda must neither
        // show nor change.
        Agenda(Insert(Bed.SqlServer, Enc, day + "T10:30", "App1.exe", 1) + Insert(local, MainMod.BlowfishEncrypt("velha", MainMod.benc), day + "T10:30", "App1.exe", 0)
            + Insert("z", Enc, day + "T08:00", "Outra.exe", 1));
        string shown = null, shownPwd = null;
        bool stays = false;
        Exception again = null;
        Ui.Reset();
        // The agenda step comes first; the second step answers the insert dialog opened by the
        // alter button.
        Ui.Expect(agenda =>
        {
            eListView list = Ui.Get<eListView>(agenda, "eLvwServers");
            // Records each server row's name and check state plus the time and date the agenda
            // loaded from the stored rows.
            shown = string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.Name + "=" + i.Checked))
                + " " + Ui.Get<TextBox>(agenda, "txtHora").Text + " " + Ui.Get<MonthCalendar>(agenda, "calDiaAct").SelectionStart.ToString("yyyy-MM-dd");
            list.setSelectedItem(local);
            Ui.Click(agenda, "butAltServer");
            list.setSelectedItem(Bed.SqlServer);
            Ui.Click(agenda, "butDelServer");
            // Deleting again with nothing selected must not throw and shows no message, which the
            // count of two messages confirms.
            again = Record.Exception(() => Ui.Click(agenda, "butDelServer"));   // none is selected now
            Ui.Click(agenda, "butGravar");
        }, ins =>
        {
            // The alter dialog shows the stored password decrypted.
            shownPwd = Ui.Get<TextBox>(ins, "txtPassword").Text;
            // With the old password the connection test fails, so the dialog stays open; typing
            // the right password then saves.
            Ui.Click(ins, "butGravar");
            stays = ins.Visible;
            Ui.Type(ins, "txtPassword", Bed.Password);
            Ui.Click(ins, "butGravar");
        });
        using (frmAgenda f = new frmAgenda("App1.exe", "Aplicação Um"))
            Assert.Equal(DialogResult.OK, f.ShowDialog());

        // The configured server is shown lowercased and checked, the local one unchecked, at the
        // time and date of the stored rows.
        Assert.Equal($"{Bed.SqlServer.ToLower()}=True,{local}=False 10:30 {day}", shown);
        Assert.Equal("velha", shownPwd);
        Assert.True(stays);
        Assert.StartsWith("Não foi possível estabelecer uma ligação ao servidor indicado!", Ui.Messages[0]);
        Assert.Equal("Eliminar o Servidor Selecionado?", Ui.Messages[1]);
        Assert.Null(again);
        Assert.Equal(2, Ui.Messages.Count);
        // The configured server's row is gone, the local row now holds the encrypted correct
        // password, and the Outra.exe row is untouched.
        Assert.Equal(new[] { Row(local, day + "T10:30", 0, 0), $"z|sa|{Enc}|{day}T08:00|Outra.exe|1|0" }, Agenda());
    }

    [Fact]
    public void Agenda_TimeBoxPadsOrClearsAndPastTimeNeedsConfirmation()
    {
        Bed.Configure(Bed.Server());
        Ui.Reset();
        using (frmAgenda f = new frmAgenda("App1.exe", "Aplicação Um"))
        {
            // Types the text, runs the validation handler and returns the resulting text, adding "
            // cancel" when validation rejected it.
            string Validate(string typed)
            {
                Ui.Type(f, "txtHora", typed);
                CancelEventArgs e = new CancelEventArgs();
                Ui.Call(f, "txtHora_Validating", null, e);
                return Ui.Get<TextBox>(f, "txtHora").Text + (e.Cancel ? " cancel" : "");
            }
            // 0930 becomes 09:30; x is cleared to empty and the validation cancelled.
            Assert.Equal(new[] { "09:30", " cancel" }, new[] { Validate("0930"), Validate("x") });

            Ui.Get<eListView>(f, "eLvwServers").Items[0].Checked = true;
            // With 00:00 the chosen time is already past, so saving asks to confirm an immediate
            // start; cancelling writes no row.
            Validate("00:00");
            Ui.Expect(Ui.Cancel);
            Ui.Click(f, "butGravar");
            Assert.Equal("A atualização começará imediatamente.\r\nConfirma?", Assert.Single(Ui.Messages));
            Assert.Empty(Agenda());
        }
    }

    [Fact]
    public void RunDue_LeavesFutureAndDisabledRowsAndTheServiceAlone()
    {
        ServerConfig conf = Prepare();
        // An enabled row an hour ahead and a disabled row an hour back: neither qualifies to run.
        string past = DateTime.Now.AddHours(-1).ToString("yyyy-MM-ddTHH:mm"), future = DateTime.Now.AddHours(1).ToString("yyyy-MM-ddTHH:mm");
        List<string> rows = Agenda(Insert(Bed.SqlServer, Enc, future, "App1.exe", 1) + Insert("z", Enc, past, "App1.exe", 0));
        StartService();
        Ui.Reset();
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
            Ui.Call(f, "tmrActDB_Tick");

        Assert.Equal(rows, Agenda());
        // The unchanged stamp shows the service was not restarted; no copy was made and no temp
        // folder created either.
        Assert.Equal(Stamp, File.GetLastWriteTimeUtc(ServiceState));
        Assert.False(File.Exists(Path.Combine(conf.BaseDir, "App1.exe")));
        Assert.False(Directory.Exists(Path.Combine(conf.DownloadPath, "temp")));
    }
}
