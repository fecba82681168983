/*
 * Shows the server's configuration in an editable window and writes it back on save. The
 * constructor copies a ServerConfig into the text boxes and into rows of an eListView, one row per
 * license server. The Add and Alter buttons edit rows through a modal frmConfiguraIns, and Delete
 * removes a row; none of these touch config. Only the save handler moves the edits back: it checks
 * the fields in a fixed order, rebuilds config.Servers from the rows and calls SaveConfig. Cancel
 * closes without calling SaveConfig.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using JALRIDORActualizacoes2Comon;
using System.Text;

namespace ActualizacoesServerSCM
{
    public partial class frmConfigura : Form
    {
        /// <summary>
        /// Stays null when reading the configuration throws; the constructor then returns before
        /// any field is filled.
        /// </summary>
        ServerConfig config = null;
        public frmConfigura()
        {
            InitializeComponent();
            // The keys "Server", "Login", "Password" and "Database" are the names that
            // setColumnValue and getColumnValue use below, so they must match. Password and
            // Database have width 0, so they are hidden but still carried through to the save.
            eLvwServers.AppendColumn("Server", "SQL Server", 470,
             HorizontalAlignment.Left, ColumnType.eTexto, 0, "");

            eLvwServers.AppendColumn("Login", "Login", 80,
            HorizontalAlignment.Left, ColumnType.eTexto, 0, "");

            eLvwServers.AppendColumn("Password", "Password", 0,
           HorizontalAlignment.Left, ColumnType.eTexto, 0, "");


            eLvwServers.AppendColumn("Database", "Base Dados", 0,
          HorizontalAlignment.Left, ColumnType.eTexto, 0, "");
         

            try{

                config = new ServerConfig();
            }
            catch (Exception ex)
            {
                // Without its configuration the window cannot work: it says why and closes as it opens.
                MessageBox.Show(string.Format("Ocorreu um erro ao ler as configurações:\r\n{0}", ex.Message), "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                // The return skips every step below that would read the null config.
                Load += delegate { Close(); };
                return;
            }

            txtDownloadURL.Text = config.DownloadURL;
            txtPathBase.Text = config.BaseDir;
            txtPort.Text = config.ListenPort.ToString();
            txtHostName.Text = config.HostName;

            // Atualizacão do suporte das aplicações
            if (config.LastSuporteUpdate.Trim().Length > 0)
            {
                // The button shows only when a last-update value exists; an empty or blank value
                // such as "   " trims to length 0 and hides it.
                butLastUpdateSuporte.Text = String.Format("Suporte: {0}", config.LastSuporteUpdate);
                butLastUpdateSuporte.Visible = true;
            }
            else
            {
                butLastUpdateSuporte.Visible = false;
            }

            // Servidores de licenças
            foreach (ConfigServer server in config.Servers)
            {
                // AddNewItem returns the new row's index, which addresses the four column writes;
                // the password is kept in its encrypted form and saved back unchanged.
                int i = eLvwServers.AddNewItem();
                eLvwServers.setColumnValue(i, "Server", server.Server);
                eLvwServers.setColumnValue(i, "Login", server.Login);
                eLvwServers.setColumnValue(i, "Password", server.EncriptedPassword);
                eLvwServers.setColumnValue(i, "Database", server.Database);
            }
        }




        private void butCancelar_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void butGravar_Click(object sender, EventArgs e)
        {
            // The checks run in this order: path, folder exists, port, host, download address. The
            // first failure shows a message, focuses that field and returns before config is
            // changed.
            if (txtPathBase.Text.Trim().Length == 0)
            {
                MessageBox.Show(
                      "Tem que definir a localizacão dos ficheiros descarregados!",
                      "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtPathBase.Focus();
                return;
            }
            try

            {
                // Malformed paths make the DirectoryInfo constructor throw; the catch reports them
                // with the same message as a missing folder.
                DirectoryInfo dirWork = new DirectoryInfo(txtPathBase.Text);

                if (!dirWork.Exists)
                {
                    MessageBox.Show("A Localização de trabalho é inválida!",
                            "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    txtPathBase.Focus();
                    return;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("A Localização de trabalho é inválida!",
                         "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtPathBase.Focus();
                return;
            }


            // A port that MainMod.drint turns into 0 is rejected; the same conversion stores the
            // value later.
            if (MainMod.drint(txtPort.Text) == 0)
            {
                MessageBox.Show(
                       "A porta definida é inválida!",
                       "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtPort.Focus();
                return;
            }


            if (txtHostName.Text.Trim().Length == 0)
            {
                MessageBox.Show(
                    "O endereço definido para o servidor é inválido!",
                    "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                txtHostName.Focus();
                return;
            }

            // This is the only check that the user can override: OK saves with an empty address,
            // and Cancel returns to the field.
            if (txtDownloadURL.Text.Trim().Length == 0)
            {
                DialogResult resMs = MessageBox.Show(
                     "Não definiu o endereço para download\r\nNão será feito download de novas aplicações!",
                    "Atenção:", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);

                if (resMs == DialogResult.Cancel)
                {
                    txtDownloadURL.Focus();
                    return;
                }
            }

            config.BaseDir = txtPathBase.Text;
            config.DownloadURL = txtDownloadURL.Text;
            config.ListenPort =MainMod.drint( txtPort.Text);
            config.HostName = txtHostName.Text;
            // The list is emptied and rebuilt in row order, so deleted rows drop out and edited
            // rows replace their old values; with no rows, no servers are saved.
            config.Servers.Clear();
            for (int i = 0; i < eLvwServers.Items.Count; i++)
            {
                config.Servers.Add(new ConfigServer(eLvwServers.getColumnValue(i, "Server", true).ToString(),
                    eLvwServers.getColumnValue(i, "Login", true).ToString(),
                    eLvwServers.getColumnValue(i, "Password", true).ToString(),
                    eLvwServers.getColumnValue(i, "Database", true).ToString()));
            }
            config.SaveConfig();
            Close();
        }



        private void butAlterar_Click(object sender, EventArgs e)
        {
            if (eLvwServers.getSelectedItems().Count > 0)
            {
                ConfigServer novoregisto = new ConfigServer();
                // Index -1 is used only after a selection has been confirmed, and the same index
                // writes the values back below. The dialog gets a copy, so the row changes only on
                // OK.
                novoregisto.Server = eLvwServers.getColumnValue(-1, "Server", true).ToString();
                novoregisto.Login = eLvwServers.getColumnValue(-1, "Login", true).ToString();
                novoregisto.EncriptedPassword = eLvwServers.getColumnValue(-1, "Password", true).ToString();
                novoregisto.Database = eLvwServers.getColumnValue(-1, "Database", true).ToString();

                frmConfiguraIns frmMostra = new frmConfiguraIns(novoregisto);
                frmMostra.ShowDialog(this);
                // Any other result leaves the row as it was.
                if (frmMostra.DialogResult == DialogResult.OK)
                {
                    eLvwServers.setColumnValue(-1, "Server", frmMostra.retServer.Server);
                    eLvwServers.setColumnValue(-1, "Login", frmMostra.retServer.Login);
                    eLvwServers.setColumnValue(-1, "Password", frmMostra.retServer.EncriptedPassword);
                    eLvwServers.setColumnValue(-1, "Database", frmMostra.retServer.Database);
                }
                frmMostra.Dispose();
            }
        }

        private void butEliminar_Click(object sender, EventArgs e)
        {
            if (eLvwServers.SelectedItems.Count > 0)
            {
                DialogResult rc = MessageBox.Show("Confirma a Eliminação do Servidor?", "Servidor de Licenças", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (rc == DialogResult.OK)
                {
                    // Only the first selected row is removed, even when several are selected.
                    eLvwServers.Items.Remove(eLvwServers.SelectedItems[0]);
                }
            }
            // Focus returns to the list whether or not anything was deleted.
            eLvwServers.Focus();
        }

        private void butAdicionar_Click(object sender, EventArgs e)
        {
            ConfigServer novoregisto = new ConfigServer();

            frmConfiguraIns frmMostra = new frmConfiguraIns(novoregisto);
            frmMostra.ShowDialog(this);
            // Unlike Alter, this reads the result from novoregisto itself, so it relies on the
            // dialog filling the object it was given.
            if (frmMostra.DialogResult == DialogResult.OK)
            {
                int i = eLvwServers.AddNewItem();
                eLvwServers.setColumnValue(i, "Server", novoregisto.Server);
                eLvwServers.setColumnValue(i, "Login", novoregisto.Login);
                eLvwServers.setColumnValue(i, "Password", novoregisto.EncriptedPassword);
                eLvwServers.setColumnValue(i, "Database", novoregisto.Database);
            }

            frmMostra.Dispose();
        }

        /// <summary>
        /// Shared Enter handler of all four text boxes. Selecting all the text lets typing replace
        /// the old value.
        /// </summary>
        private void txt_Enter(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)sender;
            txt.SelectAll();

        }

        private void cmdPesqPathBase_Click(object sender, EventArgs e)
        {
            try
            {

                // If the current text cannot be used as a starting path, the exception is ignored
                // and the dialog opens with its own default.
                digFolder.SelectedPath = txtPathBase.Text;
            }
            catch
            {

            }
            digFolder.ShowNewFolderButton = true;
            DialogResult res = digFolder.ShowDialog();
            if (res == DialogResult.OK)
            {
                txtPathBase.Text = digFolder.SelectedPath;
            }
            txtPathBase.Focus();
        }

        private void frmConfigura_KeyPress(object sender, KeyPressEventArgs e)
        {
            char Key = e.KeyChar;
            // KeyPreview sends every key of the form here first. MainMod.ControlEnter may replace
            // the key, which it takes by ref, and its result marks the key as handled.
            e.Handled = MainMod.ControlEnter(this, ref Key);
            e.KeyChar = Key;
        }

        private void txtPort_Validating(object sender, CancelEventArgs e)
        {
            // An empty port passes here and is then rejected on save. Text that is not an integer,
            // such as "10a", clears the field and cancels the validation, so focus stays on it.
            // The range is not checked here.
            if (txtPort.Text.Trim().Length > 0)
            {
                int val = 0;
                bool res = Int32.TryParse(txtPort.Text, out val);
                if (!res)
                {
                    txtPort.Text = "";
                    e.Cancel = true;
                }
            }
        }

        private void butLastUpdateSuporte_Click(object sender, EventArgs e)
        {
            StringBuilder res = new StringBuilder();
            res.AppendLine("Pretende eliminar o registo da última atualização do Suporte das Aplicações?");
            
            DialogResult resMsg = MessageBox.Show(res.ToString(), "Atualização do suporte das aplicações", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (resMsg == DialogResult.OK)
            {
                // This clears the value only in the shared config object. It is written only if
                // the user then saves, because Cancel closes without calling SaveConfig.
                config.LastSuporteUpdate = "";
                butLastUpdateSuporte.Visible = false;
            }
        }
    }
}
