namespace ActualizacoesServerSCM
{
    partial class frmActualizacoesSCM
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmActualizacoesSCM));
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabDisp = new System.Windows.Forms.TabPage();
            this.butLocFiles_Delete = new System.Windows.Forms.Button();
            this.butLocFiles_Refresh = new System.Windows.Forms.Button();
            this.eLvwClientFiles = new JALRIDORActualizacoes2Comon.eListView();
            this.mnuDisponiveis = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.actualizarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.eliminarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tabAguarda = new System.Windows.Forms.TabPage();
            this.butWaitFiles_UpdateDB = new System.Windows.Forms.Button();
            this.butWaitFiles_Delete = new System.Windows.Forms.Button();
            this.butWaitFiles_Refresh = new System.Windows.Forms.Button();
            this.butWaitFiles_Disp = new System.Windows.Forms.Button();
            this.eLvwDownloadedFiles = new JALRIDORActualizacoes2Comon.eListView();
            this.mnuWaitFiles = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuWaitFiles_Disponibiliza = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWaitFiles_Refresh = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWaitFiles_Delete = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWaitFiles_ActDB = new System.Windows.Forms.ToolStripMenuItem();
            this.tabDownload = new System.Windows.Forms.TabPage();
            this.eLvwListaServer = new JALRIDORActualizacoes2Comon.eListView();
            this.mnuDownload = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fraProgress = new System.Windows.Forms.GroupBox();
            this.lblCurrentFile = new System.Windows.Forms.Label();
            this.pgFileAct = new System.Windows.Forms.ProgressBar();
            this.pgTotal = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.butDownload = new System.Windows.Forms.Button();
            this.butDownload_Refresh = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.butConfigura = new System.Windows.Forms.ToolStripButton();
            this.butStop = new System.Windows.Forms.ToolStripButton();
            this.butStart = new System.Windows.Forms.ToolStripButton();
            this.butServerUpdate = new System.Windows.Forms.ToolStripButton();
            this.butClose = new System.Windows.Forms.ToolStripButton();
            this.fswDownloadDir = new System.IO.FileSystemWatcher();
            this.srvController = new System.ServiceProcess.ServiceController();
            this.tmrService = new System.Windows.Forms.Timer(this.components);
            this.tmrActDB = new System.Windows.Forms.Timer(this.components);
            this.fswClientDir = new System.IO.FileSystemWatcher();
            this.backDownload = new System.ComponentModel.BackgroundWorker();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusBar = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabMain.SuspendLayout();
            this.tabDisp.SuspendLayout();
            this.mnuDisponiveis.SuspendLayout();
            this.tabAguarda.SuspendLayout();
            this.mnuWaitFiles.SuspendLayout();
            this.tabDownload.SuspendLayout();
            this.mnuDownload.SuspendLayout();
            this.fraProgress.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fswDownloadDir)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fswClientDir)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabMain
            // 
            this.tabMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabMain.Controls.Add(this.tabDisp);
            this.tabMain.Controls.Add(this.tabAguarda);
            this.tabMain.Controls.Add(this.tabDownload);
            this.tabMain.Location = new System.Drawing.Point(1, 42);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(668, 400);
            this.tabMain.TabIndex = 0;
            // 
            // tabDisp
            // 
            this.tabDisp.Controls.Add(this.butLocFiles_Delete);
            this.tabDisp.Controls.Add(this.butLocFiles_Refresh);
            this.tabDisp.Controls.Add(this.eLvwClientFiles);
            this.tabDisp.Location = new System.Drawing.Point(4, 22);
            this.tabDisp.Name = "tabDisp";
            this.tabDisp.Padding = new System.Windows.Forms.Padding(3);
            this.tabDisp.Size = new System.Drawing.Size(660, 374);
            this.tabDisp.TabIndex = 0;
            this.tabDisp.Text = "Versões Disponíveis";
            this.tabDisp.UseVisualStyleBackColor = true;
            // 
            // butLocFiles_Delete
            // 
            this.butLocFiles_Delete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butLocFiles_Delete.Image = global::ActualizacoesServerSCM.Properties.Resources.delete_24;
            this.butLocFiles_Delete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butLocFiles_Delete.Location = new System.Drawing.Point(116, 6);
            this.butLocFiles_Delete.Name = "butLocFiles_Delete";
            this.butLocFiles_Delete.Size = new System.Drawing.Size(104, 35);
            this.butLocFiles_Delete.TabIndex = 2;
            this.butLocFiles_Delete.Text = "&Eliminar";
            this.butLocFiles_Delete.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butLocFiles_Delete.UseVisualStyleBackColor = true;
            this.butLocFiles_Delete.Click += new System.EventHandler(this.butLocFiles_Delete_Click);
            // 
            // butLocFiles_Refresh
            // 
            this.butLocFiles_Refresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butLocFiles_Refresh.Image = global::ActualizacoesServerSCM.Properties.Resources.refresh_24;
            this.butLocFiles_Refresh.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butLocFiles_Refresh.Location = new System.Drawing.Point(6, 6);
            this.butLocFiles_Refresh.Name = "butLocFiles_Refresh";
            this.butLocFiles_Refresh.Size = new System.Drawing.Size(104, 35);
            this.butLocFiles_Refresh.TabIndex = 1;
            this.butLocFiles_Refresh.Text = "&Atualizar";
            this.butLocFiles_Refresh.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butLocFiles_Refresh.UseVisualStyleBackColor = true;
            this.butLocFiles_Refresh.Click += new System.EventHandler(this.butLocFiles_Refresh_Click);
            // 
            // eLvwClientFiles
            // 
            this.eLvwClientFiles.AllowSorting = true;
            this.eLvwClientFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.eLvwClientFiles.ColToFit = "";
            this.eLvwClientFiles.ContextMenuStrip = this.mnuDisponiveis;
            this.eLvwClientFiles.EnableInverte = false;
            this.eLvwClientFiles.FullRowSelect = true;
            this.eLvwClientFiles.HideSelection = false;
            this.eLvwClientFiles.Location = new System.Drawing.Point(6, 47);
            this.eLvwClientFiles.Name = "eLvwClientFiles";
            this.eLvwClientFiles.Size = new System.Drawing.Size(646, 304);
            this.eLvwClientFiles.TabIndex = 0;
            this.eLvwClientFiles.UseCompatibleStateImageBehavior = false;
            this.eLvwClientFiles.View = System.Windows.Forms.View.Details;
            // 
            // mnuDisponiveis
            // 
            this.mnuDisponiveis.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.actualizarToolStripMenuItem,
            this.eliminarToolStripMenuItem});
            this.mnuDisponiveis.Name = "mnuDisponiveis";
            this.mnuDisponiveis.Size = new System.Drawing.Size(121, 48);
            // 
            // actualizarToolStripMenuItem
            // 
            this.actualizarToolStripMenuItem.Image = global::ActualizacoesServerSCM.Properties.Resources.refresh_24;
            this.actualizarToolStripMenuItem.Name = "actualizarToolStripMenuItem";
            this.actualizarToolStripMenuItem.Size = new System.Drawing.Size(120, 22);
            this.actualizarToolStripMenuItem.Text = "Atualizar";
            this.actualizarToolStripMenuItem.Click += new System.EventHandler(this.actualizarToolStripMenuItem_Click);
            // 
            // eliminarToolStripMenuItem
            // 
            this.eliminarToolStripMenuItem.Image = global::ActualizacoesServerSCM.Properties.Resources.delete_24;
            this.eliminarToolStripMenuItem.Name = "eliminarToolStripMenuItem";
            this.eliminarToolStripMenuItem.Size = new System.Drawing.Size(120, 22);
            this.eliminarToolStripMenuItem.Text = "Eliminar";
            this.eliminarToolStripMenuItem.Click += new System.EventHandler(this.eliminarToolStripMenuItem_Click);
            // 
            // tabAguarda
            // 
            this.tabAguarda.Controls.Add(this.butWaitFiles_UpdateDB);
            this.tabAguarda.Controls.Add(this.butWaitFiles_Delete);
            this.tabAguarda.Controls.Add(this.butWaitFiles_Refresh);
            this.tabAguarda.Controls.Add(this.butWaitFiles_Disp);
            this.tabAguarda.Controls.Add(this.eLvwDownloadedFiles);
            this.tabAguarda.Location = new System.Drawing.Point(4, 22);
            this.tabAguarda.Name = "tabAguarda";
            this.tabAguarda.Padding = new System.Windows.Forms.Padding(3);
            this.tabAguarda.Size = new System.Drawing.Size(660, 374);
            this.tabAguarda.TabIndex = 1;
            this.tabAguarda.Text = "Versões a Aguardar Entrada";
            this.tabAguarda.UseVisualStyleBackColor = true;
            // 
            // butWaitFiles_UpdateDB
            // 
            this.butWaitFiles_UpdateDB.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butWaitFiles_UpdateDB.Image = global::ActualizacoesServerSCM.Properties.Resources.update_24;
            this.butWaitFiles_UpdateDB.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butWaitFiles_UpdateDB.Location = new System.Drawing.Point(336, 6);
            this.butWaitFiles_UpdateDB.Name = "butWaitFiles_UpdateDB";
            this.butWaitFiles_UpdateDB.Size = new System.Drawing.Size(104, 35);
            this.butWaitFiles_UpdateDB.TabIndex = 4;
            this.butWaitFiles_UpdateDB.Text = "A&gendar At.";
            this.butWaitFiles_UpdateDB.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butWaitFiles_UpdateDB.UseVisualStyleBackColor = true;
            this.butWaitFiles_UpdateDB.Click += new System.EventHandler(this.butWaitFiles_UpdateDB_Click);
            // 
            // butWaitFiles_Delete
            // 
            this.butWaitFiles_Delete.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butWaitFiles_Delete.Image = global::ActualizacoesServerSCM.Properties.Resources.delete_24;
            this.butWaitFiles_Delete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butWaitFiles_Delete.Location = new System.Drawing.Point(226, 6);
            this.butWaitFiles_Delete.Name = "butWaitFiles_Delete";
            this.butWaitFiles_Delete.Size = new System.Drawing.Size(104, 35);
            this.butWaitFiles_Delete.TabIndex = 3;
            this.butWaitFiles_Delete.Text = "&Eliminar";
            this.butWaitFiles_Delete.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butWaitFiles_Delete.UseVisualStyleBackColor = true;
            this.butWaitFiles_Delete.Click += new System.EventHandler(this.butWaitFiles_Delete_Click);
            // 
            // butWaitFiles_Refresh
            // 
            this.butWaitFiles_Refresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butWaitFiles_Refresh.Image = global::ActualizacoesServerSCM.Properties.Resources.refresh_24;
            this.butWaitFiles_Refresh.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butWaitFiles_Refresh.Location = new System.Drawing.Point(116, 6);
            this.butWaitFiles_Refresh.Name = "butWaitFiles_Refresh";
            this.butWaitFiles_Refresh.Size = new System.Drawing.Size(104, 35);
            this.butWaitFiles_Refresh.TabIndex = 2;
            this.butWaitFiles_Refresh.Text = "&Atualizar";
            this.butWaitFiles_Refresh.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butWaitFiles_Refresh.UseVisualStyleBackColor = true;
            this.butWaitFiles_Refresh.Click += new System.EventHandler(this.butWaitFiles_Refresh_Click);
            // 
            // butWaitFiles_Disp
            // 
            this.butWaitFiles_Disp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butWaitFiles_Disp.Image = global::ActualizacoesServerSCM.Properties.Resources.diponibilizar_24;
            this.butWaitFiles_Disp.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butWaitFiles_Disp.Location = new System.Drawing.Point(6, 6);
            this.butWaitFiles_Disp.Name = "butWaitFiles_Disp";
            this.butWaitFiles_Disp.Size = new System.Drawing.Size(104, 35);
            this.butWaitFiles_Disp.TabIndex = 1;
            this.butWaitFiles_Disp.Text = "&Disponibilizar";
            this.butWaitFiles_Disp.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butWaitFiles_Disp.UseVisualStyleBackColor = true;
            this.butWaitFiles_Disp.Click += new System.EventHandler(this.butWaitFiles_Disp_Click);
            // 
            // eLvwDownloadedFiles
            // 
            this.eLvwDownloadedFiles.AllowSorting = true;
            this.eLvwDownloadedFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.eLvwDownloadedFiles.CheckBoxes = true;
            this.eLvwDownloadedFiles.ColToFit = "";
            this.eLvwDownloadedFiles.ContextMenuStrip = this.mnuWaitFiles;
            this.eLvwDownloadedFiles.EnableInverte = false;
            this.eLvwDownloadedFiles.FullRowSelect = true;
            this.eLvwDownloadedFiles.HideSelection = false;
            this.eLvwDownloadedFiles.Location = new System.Drawing.Point(6, 47);
            this.eLvwDownloadedFiles.MultiSelect = false;
            this.eLvwDownloadedFiles.Name = "eLvwDownloadedFiles";
            this.eLvwDownloadedFiles.Size = new System.Drawing.Size(646, 304);
            this.eLvwDownloadedFiles.TabIndex = 0;
            this.eLvwDownloadedFiles.UseCompatibleStateImageBehavior = false;
            this.eLvwDownloadedFiles.View = System.Windows.Forms.View.Details;
            this.eLvwDownloadedFiles.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.eLvwDownloadedFiles_ItemCheck);
            // 
            // mnuWaitFiles
            // 
            this.mnuWaitFiles.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuWaitFiles_Disponibiliza,
            this.mnuWaitFiles_Refresh,
            this.mnuWaitFiles_Delete,
            this.mnuWaitFiles_ActDB});
            this.mnuWaitFiles.Name = "mnuFilesDownload";
            this.mnuWaitFiles.Size = new System.Drawing.Size(279, 92);
            // 
            // mnuWaitFiles_Disponibiliza
            // 
            this.mnuWaitFiles_Disponibiliza.Image = ((System.Drawing.Image)(resources.GetObject("mnuWaitFiles_Disponibiliza.Image")));
            this.mnuWaitFiles_Disponibiliza.Name = "mnuWaitFiles_Disponibiliza";
            this.mnuWaitFiles_Disponibiliza.Size = new System.Drawing.Size(278, 22);
            this.mnuWaitFiles_Disponibiliza.Text = "Disponibilizar Aplicativos Assinalados";
            this.mnuWaitFiles_Disponibiliza.Click += new System.EventHandler(this.mnuWaitFiles_Disponibiliza_Click);
            // 
            // mnuWaitFiles_Refresh
            // 
            this.mnuWaitFiles_Refresh.Image = ((System.Drawing.Image)(resources.GetObject("mnuWaitFiles_Refresh.Image")));
            this.mnuWaitFiles_Refresh.Name = "mnuWaitFiles_Refresh";
            this.mnuWaitFiles_Refresh.Size = new System.Drawing.Size(278, 22);
            this.mnuWaitFiles_Refresh.Text = "Atualizar a Lista";
            this.mnuWaitFiles_Refresh.Click += new System.EventHandler(this.mnuWaitFiles_Refresh_Click);
            // 
            // mnuWaitFiles_Delete
            // 
            this.mnuWaitFiles_Delete.Image = ((System.Drawing.Image)(resources.GetObject("mnuWaitFiles_Delete.Image")));
            this.mnuWaitFiles_Delete.Name = "mnuWaitFiles_Delete";
            this.mnuWaitFiles_Delete.Size = new System.Drawing.Size(278, 22);
            this.mnuWaitFiles_Delete.Text = "Eliminar Aplicativos";
            this.mnuWaitFiles_Delete.Click += new System.EventHandler(this.mnuWaitFiles_Delete_Click);
            // 
            // mnuWaitFiles_ActDB
            // 
            this.mnuWaitFiles_ActDB.Image = ((System.Drawing.Image)(resources.GetObject("mnuWaitFiles_ActDB.Image")));
            this.mnuWaitFiles_ActDB.Name = "mnuWaitFiles_ActDB";
            this.mnuWaitFiles_ActDB.Size = new System.Drawing.Size(278, 22);
            this.mnuWaitFiles_ActDB.Text = "Agendar Atualização da Base de Dados";
            this.mnuWaitFiles_ActDB.Click += new System.EventHandler(this.mnuWaitFiles_ActDB_Click);
            // 
            // tabDownload
            // 
            this.tabDownload.Controls.Add(this.eLvwListaServer);
            this.tabDownload.Controls.Add(this.fraProgress);
            this.tabDownload.Controls.Add(this.butDownload);
            this.tabDownload.Controls.Add(this.butDownload_Refresh);
            this.tabDownload.Location = new System.Drawing.Point(4, 22);
            this.tabDownload.Name = "tabDownload";
            this.tabDownload.Padding = new System.Windows.Forms.Padding(3);
            this.tabDownload.Size = new System.Drawing.Size(660, 374);
            this.tabDownload.TabIndex = 2;
            this.tabDownload.Text = "Versões para Download";
            this.tabDownload.UseVisualStyleBackColor = true;
            // 
            // eLvwListaServer
            // 
            this.eLvwListaServer.AllowSorting = true;
            this.eLvwListaServer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.eLvwListaServer.CheckBoxes = true;
            this.eLvwListaServer.ColToFit = "";
            this.eLvwListaServer.ContextMenuStrip = this.mnuDownload;
            this.eLvwListaServer.EnableInverte = false;
            this.eLvwListaServer.FullRowSelect = true;
            this.eLvwListaServer.HideSelection = false;
            this.eLvwListaServer.Location = new System.Drawing.Point(6, 47);
            this.eLvwListaServer.MultiSelect = false;
            this.eLvwListaServer.Name = "eLvwListaServer";
            this.eLvwListaServer.Size = new System.Drawing.Size(646, 324);
            this.eLvwListaServer.TabIndex = 0;
            this.eLvwListaServer.UseCompatibleStateImageBehavior = false;
            this.eLvwListaServer.View = System.Windows.Forms.View.Details;
            this.eLvwListaServer.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.eLvwListaServer_ItemCheck);
            // 
            // mnuDownload
            // 
            this.mnuDownload.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshToolStripMenuItem,
            this.downloadToolStripMenuItem});
            this.mnuDownload.Name = "mnuDownload";
            this.mnuDownload.Size = new System.Drawing.Size(129, 48);
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Image = global::ActualizacoesServerSCM.Properties.Resources.refresh_24;
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.refreshToolStripMenuItem.Text = "Refresh";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // downloadToolStripMenuItem
            // 
            this.downloadToolStripMenuItem.Image = global::ActualizacoesServerSCM.Properties.Resources.download_24;
            this.downloadToolStripMenuItem.Name = "downloadToolStripMenuItem";
            this.downloadToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.downloadToolStripMenuItem.Text = "Download";
            this.downloadToolStripMenuItem.Click += new System.EventHandler(this.downloadToolStripMenuItem_Click);
            // 
            // fraProgress
            // 
            this.fraProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.fraProgress.Controls.Add(this.lblCurrentFile);
            this.fraProgress.Controls.Add(this.pgFileAct);
            this.fraProgress.Controls.Add(this.pgTotal);
            this.fraProgress.Controls.Add(this.label1);
            this.fraProgress.Location = new System.Drawing.Point(248, -1);
            this.fraProgress.Name = "fraProgress";
            this.fraProgress.Size = new System.Drawing.Size(404, 47);
            this.fraProgress.TabIndex = 3;
            this.fraProgress.TabStop = false;
            this.fraProgress.Text = "Progresso";
            this.fraProgress.Visible = false;
            // 
            // lblCurrentFile
            // 
            this.lblCurrentFile.AutoSize = true;
            this.lblCurrentFile.Location = new System.Drawing.Point(216, 15);
            this.lblCurrentFile.Name = "lblCurrentFile";
            this.lblCurrentFile.Size = new System.Drawing.Size(71, 13);
            this.lblCurrentFile.TabIndex = 2;
            this.lblCurrentFile.Text = "Ficheiro Atual";
            // 
            // pgFileAct
            // 
            this.pgFileAct.Location = new System.Drawing.Point(219, 28);
            this.pgFileAct.Name = "pgFileAct";
            this.pgFileAct.Size = new System.Drawing.Size(181, 15);
            this.pgFileAct.TabIndex = 3;
            // 
            // pgTotal
            // 
            this.pgTotal.Location = new System.Drawing.Point(7, 28);
            this.pgTotal.Name = "pgTotal";
            this.pgTotal.Size = new System.Drawing.Size(184, 15);
            this.pgTotal.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Total :";
            // 
            // butDownload
            // 
            this.butDownload.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butDownload.Image = global::ActualizacoesServerSCM.Properties.Resources.download_24;
            this.butDownload.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butDownload.Location = new System.Drawing.Point(116, 6);
            this.butDownload.Name = "butDownload";
            this.butDownload.Size = new System.Drawing.Size(104, 35);
            this.butDownload.TabIndex = 2;
            this.butDownload.Text = "&Download";
            this.butDownload.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butDownload.UseVisualStyleBackColor = true;
            this.butDownload.Click += new System.EventHandler(this.butDownload_Click);
            // 
            // butDownload_Refresh
            // 
            this.butDownload_Refresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butDownload_Refresh.Image = global::ActualizacoesServerSCM.Properties.Resources.refresh_24;
            this.butDownload_Refresh.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butDownload_Refresh.Location = new System.Drawing.Point(6, 6);
            this.butDownload_Refresh.Name = "butDownload_Refresh";
            this.butDownload_Refresh.Size = new System.Drawing.Size(104, 35);
            this.butDownload_Refresh.TabIndex = 1;
            this.butDownload_Refresh.Text = "&Atualizar";
            this.butDownload_Refresh.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butDownload_Refresh.UseVisualStyleBackColor = true;
            this.butDownload_Refresh.Click += new System.EventHandler(this.butDownload_Refresh_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.butConfigura,
            this.butStop,
            this.butStart,
            this.butServerUpdate,
            this.butClose});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(670, 39);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // butConfigura
            // 
            this.butConfigura.Image = global::ActualizacoesServerSCM.Properties.Resources.Settings32;
            this.butConfigura.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.butConfigura.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butConfigura.Name = "butConfigura";
            this.butConfigura.Size = new System.Drawing.Size(120, 36);
            this.butConfigura.Text = "C&onfigurações";
            this.butConfigura.ToolTipText = "Alterar as Configurações do Serviço";
            this.butConfigura.Click += new System.EventHandler(this.butConfigura_Click);
            // 
            // butStop
            // 
            this.butStop.Enabled = false;
            this.butStop.Image = global::ActualizacoesServerSCM.Properties.Resources.stop_32;
            this.butStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butStop.Name = "butStop";
            this.butStop.Size = new System.Drawing.Size(111, 36);
            this.butStop.Text = "&Parar Serviço";
            this.butStop.Click += new System.EventHandler(this.butStop_Click);
            // 
            // butStart
            // 
            this.butStart.Enabled = false;
            this.butStart.Image = global::ActualizacoesServerSCM.Properties.Resources.start_32;
            this.butStart.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butStart.Name = "butStart";
            this.butStart.Size = new System.Drawing.Size(116, 36);
            this.butStart.Text = "&Iniciar Serviço";
            this.butStart.Click += new System.EventHandler(this.butStart_Click);
            // 
            // butServerUpdate
            // 
            this.butServerUpdate.Image = global::ActualizacoesServerSCM.Properties.Resources.ServerUpdate_32;
            this.butServerUpdate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butServerUpdate.Name = "butServerUpdate";
            this.butServerUpdate.Size = new System.Drawing.Size(184, 36);
            this.butServerUpdate.Text = "Atu. Serv. de Actuali&zações";
            this.butServerUpdate.ToolTipText = "Descarregar e Executar o pacote de instalação do Serviço de Atualizações";
            this.butServerUpdate.Click += new System.EventHandler(this.butServerUpdate_Click);
            // 
            // butClose
            // 
            this.butClose.Image = global::ActualizacoesServerSCM.Properties.Resources.exit_32;
            this.butClose.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.butClose.Name = "butClose";
            this.butClose.Size = new System.Drawing.Size(62, 36);
            this.butClose.Text = "&Sair";
            this.butClose.ToolTipText = "Fechar esta aplicação";
            this.butClose.Click += new System.EventHandler(this.butClose_Click);
            // 
            // fswDownloadDir
            // 
            this.fswDownloadDir.EnableRaisingEvents = true;
            this.fswDownloadDir.Filter = "*.exe";
            this.fswDownloadDir.NotifyFilter = ((System.IO.NotifyFilters)((((System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.Size) 
            | System.IO.NotifyFilters.LastWrite) 
            | System.IO.NotifyFilters.CreationTime)));
            this.fswDownloadDir.SynchronizingObject = this;
            this.fswDownloadDir.Changed += new System.IO.FileSystemEventHandler(this.fswDownloadDir_Changed);
            this.fswDownloadDir.Created += new System.IO.FileSystemEventHandler(this.fswDownloadDir_Changed);
            this.fswDownloadDir.Deleted += new System.IO.FileSystemEventHandler(this.fswDownloadDir_Changed);
            this.fswDownloadDir.Renamed += new System.IO.RenamedEventHandler(this.fswDownloadDir_Renamed);
            // 
            // srvController
            // 
            this.srvController.ServiceName = "JALRIDORActualizacoesServer";
            // 
            // tmrService
            // 
            this.tmrService.Interval = 1000;
            this.tmrService.Tick += new System.EventHandler(this.tmrService_Tick);
            // 
            // tmrActDB
            // 
            this.tmrActDB.Interval = 5000;
            this.tmrActDB.Tick += new System.EventHandler(this.tmrActDB_Tick);
            // 
            // fswClientDir
            // 
            this.fswClientDir.EnableRaisingEvents = true;
            this.fswClientDir.Filter = "*.exe";
            this.fswClientDir.NotifyFilter = ((System.IO.NotifyFilters)(((System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.Size) 
            | System.IO.NotifyFilters.CreationTime)));
            this.fswClientDir.SynchronizingObject = this;
            this.fswClientDir.Changed += new System.IO.FileSystemEventHandler(this.fswClientDir_Changed);
            this.fswClientDir.Created += new System.IO.FileSystemEventHandler(this.fswClientDir_Changed);
            this.fswClientDir.Deleted += new System.IO.FileSystemEventHandler(this.fswClientDir_Changed);
            this.fswClientDir.Renamed += new System.IO.RenamedEventHandler(this.fswClientDir_Changed);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusBar});
            this.statusStrip1.Location = new System.Drawing.Point(0, 447);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(670, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // statusBar
            // 
            this.statusBar.BorderStyle = System.Windows.Forms.Border3DStyle.RaisedOuter;
            this.statusBar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.statusBar.Name = "statusBar";
            this.statusBar.Size = new System.Drawing.Size(655, 17);
            this.statusBar.Spring = true;
            this.statusBar.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // frmActualizacoesSCM
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(674, 471);
            this.ControlBox = false;
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.tabMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(690, 487);
            this.Name = "frmActualizacoesSCM";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 4, 2);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Atualizações de Aplicações JALRIDOR";
            this.Load += new System.EventHandler(this.frmActualizacoesSCM_Load);
            this.tabMain.ResumeLayout(false);
            this.tabDisp.ResumeLayout(false);
            this.mnuDisponiveis.ResumeLayout(false);
            this.tabAguarda.ResumeLayout(false);
            this.mnuWaitFiles.ResumeLayout(false);
            this.tabDownload.ResumeLayout(false);
            this.mnuDownload.ResumeLayout(false);
            this.fraProgress.ResumeLayout(false);
            this.fraProgress.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fswDownloadDir)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fswClientDir)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tabDisp;
        private System.Windows.Forms.TabPage tabAguarda;
        private System.Windows.Forms.TabPage tabDownload;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton butConfigura;
        private System.Windows.Forms.Button butDownload_Refresh;
        private JALRIDORActualizacoes2Comon.eListView eLvwListaServer;
        private System.Windows.Forms.Button butDownload;
        private System.IO.FileSystemWatcher fswDownloadDir;
        private JALRIDORActualizacoes2Comon.eListView eLvwClientFiles;
        private System.Windows.Forms.ToolStripButton butStop;
        private System.Windows.Forms.ToolStripButton butStart;
        private System.ServiceProcess.ServiceController srvController;
        private System.Windows.Forms.Timer tmrService;
        private System.Windows.Forms.Timer tmrActDB;
        private System.Windows.Forms.Button butWaitFiles_Disp;
        private JALRIDORActualizacoes2Comon.eListView eLvwDownloadedFiles;
        private System.Windows.Forms.ContextMenuStrip mnuWaitFiles;
        private System.Windows.Forms.ToolStripMenuItem mnuWaitFiles_ActDB;
        private System.Windows.Forms.ToolStripMenuItem mnuWaitFiles_Disponibiliza;
        private System.Windows.Forms.ToolStripMenuItem mnuWaitFiles_Delete;
        private System.Windows.Forms.Button butWaitFiles_UpdateDB;
        private System.Windows.Forms.Button butWaitFiles_Delete;
        private System.Windows.Forms.Button butWaitFiles_Refresh;
        private System.Windows.Forms.ToolStripMenuItem mnuWaitFiles_Refresh;
        private System.IO.FileSystemWatcher fswClientDir;
        private System.ComponentModel.BackgroundWorker backDownload;
        private System.Windows.Forms.Button butLocFiles_Delete;
        private System.Windows.Forms.Button butLocFiles_Refresh;
        private System.Windows.Forms.ToolStripButton butClose;
        private System.Windows.Forms.GroupBox fraProgress;
        private System.Windows.Forms.Label lblCurrentFile;
        private System.Windows.Forms.ProgressBar pgFileAct;
        private System.Windows.Forms.ProgressBar pgTotal;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel statusBar;
        private System.Windows.Forms.ContextMenuStrip mnuDownload;
        private System.Windows.Forms.ToolStripMenuItem refreshToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downloadToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip mnuDisponiveis;
        private System.Windows.Forms.ToolStripMenuItem actualizarToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem eliminarToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton butServerUpdate;
    }
}
