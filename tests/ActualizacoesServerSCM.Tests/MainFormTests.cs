/*
 * Exercises the main window frmActualizacoesSCM from construction to close. Each test prepares the
 * environment with Bed helpers, clears recorded messages with Ui.Reset, constructs the form, and
 * then inspects private controls or calls private handlers by reflection through Ui. The settings
 * class is reached by reflection. Its Default instance holds the live values, while a fresh
 * instance reloads only what was saved. Message boxes raised during construction are answered by
 * Ui's timer, and their texts are checked afterwards in Ui.Messages.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;
using ActualizacoesServerSCM;
using Xunit;

/// <summary>Start, service control and close: the main window as Program.Main opens it.</summary>
public class MainFormTests
{
    /// <summary>
    /// Gets the shared Default settings object by reflection, so values written here are the ones
    /// the form sees when it is constructed.
    /// </summary>
    static SettingsBase Settings() => (SettingsBase)typeof(frmActualizacoesSCM).Assembly
        .GetType("ActualizacoesServerSCM.Properties.Settings").GetProperty("Default").GetValue(null);

    /// <summary>
    /// The true argument lets Activator use the non-public constructor; a fresh instance loads
    /// persisted values, so it shows only what Save stored, not in-memory changes on Default.
    /// </summary>
    static SettingsBase SavedSettings() => (SettingsBase)Activator.CreateInstance(typeof(frmActualizacoesSCM).Assembly
        .GetType("ActualizacoesServerSCM.Properties.Settings"), true);

    [Fact]
    public void Start_TitleCarriesVersionAndWindowPlaceComesFromSettings()
    {
        Bed.Configure();
        Bed.Catalog("1.0.0.0");
        Ui.Reset();
        SettingsBase s = Settings();
        s["Top"] = 40; s["Left"] = 50; s["Height"] = 520; s["Width"] = 760;
        s.Save();

        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            Assert.Equal("Atualizações de Aplicações JALRIDOR (v1.0.0.0)", f.Text);
            // Rectangle takes x, y, width, height, so Left 50, Top 40, Width 760 and Height 520
            // become (50, 40, 760, 520).
            Assert.Equal(new Rectangle(50, 40, 760, 520), f.Bounds);
            Assert.Empty(Ui.Messages);
            Assert.NotEqual(Color.Salmon, Ui.Get<ToolStripButton>(f, "butServerUpdate").BackColor);
        }
    }

    [Fact]
    public void Start_NewerServiceVersionTurnsButtonSalmonAndAsks()
    {
        Bed.Configure();
        // A catalog version above the running one makes the form flag the update button at start
        // and ask once; the answer is Cancel so nothing runs.
        Bed.Catalog("9.0.0.0");
        Ui.Reset();
        Ui.Expect(Ui.Cancel);
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            Assert.Equal(Color.Salmon, Ui.Get<ToolStripButton>(f, "butServerUpdate").BackColor);
            Assert.Contains("nova versão do serviço", Assert.Single(Ui.Messages));
        }
        // Restores the ordinary catalog version so later tests don't start with the newer-version
        // prompt.
        Bed.Catalog("1.0.0.0");
    }

    [Fact]
    public void Start_WithoutConfigurationSaysSoAndOpens()
    {
        // Without the server configuration file the constructor reports it in a message box, yet
        // the form still opens with its three tabs.
        System.IO.File.Delete(JALRIDORActualizacoes2Comon.ServerConfig.ConfigFile);
        Ui.Reset();
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            Assert.Contains("Não existe configuração do directório das actualizações!", Ui.Messages);
            Assert.Equal(3, Ui.Get<TabControl>(f, "tabMain").TabCount);
        }
    }

    [Fact]
    public void ServiceControl_ButtonsFollowTheServiceAndStartStopIt()
    {
        Bed.Configure();
        Ui.Reset();
        ServiceController service = new ServiceController { ServiceName = "JALRIDORActualizacoesServer" };
        // Stopping first gives a known state; the tick handler is called directly instead of
        // waiting for the timer to fire.
        service.Stop();
        using (frmActualizacoesSCM f = new frmActualizacoesSCM())
        {
            ToolStripButton start = Ui.Get<ToolStripButton>(f, "butStart"), stop = Ui.Get<ToolStripButton>(f, "butStop");
            Ui.Call(f, "tmrService_Tick");
            Assert.True(start.Enabled);
            Assert.False(stop.Enabled);

            Ui.Click(f, "butStart");
            Assert.Equal(ServiceControllerStatus.Running, service.Status);
            Ui.Call(f, "tmrService_Tick");
            Assert.False(start.Enabled);
            Assert.True(stop.Enabled);

            Ui.Click(f, "butStop");
            Assert.Equal(ServiceControllerStatus.Stopped, service.Status);
        }
    }

    [Fact]
    public void Close_SavesWindowPlaceAndSize()
    {
        Bed.Configure();
        Ui.Reset();
        frmActualizacoesSCM f = new frmActualizacoesSCM();
        f.Bounds = new Rectangle(70, 60, 800, 600);
        Ui.Click(f, "butClose");
        Assert.True(f.IsDisposed);

        SettingsBase saved = SavedSettings();
        // Bounds (70, 60, 800, 600) mean Left 70, Top 60, so the saved order Top, Left, Height,
        // Width reads 60, 70, 600, 800.
        Assert.Equal(new[] { 60, 70, 600, 800 }, new[] { (int)saved["Top"], (int)saved["Left"], (int)saved["Height"], (int)saved["Width"] });
    }
}
