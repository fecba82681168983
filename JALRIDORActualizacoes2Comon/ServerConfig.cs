/*
 * Loads and saves the update server's settings as an XML file in the program folder. The
 * constructor reads that file when it exists, otherwise keeping the defaults. It then opens the
 * SQLite schedule database beside it, which creates the file if absent, and creates the Agenda
 * table if missing. SaveConfig writes every setting and server back with each password still in
 * its encrypted form, so a load followed by a save keeps the stored values.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Xml.Linq;

namespace JALRIDORActualizacoes2Comon
{
    /// <summary>
    /// A configuração do servidor de actualizações, guardada num ficheiro XML ao lado do programa,
    /// e a base de dados SQLite da agenda das actualizações de bases de dados.
    /// </summary>
    public class ServerConfig
    {
        public static readonly string ConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerConfig.xml");
        public static readonly string AgendaFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Agenda.db");

        public string HostName { get; set; } = Environment.MachineName;
        /// <summary>
        /// This is the port used while there is no configuration file.
        /// </summary>
        public int ListenPort { get; set; } = 8090;
        public string BaseDir { get; set; } = "";
        public string DownloadURL { get; set; } = "";
        public string LastSuporteUpdate { get; set; } = "";
        public List<ConfigServer> Servers { get; } = new List<ConfigServer>();

        public ServerConfig()
        {
            if (File.Exists(ConfigFile))
            {
                XElement root = XDocument.Load(ConfigFile).Root;
                // If HostName is missing from the file it keeps the machine name. The other text
                // settings fall back to empty strings.
                HostName = (string)root.Element("HostName") ?? HostName;
                // Unlike the other elements, ListenPort has no fallback: drint turns a missing or
                // non-numeric value into 0.
                ListenPort = MainMod.drint((string)root.Element("ListenPort"));
                BaseDir = (string)root.Element("BaseDir") ?? "";
                DownloadURL = (string)root.Element("DownloadURL") ?? "";
                LastSuporteUpdate = (string)root.Element("LastSuporteUpdate") ?? "";
                foreach (XElement s in root.Elements("Servers").Elements("Server"))
                {
                    // The Password attribute already holds the encrypted text, so it goes into
                    // EncriptedPassword unchanged. A missing attribute gives null for that
                    // property.
                    Servers.Add(new ConfigServer((string)s.Attribute("Server"), (string)s.Attribute("Login"), (string)s.Attribute("Password"), (string)s.Attribute("Database")));
                }
            }

            using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                // The table is created only when absent, so every start can run this against an
                // existing database without touching its rows.
                SQLiteCommand cmd = new SQLiteCommand("Create Table If Not Exists Agenda (NumRegisto Integer Primary Key Autoincrement, Server Text, Login Text, Password Text, DateExec Text, AppCall Text, Enabled Integer, Completed Integer, LastImagensOficiais Text, LastIRS Text)", conn);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>A pasta das versões a aguardar entrada; vazia enquanto não há BaseDir.</summary>
        public string DownloadPath
        {
            get
            {
                // A blank BaseDir returns an empty string and creates nothing. Otherwise the
                // Download subfolder is created on every read, so callers can write to the
                // returned path at once.
                if (BaseDir.Trim().Length == 0)
                {
                    return "";
                }
                string path = Path.Combine(BaseDir, "Download");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public string ConnectionString => string.Format("Data Source={0};", AgendaFile);

        public void SaveConfig()
        {
            XElement servers = new XElement("Servers");
            foreach (ConfigServer s in Servers)
            {
                servers.Add(new XElement("Server", new XAttribute("Server", s.Server), new XAttribute("Login", s.Login),
                    new XAttribute("Password", s.EncriptedPassword), new XAttribute("Database", s.Database)));
            }
            // Overwrites the whole file, using the same element and attribute names the
            // constructor reads.
            new XDocument(new XElement("ServerConfig",
                new XElement("HostName", HostName),
                new XElement("ListenPort", ListenPort),
                new XElement("BaseDir", BaseDir),
                new XElement("DownloadURL", DownloadURL),
                new XElement("LastSuporteUpdate", LastSuporteUpdate),
                servers)).Save(ConfigFile);
        }
    }
}
