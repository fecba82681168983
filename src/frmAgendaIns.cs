/*
 * Adds or alters one server of frmAgenda's list: SQL Server, SQL Login and SQL Password, accepted
 * only after a test connection to the master database opens. Mode "N" adds a checked row keyed,
 * as frmAgenda keys its rows, by the trimmed, lower-case server name; mode "A" shows the selected
 * row and writes the changes back into it. The list's Password column holds the encrypted form;
 * the dialog shows and takes the plain text.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using JALRIDORActualizacoes2Comon;

namespace ActualizacoesServerSCM {
	public class frmAgendaIns : Form {
		private Label label1;
		private TextBox txtServer;
		private Label label2;
		private TextBox txtLogin;
		private Label label3;
		private TextBox txtPassword;
		private Button butCancelar;
		private Button butGravar;
		private eListView lvwServers;
		/// <summary>
		/// "N" adds a new row. Any other value edits the selected row, but only "A" preloads that
		/// row's values into the boxes.
		/// </summary>
		private string mModo;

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
			this.label1 = new System.Windows.Forms.Label();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtLogin = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.butCancelar = new System.Windows.Forms.Button();
			this.butGravar = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(62, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "SQL Server";
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(12, 31);
			this.txtServer.MaxLength = 128;
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(258, 20);
			this.txtServer.TabIndex = 1;
			this.txtServer.Enter += new System.EventHandler(this.txt_Enter);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 54);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(57, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "SQL Login";
			// 
			// txtLogin
			// 
			this.txtLogin.Location = new System.Drawing.Point(12, 72);
			this.txtLogin.MaxLength = 128;
			this.txtLogin.Name = "txtLogin";
			this.txtLogin.Size = new System.Drawing.Size(258, 20);
			this.txtLogin.TabIndex = 3;
			this.txtLogin.Enter += new System.EventHandler(this.txt_Enter);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 98);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(77, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "SQL Password";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(12, 116);
			this.txtPassword.MaxLength = 128;
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.Size = new System.Drawing.Size(258, 20);
			this.txtPassword.TabIndex = 5;
			this.txtPassword.UseSystemPasswordChar = true;
			this.txtPassword.Enter += new System.EventHandler(this.txt_Enter);
			// 
			// butCancelar
			// 
			this.butCancelar.Image = global::ActualizacoesServerSCM.Properties.Resources.cancel_241;
			this.butCancelar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butCancelar.Location = new System.Drawing.Point(186, 201);
			this.butCancelar.Name = "butCancelar";
			this.butCancelar.Size = new System.Drawing.Size(87, 42);
			this.butCancelar.TabIndex = 9;
			this.butCancelar.Text = "&Cancelar";
			this.butCancelar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.butCancelar.UseVisualStyleBackColor = true;
			this.butCancelar.Click += new System.EventHandler(this.butCancelar_Click);
			// 
			// butGravar
			// 
			this.butGravar.Image = global::ActualizacoesServerSCM.Properties.Resources.ok_24;
			this.butGravar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butGravar.Location = new System.Drawing.Point(93, 201);
			this.butGravar.Name = "butGravar";
			this.butGravar.Size = new System.Drawing.Size(87, 42);
			this.butGravar.TabIndex = 8;
			this.butGravar.Text = "&Ok";
			this.butGravar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.butGravar.UseVisualStyleBackColor = true;
			this.butGravar.Click += new System.EventHandler(this.butGravar_Click);
			// 
			// frmAgendaIns
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(283, 253);
			this.ControlBox = false;
			this.Controls.Add(this.butGravar);
			this.Controls.Add(this.butCancelar);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtLogin);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtServer);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.Name = "frmAgendaIns";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Servidor a Atualizar";
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmAgendaIns_KeyPress);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private IContainer components = null;

		public frmAgendaIns(eListView Servers, string Modo) {
			InitializeComponent();

			// The list is the caller's own control, so the rows changed in butGravar_Click show
			// there directly.
			lvwServers = Servers;
			mModo = Modo;
			if (mModo == "A") {
				// Reads the first selected row's stored value, falling back to its shown text.
				// With no row selected, each field gets an empty string.
				txtServer.Text = lvwServers.getColumnValue("Server", true).ToString();
				txtLogin.Text = lvwServers.getColumnValue("Login", true).ToString();
				txtPassword.Text = MainMod.BlowfishDecrypt(lvwServers.getColumnValue("Password", true).ToString(), MainMod.benc);
			}
		}

		private void butCancelar_Click(object sender, EventArgs e) {
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void butGravar_Click(object sender, EventArgs e) {
			if (txtServer.Text.Trim().Length == 0) {
				MessageBox.Show("Tem que indicar o SQL Server!", "Atenção;", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtServer.Focus();
				return;
			}
			if (txtLogin.Text.Trim().Length == 0) {
				MessageBox.Show("Tem que indicar o SQL Login!", "Atenção;", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtLogin.Focus();
				return;
			}

			try {
				// The same untrimmed values go into this test and into the stored columns, so what
				// was tested is what gets saved. The using block closes the test connection at
				// once.
				using (SqlConnection conn = new SqlConnection(MainMod.ConnStrManual(txtServer.Text, "master", txtLogin.Text, txtPassword.Text))) {
					conn.Open();
				}
			} catch (Exception ex) {
				MessageBox.Show(string.Format("Não foi possível estabelecer uma ligação ao servidor indicado!\r\n{0}", ex.Message), "Atenção;", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtServer.Focus();
				return;
			}

			// Example: " SQL01 " becomes the key "sql01", while the Server column keeps " SQL01 "
			// as typed.
			string server = txtServer.Text.Trim().ToLower();
			int i;
			if (mModo == "N") {
				i = lvwServers.AddNewItem(server);
				// New rows start checked.
				lvwServers.Items[i].Checked = true;
			} else {
				// Edit mode needs a selected row. Its key is renamed to follow a possibly edited
				// server name.
				i = lvwServers.SelectedIndices[0];
				lvwServers.Items[i].Name = server;
			}
			lvwServers.setColumnValue(i, "Server", txtServer.Text);
			lvwServers.setColumnValue(i, "Login", txtLogin.Text);
			// Stored encrypted, the form the constructor decrypts.
			lvwServers.setColumnValue(i, "Password", MainMod.BlowfishEncrypt(txtPassword.Text, MainMod.benc));

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void txt_Enter(object sender, EventArgs e) {
			TextBox txt = (TextBox)sender;
			// Selecting the whole text on entry lets typing replace the old value.
			txt.SelectAll();
		}

		private void frmAgendaIns_KeyPress(object sender, KeyPressEventArgs e) {
			char k = e.KeyChar;
			// KeyPreview sends every key here first. Enter moves to the next field and is marked
			// handled, while other keys pass through unchanged.
			e.Handled = MainMod.ControlEnter(this, ref k);
			e.KeyChar = k;
		}
	}
}
