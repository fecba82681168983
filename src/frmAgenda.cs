/*
 * Schedules one application's database update: the user picks a day, types a time and checks the
 * servers to update. The constructor merges servers from ServerConfig with this application's rows
 * in the SQLite Agenda table, keying each list item by its trimmed, lower-case server name. Adding
 * and altering servers go through frmAgendaIns, which receives the shared list. Deletions are only
 * collected until Gravar runs. Gravar removes the collected rows, then inserts or updates one
 * Agenda row per listed server, all with the same execution time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using JALRIDORActualizacoes2Comon;

namespace ActualizacoesServerSCM {
	public class frmAgenda : Form {
		private MonthCalendar calDiaAct;
		private Label lblDia;
		private Label label1;
		private Label lblApp;
		private TextBox txtHora;
		private Button butCancelar;
		private Button butGravar;
		private Label label2;
		private eListView eLvwServers;
		private Button butAddServer;
		private Button butAltServer;
		private Button butDelServer;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAgenda));
			this.calDiaAct = new System.Windows.Forms.MonthCalendar();
			this.lblDia = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.lblApp = new System.Windows.Forms.Label();
			this.txtHora = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.butAddServer = new System.Windows.Forms.Button();
			this.butAltServer = new System.Windows.Forms.Button();
			this.butDelServer = new System.Windows.Forms.Button();
			this.butGravar = new System.Windows.Forms.Button();
			this.butCancelar = new System.Windows.Forms.Button();
			this.eLvwServers = new JALRIDORActualizacoes2Comon.eListView();
			this.SuspendLayout();
			// 
			// calDiaAct
			// 
			this.calDiaAct.Location = new System.Drawing.Point(9, 31);
			this.calDiaAct.MaxSelectionCount = 1;
			this.calDiaAct.Name = "calDiaAct";
			this.calDiaAct.TabIndex = 0;
			this.calDiaAct.TodayDate = new System.DateTime(2016, 6, 24, 0, 0, 0, 0);
			// 
			// lblDia
			// 
			this.lblDia.AutoSize = true;
			this.lblDia.Location = new System.Drawing.Point(6, 9);
			this.lblDia.Name = "lblDia";
			this.lblDia.Size = new System.Drawing.Size(105, 13);
			this.lblDia.TabIndex = 9;
			this.lblDia.Text = "Dia para Atualização";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 200);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(36, 13);
			this.label1.TabIndex = 10;
			this.label1.Text = "Hora :";
			// 
			// lblApp
			// 
			this.lblApp.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblApp.Location = new System.Drawing.Point(244, 9);
			this.lblApp.Name = "lblApp";
			this.lblApp.Size = new System.Drawing.Size(280, 41);
			this.lblApp.TabIndex = 8;
			this.lblApp.Text = "lblApp";
			this.lblApp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// txtHora
			// 
			this.txtHora.Location = new System.Drawing.Point(9, 216);
			this.txtHora.MaxLength = 5;
			this.txtHora.Name = "txtHora";
			this.txtHora.Size = new System.Drawing.Size(55, 20);
			this.txtHora.TabIndex = 1;
			this.txtHora.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtHora.Enter += new System.EventHandler(this.txtHora_Enter);
			this.txtHora.Validating += new System.ComponentModel.CancelEventHandler(this.txtHora_Validating);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(248, 68);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(109, 13);
			this.label2.TabIndex = 11;
			this.label2.Text = "Servidores a Atualizar";
			// 
			// butAddServer
			// 
			this.butAddServer.Location = new System.Drawing.Point(248, 200);
			this.butAddServer.Name = "butAddServer";
			this.butAddServer.Size = new System.Drawing.Size(88, 29);
			this.butAddServer.TabIndex = 5;
			this.butAddServer.Text = "&Adicionar";
			this.butAddServer.UseVisualStyleBackColor = true;
			this.butAddServer.Click += new System.EventHandler(this.butAddServer_Click);
			// 
			// butAltServer
			// 
			this.butAltServer.Location = new System.Drawing.Point(342, 200);
			this.butAltServer.Name = "butAltServer";
			this.butAltServer.Size = new System.Drawing.Size(88, 29);
			this.butAltServer.TabIndex = 6;
			this.butAltServer.Text = "A&lterar";
			this.butAltServer.UseVisualStyleBackColor = true;
			this.butAltServer.Click += new System.EventHandler(this.butAltServer_Click);
			// 
			// butDelServer
			// 
			this.butDelServer.Location = new System.Drawing.Point(436, 200);
			this.butDelServer.Name = "butDelServer";
			this.butDelServer.Size = new System.Drawing.Size(88, 29);
			this.butDelServer.TabIndex = 7;
			this.butDelServer.Text = "&Eliminar";
			this.butDelServer.UseVisualStyleBackColor = true;
			this.butDelServer.Click += new System.EventHandler(this.butDelServer_Click);
			// 
			// butGravar
			// 
			this.butGravar.Image = global::ActualizacoesServerSCM.Properties.Resources.save_24;
			this.butGravar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butGravar.Location = new System.Drawing.Point(342, 249);
			this.butGravar.Name = "butGravar";
			this.butGravar.Size = new System.Drawing.Size(88, 44);
			this.butGravar.TabIndex = 3;
			this.butGravar.Text = "&Gravar";
			this.butGravar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.butGravar.UseVisualStyleBackColor = true;
			this.butGravar.Click += new System.EventHandler(this.butGravar_Click);
			// 
			// butCancelar
			// 
			this.butCancelar.Image = global::ActualizacoesServerSCM.Properties.Resources.cancel_241;
			this.butCancelar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butCancelar.Location = new System.Drawing.Point(436, 249);
			this.butCancelar.Name = "butCancelar";
			this.butCancelar.Size = new System.Drawing.Size(88, 44);
			this.butCancelar.TabIndex = 4;
			this.butCancelar.Text = "&Cancelar";
			this.butCancelar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.butCancelar.UseVisualStyleBackColor = true;
			this.butCancelar.Click += new System.EventHandler(this.butCancelar_Click);
			// 
			// eLvwServers
			// 
			this.eLvwServers.AllowSorting = true;
			this.eLvwServers.CheckBoxes = true;
			this.eLvwServers.ColToFit = "";
			this.eLvwServers.EnableInverte = false;
			this.eLvwServers.FullRowSelect = true;
			this.eLvwServers.HideSelection = false;
			this.eLvwServers.Location = new System.Drawing.Point(248, 84);
			this.eLvwServers.Name = "eLvwServers";
			this.eLvwServers.Size = new System.Drawing.Size(276, 109);
			this.eLvwServers.TabIndex = 2;
			this.eLvwServers.UseCompatibleStateImageBehavior = false;
			this.eLvwServers.View = System.Windows.Forms.View.Details;
			// 
			// frmAgenda
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(543, 305);
			this.ControlBox = false;
			this.Controls.Add(this.butDelServer);
			this.Controls.Add(this.butAltServer);
			this.Controls.Add(this.butAddServer);
			this.Controls.Add(this.eLvwServers);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.butGravar);
			this.Controls.Add(this.butCancelar);
			this.Controls.Add(this.txtHora);
			this.Controls.Add(this.lblApp);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lblDia);
			this.Controls.Add(this.calDiaAct);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "frmAgenda";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Agendar Atualização de Base de Dados";
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmAgenda_KeyPress);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private IContainer components = null;

		private ServerConfig conf = null;

		/// <summary>
		/// The AppCall value that filters every Agenda read and write in this dialog.
		/// </summary>
		private string mParentApp = "";

		/// <summary>
		/// Server names removed from the list; they are deleted from Agenda only when Gravar runs,
		/// and Cancel discards them.
		/// </summary>
		List<string> mServersDelete = new List<string>();

		public frmAgenda(string ParentApp, string FileDescription) {
			InitializeComponent();

			try {
				conf = new ServerConfig();
			} catch(Exception ex) {
				// Without its configuration the dialog cannot work: it says why and closes as it opens.
				MessageBox.Show(string.Format("Ocorreu um erro ao ler as configurações:\r\n{0}", ex.Message), "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				Load += delegate { Close(); };
				return;
			}

			// Only Server is visible; Login and Password have width 0 but are still carried in the
			// list so Gravar can save them.
			eLvwServers.AppendColumn("Server", "Servidor", 250, HorizontalAlignment.Left, ColumnType.eTexto, 0, "", true);
			eLvwServers.AppendColumn("Login", "Login", 0, HorizontalAlignment.Left, ColumnType.eTexto, 0, "");
			eLvwServers.AppendColumn("Password", "Pwd", 0, HorizontalAlignment.Left, ColumnType.eTexto, 0, "");

			// Configured servers are loaded first and left unchecked, and the Password column
			// holds their EncriptedPassword value.
			for(int i = 0; i < conf.Servers.Count; i++) {
				string server = conf.Servers[i].Server.Trim().ToLower();
				eLvwServers.AddNewItem(server);
				eLvwServers.setColumnValue(server, "Server", conf.Servers[i].Server);
				eLvwServers.setColumnValue(server, "Login", conf.Servers[i].Login);
				eLvwServers.setColumnValue(server, "Password", conf.Servers[i].EncriptedPassword);
				eLvwServers.Items[server].Checked = false;
			}

			mParentApp = ParentApp;
			lblApp.Text = string.Format("{0}\r\n{1}", ParentApp, FileDescription);

			// Today is the default day; a stored date replaces it only if that schedule is not
			// completed.
			calDiaAct.TodayDate = DateTime.Now;
			calDiaAct.SelectionStart = DateTime.Now;

			SQLiteConnection conn = new SQLiteConnection(conf.ConnectionString);
			try {
				conn.Open();

				SQLiteCommand cmd = new SQLiteCommand();
				cmd.Connection = conn;
				// Reads the earliest scheduled row for this application. Its time is shown even
				// when Completed is non-zero, but its day is shown only when Completed is 0.
				cmd.CommandText = "Select DateExec, Completed from Agenda Where AppCall=@AppCall Order By DateExec Limit 1";
				cmd.Parameters.Add("@AppCall", DbType.String).Value = mParentApp;
				SQLiteDataReader sdr = cmd.ExecuteReader();
				if (sdr.Read()) {
					DateTime dtExec = sdr["DateExec"].drdatetime();
					if (sdr["Completed"].drint() == 0)
						calDiaAct.SelectionStart = dtExec;
					txtHora.Text = dtExec.ToString("HH:mm");
				}
				sdr.Close(); sdr.Dispose();

				// A stored server is added only when its key is not already in the list. Its
				// Checked state always comes from Enabled, so a server found in both sources is
				// checked as Agenda says.
				cmd.CommandText = "Select Server, Login, Password, Enabled from Agenda Where AppCall = @AppCall";
				sdr = cmd.ExecuteReader();
				while(sdr.Read()) {
					string server = sdr["Server"].ToString().Trim().ToLower();
					if (!eLvwServers.Items.ContainsKey(server)) {
						int i = eLvwServers.AddNewItem(server);
						eLvwServers.setColumnValue(server, "Server", sdr["Server"].ToString());
						eLvwServers.setColumnValue(server, "Login", sdr["Login"].ToString());
						eLvwServers.setColumnValue(server, "Password", sdr["Password"].ToString());
						eLvwServers.Items[i].Selected = false;
					}
					eLvwServers.Items[server].Checked = sdr["Enabled"].drint().IntToBool();
				}
				sdr.Close(); sdr.Dispose();
				conn.Close(); conn.Dispose();
			} catch(Exception ex) {
				MessageBox.Show(string.Format("Ocorreu um erro ao ler a agenda:\r\n{0}", ex.Message), "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			conn.Dispose();

			if (eLvwServers.Items.Count > 0)
				eLvwServers.setSelectedItem(0);
		}

		/// <summary>
		/// An empty box passes validation. Other input goes through Zerar when drint reads it as
		/// under 24, and through ZerarDta when it has at most four characters. A four-character
		/// result such as 0930 becomes 09:30 before parsing. A parse failure clears the box and
		/// cancels, which keeps focus in it.
		/// </summary>
		private void txtHora_Validating(object sender, CancelEventArgs e) {
			if (txtHora.Text.Trim().Length == 0) return;
			string s = txtHora.Text.Trim();
			if (s.drint() < 24)
				s = s.Zerar(2, "0");
			if (s.Length <= 4)
				s = s.ZerarDta(4, "0");

			DateTime dt = DateTime.Now;
			try {
				if (s.Length == 4 )
					s = string.Format("{0}:{1}", s.Substring(0, 2), s.Substring(2, 2));
				dt = DateTime.Parse(s);
				txtHora.Text = s;
			} catch {
				e.Cancel = true;
				txtHora.Text = "";
			}
		}

		private void butCancelar_Click(object sender, EventArgs e) {
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void butGravar_Click(object sender, EventArgs e) {
			if (txtHora.Text.Trim().Equals("")) {
				MessageBox.Show("Não indicou a hora para a atualização!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtHora.Focus();
				return;
			}

			// The time is parsed again here because validation accepts an empty box and Gravar can
			// be reached without leaving it.
			DateTime dt = DateTime.MinValue;
			try {
				dt = DateTime.Parse(txtHora.Text);
			} catch {
				MessageBox.Show("A hora introduzida é inválida!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtHora.Focus();
				return;
			}

			// Takes the calendar day, subtracts its own hour and minute, then adds the typed ones.
			// For example, a selection at 14:37 with 09:30 typed becomes 09:30 on that day.
			// Seconds are not cleared, but the stored format drops them.
			DateTime dtExec = calDiaAct.SelectionStart;
			dtExec = dtExec.AddHours(dtExec.Hour * -1);
			dtExec = dtExec.AddMinutes(dtExec.Minute * -1);
			dtExec = dtExec.AddHours(dt.Hour);
			dtExec = dtExec.AddMinutes(dt.Minute);

			// A time that is now or already past needs confirmation, since the update would start
			// at once.
			if (dtExec <= DateTime.Now) {
				DialogResult c = MessageBox.Show("A atualização começará imediatamente.\r\nConfirma?", "Informação", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
				if (c != DialogResult.OK) {
					txtHora.Focus();
					return;
				}
			}

			SQLiteConnection conn = new SQLiteConnection(conf.ConnectionString);
			try {
				conn.Open();

				SQLiteCommand cmd = new SQLiteCommand();
				cmd.Connection = conn;
				cmd.Transaction = conn.BeginTransaction();
				// The parameters are created once and reused by every statement below. DateExec is
				// the same for all servers and is stored as yyyy-MM-ddTHH:mm text.
				cmd.Parameters.Add("@AppCall", DbType.String).Value = mParentApp;
				cmd.Parameters.Add("@Server", DbType.String);
				cmd.Parameters.Add("@Login", DbType.String);
				cmd.Parameters.Add("@Password", DbType.String);
				cmd.Parameters.Add("@Enabled", DbType.Int16);
				cmd.Parameters.Add("@DateExec", DbType.String).Value = dtExec.ToString("yyyy-MM-ddTHH:mm");


				// Deletes run before the saves, so a server that was deleted and added again is
				// written back by the loop below.
				cmd.CommandText = "Delete from Agenda Where AppCall=@AppCall and Server=@Server";
				for(int i=0; i < mServersDelete.Count; i++) {
					cmd.Parameters["@Server"].Value = mServersDelete[i];
					cmd.ExecuteNonQuery();
				}

				// Counts the rows for AppCall plus Server and inserts when there are none,
				// otherwise updates. Both paths reset Completed to 0, so saving always re-arms the
				// schedule.
				for(int i = 0; i < eLvwServers.Items.Count; i++) {
					cmd.Parameters["@Server"].Value = eLvwServers.getColumnValue(i, "Server", true).ToString();
					cmd.CommandText = "Select Count(NumRegisto) as Contagem from Agenda Where AppCall=@AppCall and Server=@Server ";
					int nRec = cmd.ExecuteScalar().drint();
					if (nRec == 0)
						cmd.CommandText = "Insert Into Agenda (Server, Login, Password, DateExec, AppCall, Enabled, Completed) values (@Server, @Login, @Password, @DateExec, @AppCall, @Enabled, 0)";
					else
						cmd.CommandText = "Update Agenda Set Login = @Login, Password = @Password, DateExec=@DateExec, AppCall = @AppCall, Enabled = @Enabled, Completed = 0 Where AppCall=@AppCall and Server=@Server ";

					cmd.Parameters["@Login"].Value = eLvwServers.getColumnValue(i, "Login", true).ToString();
					cmd.Parameters["@Password"].Value = eLvwServers.getColumnValue(i, "Password", true).ToString();
					// The checkbox decides whether the server takes part in the update.
					cmd.Parameters["@Enabled"].Value = eLvwServers.Items[i].Checked.BoolToInt();
					cmd.ExecuteNonQuery();
				}

				cmd.Transaction.Commit();
				conn.Close(); conn.Dispose();
			} catch(Exception ex) {
				conn.Dispose();
				MessageBox.Show(string.Format("Ocorreu um erro ao tentar gravar as configurações:\r\n{0}", ex.Message), "Atenção:", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
	
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void butAddServer_Click(object sender, EventArgs e) {
			// The list control itself is passed with mode "N"; the Alter button passes "A".
			frmAgendaIns f = new frmAgendaIns(eLvwServers, "N");
			f.ShowDialog();
			eLvwServers.Focus();
		}

		private void butAltServer_Click(object sender, EventArgs e) {
			if (eLvwServers.Items.Count > 0) {
				frmAgendaIns f = new frmAgendaIns(eLvwServers, "A");
				f.ShowDialog();
			}
			eLvwServers.Focus();
		}

		/// <summary>
		/// Requires a selected item, because SelectedItems[0] is read; with none it does nothing.
		/// </summary>
		private void butDelServer_Click(object sender, EventArgs e) {
			if (eLvwServers.SelectedItems.Count > 0) {
				DialogResult r = MessageBox.Show("Eliminar o Servidor Selecionado?", "Confirme:", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
				if (r == DialogResult.OK) {
					// The name is recorded before the item is removed, so the Agenda row can still
					// be deleted on save.
					mServersDelete.Add(eLvwServers.getColumnValue("Server", true).ToString());
					eLvwServers.Items.Remove(eLvwServers.SelectedItems[0]);
				}
			}
			eLvwServers.Focus();
		}

		private void frmAgenda_KeyPress(object sender, KeyPressEventArgs e) {
			char k = e.KeyChar;
			e.Handled = MainMod.ControlEnter(this, ref k);
			e.KeyChar = k;
		}

		private void txtHora_Enter(object sender, EventArgs e) {
			txtHora.SelectAll();
		}
	}
}
