namespace ActualizacoesServerSCM
{
    partial class frmConfigura
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmConfigura));
            this.txtPathBase = new System.Windows.Forms.TextBox();
            this.cmdPesqPathBase = new System.Windows.Forms.Button();
            this.digFolder = new System.Windows.Forms.FolderBrowserDialog();
            this.label3 = new System.Windows.Forms.Label();
            this.txtDownloadURL = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.butAdicionar = new System.Windows.Forms.Button();
            this.butAlterar = new System.Windows.Forms.Button();
            this.butEliminar = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.butCancelar = new System.Windows.Forms.Button();
            this.butGravar = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.eLvwServers = new JALRIDORActualizacoes2Comon.eListView();
            this.butLastUpdateSuporte = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.txtHostName = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // txtPathBase
            // 
            this.txtPathBase.Location = new System.Drawing.Point(12, 73);
            this.txtPathBase.Name = "txtPathBase";
            this.txtPathBase.Size = new System.Drawing.Size(539, 20);
            this.txtPathBase.TabIndex = 5;
            this.txtPathBase.Enter += new System.EventHandler(this.txt_Enter);
            // 
            // cmdPesqPathBase
            // 
            this.cmdPesqPathBase.Location = new System.Drawing.Point(557, 72);
            this.cmdPesqPathBase.Name = "cmdPesqPathBase";
            this.cmdPesqPathBase.Size = new System.Drawing.Size(27, 20);
            this.cmdPesqPathBase.TabIndex = 16;
            this.cmdPesqPathBase.Text = "...";
            this.cmdPesqPathBase.UseVisualStyleBackColor = true;
            this.cmdPesqPathBase.Click += new System.EventHandler(this.cmdPesqPathBase_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 96);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(185, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Endereço dos ficheiros a Descarregar";
            // 
            // txtDownloadURL
            // 
            this.txtDownloadURL.Location = new System.Drawing.Point(12, 114);
            this.txtDownloadURL.Name = "txtDownloadURL";
            this.txtDownloadURL.Size = new System.Drawing.Size(572, 20);
            this.txtDownloadURL.TabIndex = 7;
            this.txtDownloadURL.Text = "http://downloads.updates.example";
            this.txtDownloadURL.Enter += new System.EventHandler(this.txt_Enter);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 150);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(118, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Servidores de Licenças";
            // 
            // butAdicionar
            // 
            this.butAdicionar.Location = new System.Drawing.Point(260, 277);
            this.butAdicionar.Name = "butAdicionar";
            this.butAdicionar.Size = new System.Drawing.Size(104, 27);
            this.butAdicionar.TabIndex = 11;
            this.butAdicionar.Text = "&Adicionar";
            this.butAdicionar.UseVisualStyleBackColor = true;
            this.butAdicionar.Click += new System.EventHandler(this.butAdicionar_Click);
            // 
            // butAlterar
            // 
            this.butAlterar.Location = new System.Drawing.Point(370, 277);
            this.butAlterar.Name = "butAlterar";
            this.butAlterar.Size = new System.Drawing.Size(104, 27);
            this.butAlterar.TabIndex = 12;
            this.butAlterar.Text = "A&lterar";
            this.butAlterar.UseVisualStyleBackColor = true;
            this.butAlterar.Click += new System.EventHandler(this.butAlterar_Click);
            // 
            // butEliminar
            // 
            this.butEliminar.Location = new System.Drawing.Point(480, 277);
            this.butEliminar.Name = "butEliminar";
            this.butEliminar.Size = new System.Drawing.Size(104, 27);
            this.butEliminar.TabIndex = 13;
            this.butEliminar.Text = "&Eliminar";
            this.butEliminar.UseVisualStyleBackColor = true;
            this.butEliminar.Click += new System.EventHandler(this.butEliminar_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(536, 7);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(32, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Porta";
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(539, 23);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(45, 20);
            this.txtPort.TabIndex = 3;
            this.txtPort.Text = "10000";
            this.txtPort.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtPort.Enter += new System.EventHandler(this.txt_Enter);
            this.txtPort.Validating += new System.ComponentModel.CancelEventHandler(this.txtPort_Validating);
            // 
            // butCancelar
            // 
            this.butCancelar.Image = global::ActualizacoesServerSCM.Properties.Resources.cancel_24;
            this.butCancelar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butCancelar.Location = new System.Drawing.Point(480, 319);
            this.butCancelar.Name = "butCancelar";
            this.butCancelar.Size = new System.Drawing.Size(104, 49);
            this.butCancelar.TabIndex = 15;
            this.butCancelar.Text = "&Cancelar";
            this.butCancelar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butCancelar.UseVisualStyleBackColor = true;
            this.butCancelar.Click += new System.EventHandler(this.butCancelar_Click);
            // 
            // butGravar
            // 
            this.butGravar.Image = global::ActualizacoesServerSCM.Properties.Resources.save_24;
            this.butGravar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butGravar.Location = new System.Drawing.Point(370, 319);
            this.butGravar.Name = "butGravar";
            this.butGravar.Size = new System.Drawing.Size(104, 49);
            this.butGravar.TabIndex = 14;
            this.butGravar.Text = "&Gravar";
            this.butGravar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butGravar.UseVisualStyleBackColor = true;
            this.butGravar.Click += new System.EventHandler(this.butGravar_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 55);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(210, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Localizacção dos Ficheiros Descarregados";
            // 
            // eLvwServers
            // 
            this.eLvwServers.AllowSorting = true;
            this.eLvwServers.ColToFit = "";
            this.eLvwServers.EnableInverte = false;
            this.eLvwServers.FullRowSelect = true;
            this.eLvwServers.HideSelection = false;
            this.eLvwServers.Location = new System.Drawing.Point(12, 166);
            this.eLvwServers.Name = "eLvwServers";
            this.eLvwServers.Size = new System.Drawing.Size(572, 105);
            this.eLvwServers.TabIndex = 9;
            this.eLvwServers.UseCompatibleStateImageBehavior = false;
            this.eLvwServers.View = System.Windows.Forms.View.Details;
            // 
            // butLastUpdateSuporte
            // 
            this.butLastUpdateSuporte.Location = new System.Drawing.Point(12, 277);
            this.butLastUpdateSuporte.Name = "butLastUpdateSuporte";
            this.butLastUpdateSuporte.Size = new System.Drawing.Size(233, 27);
            this.butLastUpdateSuporte.TabIndex = 10;
            this.butLastUpdateSuporte.UseVisualStyleBackColor = true;
            this.butLastUpdateSuporte.Click += new System.EventHandler(this.butLastUpdateSuporte_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 7);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(98, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "IP / Nome Servidor";
            // 
            // txtHostName
            // 
            this.txtHostName.Location = new System.Drawing.Point(12, 23);
            this.txtHostName.Name = "txtHostName";
            this.txtHostName.Size = new System.Drawing.Size(521, 20);
            this.txtHostName.TabIndex = 1;
            this.txtHostName.Enter += new System.EventHandler(this.txt_Enter);
            // 
            // frmConfigura
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(593, 376);
            this.ControlBox = false;
            this.Controls.Add(this.txtHostName);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.butLastUpdateSuporte);
            this.Controls.Add(this.eLvwServers);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.butCancelar);
            this.Controls.Add(this.butGravar);
            this.Controls.Add(this.butEliminar);
            this.Controls.Add(this.butAlterar);
            this.Controls.Add(this.butAdicionar);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtDownloadURL);
            this.Controls.Add(this.cmdPesqPathBase);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtPathBase);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "frmConfigura";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configurações";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.frmConfigura_KeyPress);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox txtPathBase;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button cmdPesqPathBase;
        private System.Windows.Forms.FolderBrowserDialog digFolder;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtDownloadURL;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button butAdicionar;
        private System.Windows.Forms.Button butAlterar;
        private System.Windows.Forms.Button butEliminar;
        private System.Windows.Forms.Button butCancelar;
        private System.Windows.Forms.Button butGravar;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtPort;
        private JALRIDORActualizacoes2Comon.eListView eLvwServers;
        private System.Windows.Forms.Button butLastUpdateSuporte;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox txtHostName;
    }
}
