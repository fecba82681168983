/*
 * Edits a ConfigServer's SQL Server name, login and password in a modal dialog, and accepts them
 * only after a test connection to the master database opens. The constructor fills the text boxes
 * from the object it is given. The OK handler checks the fields, writes them back into that same
 * object, sets its Database to "EuroUpdates", then tests the connection. Callers read the edited
 * object through retServer once the dialog returns OK.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using JALRIDORActualizacoes2Comon;

namespace ActualizacoesServerSCM {
	public class frmConfiguraIns : Form {
		private Label label1;
		private TextBox txtServer;
		private Label label2;
		private TextBox txtLogin;
		private Label label3;
		private TextBox txtPassword;
		private Button butCancelar;
		private Button butGravar;
		private ConfigServer server;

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
			// frmConfiguraIns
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
			this.Name = "frmConfiguraIns";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Introdução de Servidor";
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmConfiguraIns_KeyPress);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		/// <summary>
		/// Returns the same instance the constructor received, so the caller's object already holds
		/// the edited values.
		/// </summary>
		public ConfigServer retServer => server;

		private IContainer components = null;

		public frmConfiguraIns(ConfigServer srv) {
			InitializeComponent();

			server = srv;
			txtServer.Text = server.Server;
			txtLogin.Text = server.Login;
			txtPassword.Text = server.Password;
		}

		private void butCancelar_Click(object sender, EventArgs e) {
			this.Close();
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Server and login must be non-blank after trimming; an empty password is accepted.
		/// </summary>
		private void butGravar_Click(object sender, EventArgs e) {
			SqlConnection Conn;
			if (txtServer.Text.Trim().Length == 0) {
				MessageBox.Show("Tem que indicar o SQL Server!", "Atenção;", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtServer.Focus();
			} else if (txtLogin.Text.Trim().Length == 0) {
				MessageBox.Show("Tem que indicar o SQL Login!", "Atenção;", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtLogin.Focus();
			} else {
				// The values are written before the connection test, so they stay in the object
				// even when the test fails and the dialog remains open.
				server.Server = txtServer.Text;
				server.Login = txtLogin.Text;
				server.Password = txtPassword.Text;
				server.Database = "EuroUpdates";

				try {
					// Any exception from building or opening the connection is shown with its
					// message, and the handler returns with the dialog still open.
					Conn = new SqlConnection(MainMod.ConnStrManual(txtServer.Text, "master", txtLogin.Text, txtPassword.Text));
					Conn.Open();
					Conn.Close();
					Conn.Dispose();
				} catch (Exception ex) {
					MessageBox.Show(string.Format("Não foi possível estabelecer uma ligação ao servidor indicado!\r\n{0}", ex.Message), "Atenção;", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					txtServer.Focus();
					return;
				}

				DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private void txt_Enter(object sender, EventArgs e) {
			TextBox txt = (TextBox)sender;
			txt.SelectAll();
		}

		/// <summary>
		/// KeyPreview lets the form see every key press first; MainMod.ControlEnter may change the
		/// character through ref, and its return value sets Handled.
		/// </summary>
		private void frmConfiguraIns_KeyPress(object sender, KeyPressEventArgs e) {
			char k = e.KeyChar;
			e.Handled = MainMod.ControlEnter(this, ref k);
			e.KeyChar = k;
		}
	}
}
