/*
 * Runs a Windows Forms console for the updates Windows service that srvController controls. For
 * each configured SQL server it fetches the list of applications the licences allow and downloads
 * the chosen ones into the download folder. It publishes them into the base folder that clients
 * read, and runs scheduled database updates. The server list built by butDownload_Refresh_Click
 * fills mAppDownload, which the other lists and handlers look files up in, so it has to be loaded
 * first, as ActConfigura does. A BackgroundWorker starts one WebClient download at a time, and the
 * WebClient completion handler unpacks each file and counts it against totFilesToDownload. Two
 * FileSystemWatchers refresh the local lists and are paused while the form writes to those
 * folders; one timer mirrors the service state into the toolbar and another polls a SQLite Agenda
 * table for due updates.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Net;
using System.Drawing;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Security.Principal;
using C1.C1Zip;



namespace ActualizacoesServerSCM
{
    public partial class frmActualizacoesSCM : Form
    {
        /// <summary>
        /// Passed as the access argument of GetServiceVersions in CheckServiceUpdate; its value is
        /// sent as is.
        /// </summary>
        const int ServiceAccessKey = 0;

        /// <summary>
        /// Loaded by ActConfigura; supplies DownloadPath, BaseDir, DownloadURL, the SQLite
        /// ConnectionString and the list of SQL servers used by the methods below.
        /// </summary>
        JALRIDORActualizacoes2Comon.ServerConfig conf = null;
        /// <summary>
        /// Applications the server offers, keyed by lower-case file name. butDownload_Refresh_Click
        /// rebuilds it, and it is used to filter the local lists, find each file's Parent group and
        /// hold its DownloadApp choice.
        /// </summary>
        Dictionary<string, JALRIDORActualizacoes2Comon.Aplicacao> mAppDownload = null;
        /// <summary>
        /// Re-entrance guard for RefreshDownloadedFiles: a second call made through
        /// Application.DoEvents spins until the first one clears it.
        /// </summary>
        bool mRefreshingDw = false;
        /// <summary>
        /// The same guard for RefreshClientFiles.
        /// </summary>
        bool mRefreshingCl = false;
        /// <summary>
        /// Semicolon-joined, lower-case list of names hidden from the download list. It is matched
        /// with string.Contains, so any name that is a substring of this text is hidden.
        /// </summary>
        string mlistaFilesIgnore = "";
        /// <summary>
        /// A single WebClient serves every application download, so only one file is in flight at a
        /// time; DoWork and isDownloadInProcess wait on its IsBusy.
        /// </summary>
        WebClient mWebCl = null;
        /// <summary>
        /// True while cl_DownloadFileCompleted is unpacking or renaming a file; DoWork waits for it
        /// to drop before it starts the next download.
        /// </summary>
        bool mUnzipping = false;
        string mCurrentDownloadFile = "";

        /// <summary>
        /// Both counters only grow over the form's lifetime: butDownload_Click adds each queued
        /// file and cl_DownloadFileCompleted adds each finished one, so equality means every queued
        /// download has completed. Example: two runs of 3 files leave both at 6 once the last one
        /// completes.
        /// </summary>
        int totFilesToDownload = 0;
        int totFilesDownloaded = 0;

        /// <summary>
        /// Version of the running tools, shown in the title and compared with the published service
        /// version in CheckServiceUpdate.
        /// </summary>
        string mCurrentVersion = "";

        public frmActualizacoesSCM()
        {
            // The controls must exist before the list columns and handlers below are attached to
            // them.
            InitializeComponent();

            JALRIDORActualizacoes2Comon.ServerVersion vers = new JALRIDORActualizacoes2Comon.ServerVersion();
            mCurrentVersion = vers.ServiceVersion();

            this.Text = string.Format("Atualizações de Aplicações JALRIDOR (v{0})", mCurrentVersion);

            // The handlers are attached once here and every download reuses this client. Its
            // events come back on the window thread because DoWork starts each download through
            // Invoke.
            mWebCl = new WebClient();
            mWebCl.DownloadProgressChanged += new DownloadProgressChangedEventHandler(cl_DownloadProgressChanged);
            mWebCl.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(cl_DownloadFileCompleted);

            backDownload.DoWork += new System.ComponentModel.DoWorkEventHandler(backDownload_DoWork);
            backDownload.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(backDownload_ProgressChanged);
            backDownload.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(backDownload_RunWorkerCompleted);
            // ReportProgress in DoWork needs this set; with it false, that call throws
            // InvalidOperationException.
            backDownload.WorkerReportsProgress = true;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("imagensoficiaissal.zip;");
            sb.Append("imagensoficiaispoc.zip;");
            sb.Append("imagensoficiaisimo.zip;");
            sb.Append("imagensoficiaisiva.zip;");
            sb.Append("imagensoficiaisusa.zip;");
            sb.Append("imagensoficiaisvia.zip;");
            sb.Append("imagensoficiaiscpu.zip;");
            sb.Append("irs.zip;");
            sb.Append("assemblypdc.zip;");
            sb.Append("assemblywha.zip;");
            // Example of the substring match: a server file irs.zip gives the name irs, which
            // appears in this text, so it gets no row in the list but stays in mAppDownload.
            mlistaFilesIgnore = sb.ToString().ToLower().Trim();

            eLvwListaServer.HideSelection = false;
            // Columns of width 0 are hidden and only carry data for the code. FileNameSExt and
            // Extension hold the name split by Path, and Parent groups files that are checked and
            // published together.
            eLvwListaServer.AppendColumn("FileDesc", "Descrição", 471, HorizontalAlignment.Left, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "");
            eLvwListaServer.AppendColumn("FileName", "Ficheiro", 133, HorizontalAlignment.Left, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "", true);
            eLvwListaServer.AppendColumn("FileVer", "Versão", 91, HorizontalAlignment.Right, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "");
            eLvwListaServer.AppendColumn("FileDate", "Data", 120, HorizontalAlignment.Center, JALRIDORActualizacoes2Comon.ColumnType.eData, 0, "");
            eLvwListaServer.AppendColumn("FileNameSExt", "Ficheiro", 0, HorizontalAlignment.Left, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "");
            eLvwListaServer.AppendColumn("Extension", "Extensão", 0, HorizontalAlignment.Left, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "");
            eLvwListaServer.AppendColumn("Parent", "", 0, HorizontalAlignment.Left, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "");
            eLvwListaServer.ColToFit = "FileDesc";
            eLvwListaServer.EnableInverte = false;
            // Sorting by header is off, so the Parent order applied by OrderByField after each
            // load stays in place.
            eLvwListaServer.AllowSorting = false;


            eLvwDownloadedFiles.HideSelection = false;
            eLvwDownloadedFiles.MultiSelect = true;

            eLvwDownloadedFiles.AppendColumn("FileDesc", "Descrição", 471, HorizontalAlignment.Left, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "");
            eLvwDownloadedFiles.AppendColumn("FileName", "Ficheiro", 133, HorizontalAlignment.Left, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "", true);
            eLvwDownloadedFiles.AppendColumn("FileVer", "Versão", 91, HorizontalAlignment.Right, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "");
            eLvwDownloadedFiles.AppendColumn("FileDate", "Data", 120, HorizontalAlignment.Center, JALRIDORActualizacoes2Comon.ColumnType.eData, 0, "");
            // Hidden column that RefreshDownloadedFiles fills with the file name of the
            // application that runs the database update for this row; butWaitFiles_UpdateDB_Click
            // reads it.
            eLvwDownloadedFiles.AppendColumn("AppUpdateDB", "", 0, HorizontalAlignment.Left, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "");
            eLvwDownloadedFiles.AppendColumn("Parent", "", 0, HorizontalAlignment.Left, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "");
            eLvwDownloadedFiles.ItemCheck += new ItemCheckEventHandler(eLvwDownloadedFiles_ItemCheck);
            eLvwDownloadedFiles.ColToFit = "FileDesc";
            eLvwDownloadedFiles.EnableInverte = false;

            eLvwClientFiles.HideSelection = false;

            eLvwClientFiles.AppendColumn("FileDesc", "Descrição", 471, HorizontalAlignment.Left, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "");
            eLvwClientFiles.AppendColumn("FileName", "Ficheiro", 133, HorizontalAlignment.Left, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "", true);
            eLvwClientFiles.AppendColumn("FileVer", "Versão", 91, HorizontalAlignment.Right, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "");
            eLvwClientFiles.AppendColumn("FileDate", "Data", 120, HorizontalAlignment.Center, JALRIDORActualizacoes2Comon.ColumnType.eData, 0, "");
            eLvwClientFiles.AppendColumn("Parent", "", 0, HorizontalAlignment.Left, JALRIDORActualizacoes2Comon.ColumnType.eTexto, 0, "");
            eLvwClientFiles.ColToFit = "FileDesc";
            eLvwClientFiles.EnableInverte = false;

            // Must run before the timers start: it loads conf and fills mAppDownload, which
            // tmrActDB_Tick and both list refreshes depend on.
            ActConfigura();

            tmrService.Start();
            tmrActDB.Start();

            // Restores the bounds that SaveSet stored, each read through MainMod.drint.
            this.Top = JALRIDORActualizacoes2Comon.MainMod.drint(Properties.Settings.Default["Top"]);
            this.Left = JALRIDORActualizacoes2Comon.MainMod.drint(Properties.Settings.Default["Left"]);
            this.Height = JALRIDORActualizacoes2Comon.MainMod.drint(Properties.Settings.Default["Height"]);
            this.Width = JALRIDORActualizacoes2Comon.MainMod.drint(Properties.Settings.Default["Width"]);

            // Runs last, so the form is fully set up before any update prompt appears.
            CheckServiceUpdate(); 
        }

        /// <summary>
        /// Asks the updates web service for the newest published ActualizacoesServer version. When
        /// it is higher than mCurrentVersion, the method highlights the update button and offers to
        /// run butServerUpdate_Click. Any failure, such as no network, is ignored so the form still
        /// opens.
        /// </summary>
        private void CheckServiceUpdate()
        {

            try
            {

                JALRIDORActualizacoes2Comon.wsActualizacoes.ActualizacoesSoapClient wsActSoap = JALRIDORActualizacoes2Comon.MainMod.BuildWsJalridorActualizacoesClient();
                DataTable dtversions = wsActSoap.GetServiceVersions(ServiceAccessKey, "ActualizacoesServer");
                if (dtversions.Rows.Count > 0)
                {
                    string newVer = dtversions.Rows[0]["ServiceVersion"].ToString();
                    // System.Version compares part by part as numbers: 1.2.10 against 1.2.9 gives
                    // a positive result, where a plain string comparison would rank it lower. Both
                    // texts must parse as versions, otherwise the exception ends the check
                    // quietly.
                    if (new Version(newVer).CompareTo(new Version(mCurrentVersion)) > 0)
                    {
                        // The highlight stays even when the user declines the update.
                        butServerUpdate.BackColor = Color.Salmon;
                        DialogResult rslt = MessageBox.Show("Foi detetada uma nova versão do serviço!\r\nPretende atualizar?", "Nova versão do Serviço de Atualização encontrada", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                        if (rslt == DialogResult.OK)
                        {
                            MessageBox.Show("O processo de atualização vai ser iniciado.\r\nApós a sua conclusão abra novamente esta aplicação.", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            butServerUpdate_Click(null, null);                            
                        }
                    }
                }
            }
            catch{}

        }

        /// <summary>
        /// Checks whether the current Windows identity is in the built-in Administrators role.
        /// </summary>
        internal static bool IsRunAsAdmin()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }        

        void eLvwClientFiles_ItemCheck(object sender, ItemCheckEventArgs e)
        {

            eLvwClientFiles.ItemCheck -= new ItemCheckEventHandler(eLvwClientFiles_ItemCheck);

            try
            {
                string f = eLvwClientFiles.getColumnValue(e.Index, "FileName", true).ToString();
                JALRIDORActualizacoes2Comon.Aplicacao thisApp = mAppDownload[f.ToLower()];
                string parent = thisApp.Parent.ToLower();

                if (parent.Trim().Length == 0)
                {
                    eLvwClientFiles.ItemCheck += new ItemCheckEventHandler(eLvwClientFiles_ItemCheck);
                    return;
                }

                bool checkVal = (e.NewValue == CheckState.Checked);
                for (int i = 0; i < eLvwClientFiles.Items.Count; i++)
                {

                    if (i != e.Index)
                    {
                        if (mAppDownload[eLvwClientFiles.getColumnValue(i, "FileName", true).ToString().ToLower()].Parent.Equals(parent))
                        {
                            eLvwClientFiles.Items[i].Checked = checkVal;
                        }
                    }
                }
            }
            catch (Exception)
            {}

            eLvwClientFiles.ItemCheck += new ItemCheckEventHandler(eLvwClientFiles_ItemCheck);

        }

        /// <summary>
        /// Stores the window bounds only in the Normal state, so a minimized or maximized size is
        /// never saved and then restored by the constructor.
        /// </summary>
        private void SaveSet()
        {
            if (WindowState == FormWindowState.Normal)
            {
                Properties.Settings.Default["Top"] = this.Top;
                Properties.Settings.Default["Left"] = this.Left;
                Properties.Settings.Default["Height"] = this.Height;
                Properties.Settings.Default["Width"] = this.Width;
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Saves the bounds on every way the form closes, not only through the Sair button.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {

            SaveSet();
            base.OnClosing(e);
        }
        /// <summary>
        /// Fires after the user finishes moving or resizing the window, so the latest position is
        /// stored straight away.
        /// </summary>
        protected override void OnResizeEnd(EventArgs e)
        {
            SaveSet();
            base.OnResizeEnd(e);
        }


        /// <summary>
        /// Shows the configuration dialog with both timers paused, then reloads the configuration
        /// and all lists. If the service was running beforehand, the method stops it, waits up to
        /// 30 seconds for Stopped while pumping messages, and starts it again. It stays running
        /// afterwards only after a full stop.
        /// </summary>
        private void butConfigura_Click(object sender, EventArgs e)
        {           
            bool existsService = false;
            
            try
            {
                // Reading Status throws when the service is not installed; that case counts as not
                // running, so no restart is tried.
                existsService = srvController.Status == System.ServiceProcess.ServiceControllerStatus.Running;
            }
            catch {}
            
            tmrService.Stop();
            tmrActDB.Stop();

            frmConfigura frmConfig = new frmConfigura();
            frmConfig.ShowDialog(this);

            // Reloads conf and refreshes the three lists even when the dialog was cancelled.
            ActConfigura();

            if (existsService)
            {
                srvController.Stop();
                DateTime timeInicio = DateTime.Now;
                // Refresh is called each pass because ServiceController caches Status until
                // refreshed. DoEvents keeps the window responsive during the wait.
                while (srvController.Status != System.ServiceProcess.ServiceControllerStatus.Stopped && (DateTime.Now - timeInicio).TotalSeconds <= 30)
                {
                    Application.DoEvents();
                    srvController.Refresh();
                }
                if (srvController.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    srvController.Start();
                }
                else
                {
                    MessageBox.Show("Não foi possível parar o serviço de atualizações!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            tmrService.Start();
            tmrActDB.Start();
        }

        

        private void butClose_Click(object sender, EventArgs e)
        {
            SaveSet();
            this.Close();
        }

        /// <summary>
        /// Sends Stop only when the service is Running; an exception from the controller is
        /// reported in a message box.
        /// </summary>
        private void butStop_Click(object sender, EventArgs e)
        {

            try
            {
                if (srvController.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                {
                    srvController.Stop();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Não foi possível parar o serviço\r\n{0}", ex.Message), "Ocorreu uma excepção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }

        

        /// <summary>
        /// Sends Start only when the service is Stopped; an exception from the controller is
        /// reported in a message box.
        /// </summary>
        private void butStart_Click(object sender, EventArgs e)
        {
            try
            {
                if (srvController.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    srvController.Start();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Não foi possível parar o serviço\r\n{0}", ex.Message), "Ocorreu uma excepção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        

        

        /// <summary>
        /// Handles Renamed in the base folder. Events are off while the list is rebuilt and turned
        /// on again afterwards.
        /// </summary>
        private void fswClientDir_Changed(object sender, System.IO.RenamedEventArgs e)
        {
            fswClientDir.EnableRaisingEvents = false;
            RefreshClientFiles();
            fswClientDir.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Deletes, after confirmation, the files of the selected rows (not the checked ones) from
        /// BaseDir. A file that cannot be deleted is skipped, and the list is rebuilt afterwards.
        /// </summary>
        private void butLocFiles_Delete_Click(object sender, EventArgs e)
        {
            if (eLvwClientFiles.Items.Count > 0)
            {
                DialogResult resp = MessageBox.Show("Eliminar os aplicativos seleccionados?", "Confirma?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (resp == DialogResult.OK)
                {
                    for (int i = 0; i < eLvwClientFiles.Items.Count; i++)
                    {
                        if (eLvwClientFiles.Items[i].Selected)
                        {
                            try
                            {
                                System.IO.File.Delete(string.Format("{0}\\{1}", conf.BaseDir, eLvwClientFiles.getColumnValue(i, "FileName", false)));
                            }
                            catch { }
                        }
                    }
                    RefreshClientFiles();
                }

            }
            eLvwClientFiles.Focus();
        }

        private void butLocFiles_Refresh_Click(object sender, EventArgs e)
        {
            RefreshClientFiles();
            eLvwClientFiles.Focus();
        }

        /// <summary>
        /// Rebuilds the published-versions list from the .exe files in BaseDir, then sorts it by
        /// Parent. Only names known to mAppDownload are shown, each with description, version,
        /// date, icon and Parent group. A failure inside the loop ends the scan and is shown in a
        /// message box, and rows added before it stay.
        /// </summary>
        private void RefreshClientFiles()
        {
            // Waits for an earlier refresh, re-entered on the same thread through DoEvents, to
            // finish.
            while (mRefreshingCl) { Application.DoEvents(); }

            try
            {
                // An empty BaseDir returns before mRefreshingCl is set, so later calls don't wait
                // on the flag.
                if (conf.BaseDir.Trim().Length == 0)
                {
                    MessageBox.Show("Não existe configuração do directório das actualizações!", "Configurações:", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                mRefreshingCl = true;
                // Cleared before the scan, so after a failure the list holds only the files read
                // so far.
                eLvwClientFiles.Items.Clear();
                // Only top-level *.exe files count; archives and subfolders are not listed.
                String[] files = Directory.GetFiles(conf.BaseDir, "*.exe", SearchOption.TopDirectoryOnly);

                for (int i = 0; i < files.Length; i++)
                {
                    try
                    {
                        string f = Path.GetFileName(files[i]);
                        FileInfo fTime = new FileInfo(files[i]);
                        FileVersionInfo fVers = FileVersionInfo.GetVersionInfo(files[i]);
                        System.Drawing.Bitmap img = JALRIDORActualizacoes2Comon.MainMod.getIcon(files[i], 16);

                        // A file whose description is Setup.exe gets a readable text when it is
                        // one of the two names below; any other such file keeps Setup.exe.
                        string fDesc = fVers.FileDescription;

                        if (fDesc.Trim().ToLower().Equals("setup.exe"))
                        {
                            if (f.ToLower().Equals("wsuporte.exe"))
                            {
                                fDesc = "Suporte de Aplicações";
                            }
                            else if (f.ToLower().Equals("elsifwactualizacoes.exe"))
                            {
                                fDesc = "Cliente de Actualizações";
                            }
                        }

                        // Files that mAppDownload does not list are left out of the view but are
                        // not deleted here, unlike in the download folder.
                        if (ContainsKeyUpperLower(f))
                        {
                            string parent = mAppDownload[f.ToLower()].Parent;
                            eLvwClientFiles.AddNewItem(f);
                            eLvwClientFiles.setColumnValue(f, "FileDesc", fDesc);
                            eLvwClientFiles.setColumnValue(f, "FileName", f);
                            eLvwClientFiles.setColumnValue(f, "FileVer", string.Format("{0}.{1}.{2}", fVers.FileMajorPart.ToString(), fVers.FileMinorPart.ToString(), fVers.FilePrivatePart.ToString()));
                            eLvwClientFiles.setColumnValue(f, "FileDate", fTime.LastWriteTime);
                            eLvwClientFiles.setColumnValue(f, "Parent", parent);
                            eLvwClientFiles.setItemIcon(f, img);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Sorting on the hidden Parent column places files of the same group next to each
            // other.
            eLvwClientFiles.OrderByField("Parent", System.Windows.Forms.SortOrder.Ascending);
            mRefreshingCl = false;
        }

        /// <summary>
        /// Handles Changed, Created and Deleted in the base folder. With SynchronizingObject set to
        /// the form, the call arrives on the window thread, so the list can be changed directly.
        /// </summary>
        private void fswClientDir_Changed(object sender, FileSystemEventArgs e)
        {
            RefreshClientFiles();
        }

        /// <summary>
        /// Publishes every checked downloaded file into BaseDir through DisponibilizaFicheiro. The
        /// base-folder watcher is off during the copies, so they do not each trigger a refresh, and
        /// one refresh follows at the end. A file that fails to copy is skipped.
        /// </summary>
        private void butWaitFiles_Disp_Click(object sender, EventArgs e)
        {
            if (eLvwDownloadedFiles.Items.Count > 0)
            {
                DialogResult resp = MessageBox.Show("Disponibilizar os aplicativos Assinalados?", "Confirma?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (resp == DialogResult.OK)
                {
                    fswClientDir.EnableRaisingEvents = false;
                    Cursor.Current = Cursors.WaitCursor;
                    for (int i = 0; i < eLvwDownloadedFiles.Items.Count; i++)
                    {
                        if (eLvwDownloadedFiles.Items[i].Checked)
                        {
                            try
                            {

                                DisponibilizaFicheiro(eLvwDownloadedFiles.getColumnValue(i, "FileName", false).ToString());
                                // Lets the status bar text set by DisponibilizaFicheiro paint
                                // between files.
                                Application.DoEvents();
                            }
                            catch { }
                        }
                    }
                    RefreshClientFiles();
                    Cursor.Current = Cursors.Default;
                    fswClientDir.EnableRaisingEvents = true;
                }
            }
            eLvwDownloadedFiles.Focus();

        }


        private void butWaitFiles_Refresh_Click(object sender, EventArgs e)
        {
            RefreshDownloadedFiles();
            eLvwDownloadedFiles.Focus();
        }

        /// <summary>
        /// Deletes, after confirmation, the files of the selected rows from DownloadPath, then
        /// rebuilds the list; the download watcher also sees these deletions.
        /// </summary>
        private void butWaitFiles_Delete_Click(object sender, EventArgs e)
        {
            if (eLvwDownloadedFiles.Items.Count > 0)
            {
                DialogResult resp = MessageBox.Show("Eliminar os aplicativos Seleccionados?", "Confirma?", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (resp == DialogResult.OK)
                {
                    for (int i = 0; i < eLvwDownloadedFiles.Items.Count; i++)
                    {
                        if (eLvwDownloadedFiles.Items[i].Selected)
                        {
                            try
                            {
                                File.Delete(string.Format("{0}\\{1}", conf.DownloadPath, eLvwDownloadedFiles.getColumnValue(i, "FileName", false)));
                            }
                            catch { }
                        }
                    }
                    RefreshDownloadedFiles();
                }
            }
            eLvwDownloadedFiles.Focus();
        }

        

        /// <summary>
        /// Scheduling needs the support package run first. When WSuporte.exe in the download folder
        /// has a timestamp other than the one last recorded, the user is asked to run it. If it is
        /// still pending afterwards, the method stops here.
        /// </summary>
        private void butWaitFiles_UpdateDB_Click(object sender, EventArgs e)
        {
            if (checkExecSuporte())
            {
                PedeExecSuporte();
            }

            if(checkExecSuporte()){
                return;
            }

            if (eLvwDownloadedFiles.Items.Count == 0)
            {
                MessageBox.Show("Não tem registos para efectuar esta operação", "Ocorreu uma excepção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                // Takes AppUpdateDB through the overload without a row index, then looks for the
                // row whose file name matches it, ignoring case. When no row matches, nothing is
                // scheduled.
                string appUpdate = eLvwDownloadedFiles.getColumnValue("AppUpdateDB", true).ToString().ToLower();

                string fname = "";
                string fdesc = "";
                for (int i = 0; i < eLvwDownloadedFiles.Items.Count; i++)
                {
                    if (eLvwDownloadedFiles.getColumnValue(i, "Filename", true).ToString().ToLower().Equals(appUpdate))
                    {
                        fname = eLvwDownloadedFiles.getColumnValue(i, "FileName", true).ToString();
                        fdesc = eLvwDownloadedFiles.getColumnValue(i, "FileDesc", true).ToString();
                        break;
                    }
                }
                if (fname.Trim().Length == 0)
                {
                    return;
                }

                // tmrActDB is paused while frmAgenda is open, so no tick processes the Agenda
                // while the dialog shows.
                tmrActDB.Stop();

                frmAgenda frm = new frmAgenda(fname, fdesc);

                frm.ShowDialog(this);

                tmrActDB.Start();
            }
        }

        /// <summary>
        /// The context-menu entries call the button handlers, so both paths behave the same way.
        /// </summary>
        private void mnuWaitFiles_Disponibiliza_Click(object sender, EventArgs e)
        {
            butWaitFiles_Disp_Click(null, null);
        }

        private void mnuWaitFiles_Refresh_Click(object sender, EventArgs e)
        {
            butWaitFiles_Refresh_Click(null, null);
        }

        private void mnuWaitFiles_Delete_Click(object sender, EventArgs e)
        {
            butWaitFiles_Delete_Click(null, null);
        }

        private void mnuWaitFiles_ActDB_Click(object sender, EventArgs e)
        {
            butWaitFiles_UpdateDB_Click(null, null);
        }


        /// <summary>
        /// Copies a downloaded file from DownloadPath to BaseDir. If mAppDownload gives the file a
        /// Parent, every application of that group found in DownloadPath is copied instead, so a
        /// group is published together. A copy is made when the target is missing or its last-write
        /// time differs from the source. Windows keeps the source's last-write time on the copy, so
        /// a repeat call without a new download copies nothing. Names are compared ignoring case
        /// and surrounding spaces.
        /// </summary>
        private void DisponibilizaFicheiro(string FileName)
        {
            statusBar.Text = "";

            string parent = "";

            // When several entries share the name, the last one found sets the Parent.
            foreach (JALRIDORActualizacoes2Comon.Aplicacao app in mAppDownload.Values)
            {
                if (app.FileName.Trim().ToLower().Equals(FileName.Trim().ToLower()))
                {
                    parent = app.Parent;
                }
            }

            try
            {
                if (parent.Length > 0)
                {
                    foreach (JALRIDORActualizacoes2Comon.Aplicacao app in mAppDownload.Values)
                    {
                        if (app.Parent.Trim().ToLower().Equals(parent.Trim().ToLower()))
                        {
                            if (File.Exists(string.Format("{0}\\{1}", conf.DownloadPath, app.FileName)))
                            {
                                string filedl = string.Format("{0}\\{1}", conf.DownloadPath, app.FileName);
                                string filebase = string.Format("{0}\\{1}", conf.BaseDir, app.FileName);

                                bool copyFl = false;
                                FileInfo finfopath = new FileInfo(filedl);
                                FileInfo finfobase = new FileInfo(filebase);

                                if (!finfobase.Exists)
                                {
                                    copyFl = true;
                                }
                                if (finfobase.LastWriteTime != finfopath.LastWriteTime)
                                {
                                    copyFl = true;
                                }
                                if (copyFl)
                                {
                                    statusBar.Text = string.Format("Disponibilizando ficheiro {0}", finfopath.Name);
                                    System.IO.File.Copy(filedl, filebase, true);
                                }
                            }
                        }
                    }
                }
                else
                {
                    string filedl = string.Format("{0}\\{1}", conf.DownloadPath, FileName);
                    string filebase = string.Format("{0}\\{1}", conf.BaseDir, FileName);

                    bool copyFl = false;
                    FileInfo finfopath = new FileInfo(filedl);
                    FileInfo finfobase = new FileInfo(filebase);

                    if (!finfobase.Exists)
                    {
                        copyFl = true;
                    }
                    if (finfobase.LastWriteTime != finfopath.LastWriteTime)
                    {
                        copyFl = true;
                    }
                    // In the single-file case a missing source cancels the copy. A nonexistent
                    // file still reports a fixed earliest last-write time, which would otherwise
                    // differ from the target's.
                    if (!finfopath.Exists)
                    {
                        copyFl = false;
                    }

                    if (copyFl)
                    {
                        statusBar.Text = string.Format("Disponibilizando ficheiro {0}", finfopath.Name);

                        System.IO.File.Copy(filedl, filebase, true);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            statusBar.Text = "";

        }

        /// <summary>
        /// Every 5 seconds, unless a download is running, checks the SQLite Agenda for enabled,
        /// uncompleted rows whose DateExec has passed. When any exist, it stops the service,
        /// publishes the support programs once, and handles each due row whose AppCall executable
        /// is in DownloadPath. For each such row it runs the database update and, where they apply,
        /// the IRS and official-images updates. Each processed AppCall is then marked completed
        /// with its new timestamps, and a stopped service is started again. On failure the timer
        /// stays stopped.
        /// </summary>
        private void tmrActDB_Tick(object sender, EventArgs e)
        {
            

            // While the WebClient or the worker is busy, the tick does nothing and the timer keeps
            // running, so the check repeats 5 seconds later.
            if (isDownloadInProcess())
            {
                return;
            }

            // Stopped first so the long work below, which pumps messages through DoEvents, cannot
            // start a second tick inside this one.
            tmrActDB.Stop();


            List<AgendaUpdateValues> lstAppUpdates = new List<AgendaUpdateValues>();

            try
            {
                // The current time is rendered as yyyy-MM-ddTHH:mm. SQLite compares it with
                // DateExec as text, which follows time order when DateExec is stored in the same
                // fixed-width form.
                string dt = DateTime.Now.ToString("yyyy-MM-ddTHH:mm");

                SQLiteConnection conn = new SQLiteConnection(conf.ConnectionString);
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                cmd.Parameters.Add("@DateTimeBegin", DbType.String).Value = dt;
                cmd.CommandText = "Select Count(NumRegisto) as Contagem from Agenda Where DateExec <= @DateTimeBegin and Enabled=1 and IfNull(Completed,0)=0 ";

                // A count of 0 goes straight to closing the connection and restarting the timer.
                int contag = JALRIDORActualizacoes2Comon.MainMod.drint(cmd.ExecuteScalar());

                if (contag > 0)
                {

                    // Refresh is needed because ServiceController caches Status from its last
                    // query.
                    srvController.Refresh();
                    if (srvController.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        srvController.Stop();
                    }

                    DateTime timeInicio = DateTime.Now;
                    // Waits in 500 ms steps, keeping the window alive with DoEvents, for at most
                    // about 30 seconds.
                    while (srvController.Status != System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        Application.DoEvents();
                        JALRIDORActualizacoes2Comon.MainMod.Espera(500);
                        TimeSpan calc = DateTime.Now - timeInicio;
                        if (calc.TotalSeconds > 30)
                        {
                            MessageBox.Show("Não foi possível parar o serviço de atualizações!", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            cmd.Dispose();
                            conn.Dispose();
                            // The connection is released on this path and the timer stays stopped.
                            return;
                        }
                    }
                    

                    // These flags make WSuporte.exe and JalridorWActualizacoes.exe be published
                    // once per tick, before the first application actually found, not once per
                    // row.
                    bool suporteDisponibilizado = false;
                    bool actualizacoesDisponibilizado = false;

                    cmd.CommandText = "Select Server, Login, AppCall, Password, LastImagensOficiais, LastIRS from Agenda Where DateExec <= @DateTimeBegin and Enabled=1 and IfNull(Completed,0)=0 ";
                    SQLiteDataReader rd = cmd.ExecuteReader();

                    // A row whose AppCall file is missing from DownloadPath is skipped and is not
                    // marked completed, unless another due row with the same AppCall was
                    // processed, so it stays due for later ticks.
                    while (rd.Read())
                    {

                        AgendaUpdateValues appUpdate = null;

                        string appPath = string.Format("{0}\\{1}", conf.DownloadPath, rd["AppCall"].ToString());
                        if (File.Exists(appPath))
                        {

                            if (!suporteDisponibilizado)
                            {
                                DisponibilizaFicheiro("WSuporte.exe");
                                suporteDisponibilizado = true;
                            }

                            if (!actualizacoesDisponibilizado)
                            {
                                DisponibilizaFicheiro("JalridorWActualizacoes.exe");
                                actualizacoesDisponibilizado = true;
                            }

                            DisponibilizaFicheiro(rd["AppCall"].ToString());

                            // Several due rows may name the same AppCall, for example one per
                            // server. The first row's stored LastImagensOficiais and LastIRS seed
                            // one shared AgendaUpdateValues, which later rows keep updating.
                            for (int i = 0; i < lstAppUpdates.Count; i++)
                            {
                                if (lstAppUpdates[i].AppCall.Equals(rd["AppCall"].ToString()))
                                {
                                    appUpdate = lstAppUpdates[i];
                                    break;
                                }
                            }
                            if (appUpdate == null)
                            {
                                appUpdate = new AgendaUpdateValues();
                                appUpdate.AppCall = rd["AppCall"].ToString();
                                appUpdate.LastImgOfic = JALRIDORActualizacoes2Comon.MainMod.drdatetime(rd["LastImagensOficiais"]);
                                appUpdate.LastIRS = JALRIDORActualizacoes2Comon.MainMod.drdatetime(rd["LastIRS"]);
                                lstAppUpdates.Add(appUpdate);
                            }

                            statusBar.Text = string.Format("Actualizando bases de dados para {0} no servidor {1}", rd["AppCall"].ToString(), rd["Server"].ToString());
                            // The stored password is decrypted with MainMod.BlowfishDecrypt before
                            // it is passed on. The final 0 is the WinAuth value placed into the
                            // program's arguments.
                            ActualizaBD(appPath, rd["Server"].ToString(), rd["Login"].ToString(), JALRIDORActualizacoes2Comon.MainMod.BlowfishDecrypt(rd["Password"].ToString(), JALRIDORActualizacoes2Comon.MainMod.benc), 0);

                            // Only the two programs named here receive the IRS table update.
                            if (rd["AppCall"].ToString().ToLower().Equals("weurosal.exe") || rd["AppCall"].ToString().ToLower().Equals("weurosalp.exe"))
                            {
                                ActualizaIRS(rd["AppCall"].ToString(), rd["Server"].ToString(), rd["Login"].ToString(), JALRIDORActualizacoes2Comon.MainMod.BlowfishDecrypt(rd["Password"].ToString(), JALRIDORActualizacoes2Comon.MainMod.benc), 0, ref appUpdate);
                            }
                            try
                            { 
                                FileVersionInfo fv = System.Diagnostics.FileVersionInfo.GetVersionInfo(appPath);
                                // The executable's ProductName is split on ;. A first part of
                                // exactly 3 characters is taken as the application id that selects
                                // the images archive. Example: ProductName ABC;wapp gives ABC and
                                // the mask imagensoficiaisABC*.zip. Any error, such as a null
                                // ProductName, only skips the images step.
                                string[] split = fv.ProductName.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                                if (split.Length > 0)
                                {
                                    if (split[0].Length == 3)
                                    {
                                        ActualizaIMG(rd["AppCall"].ToString(), split[0], rd["Server"].ToString(), rd["Login"].ToString(), JALRIDORActualizacoes2Comon.MainMod.BlowfishDecrypt(rd["Password"].ToString(), JALRIDORActualizacoes2Comon.MainMod.benc), 0, ref appUpdate);
                                    }
                                }
                            }
                            catch (Exception)
                            { 
                            }
                        }
                    }

                    // The reader is closed before the same command object is reused for the
                    // update.
                    rd.Close();
                    rd.Dispose();

                    // The WHERE clause filters by AppCall alone, so every Agenda row with that
                    // AppCall is marked completed. The timestamps are written back in
                    // yyyy-MM-ddTHH:mm:ss.ff form.
                    cmd.CommandText = "Update Agenda Set Completed=1, LastIRS=@LastIRS, LastImagensOficiais=@LastImagensOficiais Where AppCall = @AppCall";
                    // Clears @DateTimeBegin, so only the three parameters below are bound.
                    cmd.Parameters.Clear();
                    cmd.Parameters.Add("@AppCall", DbType.String);
                    cmd.Parameters.Add("@LastImagensOficiais", DbType.String);
                    cmd.Parameters.Add("@LastIRS", DbType.String);

                    for (int i = 0; i < lstAppUpdates.Count; i++)
                    {
                        cmd.Parameters["@AppCall"].Value = lstAppUpdates[i].AppCall ;
                        cmd.Parameters["@LastImagensOficiais"].Value = lstAppUpdates[i].LastImgOfic.ToString("yyyy-MM-ddTHH:mm:ss.ff");
                        cmd.Parameters["@LastIRS"].Value = lstAppUpdates[i].LastIRS.ToString("yyyy-MM-ddTHH:mm:ss.ff");
                        cmd.ExecuteNonQuery();
                    }



                    statusBar.Text = "";
                


                }

                cmd.Dispose();

                conn.Close();
                conn.Dispose();

                // After at least one processed application, the support programs are published
                // again and a stopped service is started.
                if (lstAppUpdates.Count > 0)
                {
                    DisponibilizaFicheiro("WSuporte.exe");
                    DisponibilizaFicheiro("WActualizacoes.exe");

                    srvController.Refresh();
                    if (srvController.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        srvController.Start();
                    }
                }

            }
            catch (Exception ex)
            {
                // The timer is not restarted on this path, as the message tells the user.
                MessageBox.Show(string.Format("Ocorreu um erro ao abrir a lista das actualizações de base de dados\r\nReincie a aplicação para retomar o processo de actualização\r\n{0}", ex.Message), "Ocorreu uma excepção:", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }


            tmrActDB.Start();
        }


        /// <summary>
        /// Rebuilds the waiting list from the top-level .exe files in DownloadPath. Files known to
        /// mAppDownload get a row. Unknown ones are deleted from disk, but only when mAppDownload
        /// holds at least one entry, so an empty server list never empties the folder. Each row's
        /// AppUpdateDB is then filled from its file's ProductName, and
        /// VerificaFicheirosParaDisponibilizar colours groups whose versions differ.
        /// </summary>
        private void RefreshDownloadedFiles()
        {

            // Waits for an earlier refresh, re-entered through DoEvents, to clear the flag.
            while (mRefreshingDw) { Application.DoEvents(); }

            mRefreshingDw = true;

            try
            {
                eLvwDownloadedFiles.Items.Clear();
                String[] files = Directory.GetFiles(conf.DownloadPath, "*.exe", SearchOption.TopDirectoryOnly);

                for (int i = 0; i < files.Length; i++)
                {
                    string f = Path.GetFileName(files[i]);
                    FileInfo fTime = new FileInfo(files[i]);
                    FileVersionInfo fVers = FileVersionInfo.GetVersionInfo(files[i]);
                    System.Drawing.Bitmap img = JALRIDORActualizacoes2Comon.MainMod.getIcon(files[i], 16);

                    string fDesc = fVers.FileDescription;

                    // Same Setup.exe description rule as in RefreshClientFiles.
                    if (fDesc.Trim().ToLower() == "Setup.exe".ToLower())
                    {
                        if (f.ToLower().Equals("wsuporte.exe"))
                        {
                            fDesc = "Suporte de Aplicações";
                        }
                        else if (f.ToLower().Equals("elsifwactualizacoes.exe"))
                        {
                            fDesc = "Cliente de Actualizações";
                        }
                    }

                    try
                    {
                        if (ContainsKeyUpperLower(f))
                        {
                            string parent = mAppDownload[f.ToLower()].Parent;
                            eLvwDownloadedFiles.AddNewItem(f);
                            eLvwDownloadedFiles.setColumnValue(f, "FileDesc", fDesc);
                            eLvwDownloadedFiles.setColumnValue(f, "FileName", f);
                            eLvwDownloadedFiles.setColumnValue(f, "FileVer", string.Format("{0}.{1}.{2}", fVers.FileMajorPart.ToString(), fVers.FileMinorPart.ToString(), fVers.FilePrivatePart.ToString()));
                            eLvwDownloadedFiles.setColumnValue(f, "FileDate", fTime.LastWriteTime);
                            eLvwDownloadedFiles.setColumnValue(f, "AppUpdateDB", "");
                            eLvwDownloadedFiles.setColumnValue(f, "Parent", parent);
                            eLvwDownloadedFiles.setItemIcon(f, img);
                        }
                        else if (mAppDownload.Count > 0)
                        {
                            try { File.Delete(string.Format("{0}\\{1}", conf.DownloadPath, f)); }
                            catch (Exception) { }
                        }
                    }
                    catch (Exception) { }

                }
            }
            catch{}
            eLvwDownloadedFiles.OrderByField("Parent", System.Windows.Forms.SortOrder.Ascending);

            foreach (JALRIDORActualizacoes2Comon.ConfigServer thisConf in conf.Servers)
            {
                try
                {
                    JALRIDORActualizacoes2Comon.MainMod.GetLicID(thisConf.Server, thisConf.Login, thisConf.Password, thisConf.Database);
                }
                catch { }
            }


            try
            {

                for (int i = 0; i < eLvwDownloadedFiles.Items.Count; i++)
                {
                    string f = string.Format("{0}\\{1}", conf.DownloadPath, eLvwDownloadedFiles.getColumnValue(i, "FileName", true).ToString());
                    FileVersionInfo fv = System.Diagnostics.FileVersionInfo.GetVersionInfo(f); 
                    string PN = fv.ProductName;
                    // A ProductName containing ; names, in its second part, the application that
                    // updates the database for this file. Example: wapp.exe with ABC;wapp points
                    // to itself, and wmod.exe with ABC;wapp points to wapp.exe when that file is
                    // also listed. Otherwise AppUpdateDB stays empty. The whole loop shares one
                    // try, so an error stops the remaining rows.
                    if (PN.Trim().Length > 0)
                    {
                        if (PN.Contains(";"))
                        {
                            string[] split = PN.Split(";".ToCharArray());
                            string fn = Path.GetFileNameWithoutExtension(f);
                            if (fn.ToLower().Equals(split[1].ToLower()))
                            {
                                eLvwDownloadedFiles.setColumnValue(i, "AppUpdateDB", eLvwDownloadedFiles.getColumnValue(i, "FileName", true).ToString());
                            }
                            else
                            {
                                for (int j = 0; j < eLvwDownloadedFiles.Items.Count; j++)
                                {
                                    string f2 = string.Format("{0}\\{1}", conf.DownloadPath, eLvwDownloadedFiles.getColumnValue(j, "FileName", true).ToString());
                                    string fn2 = Path.GetFileNameWithoutExtension(f2);

                                    if (split[1].ToLower().Equals(fn2.ToLower()))
                                    {
                                        eLvwDownloadedFiles.setColumnValue(i, "AppUpdateDB", eLvwDownloadedFiles.getColumnValue(j, "FileName", true).ToString());
                                        break;
                                    }
                                }
                            }
                        }
                    }



                }
            }
            catch { }

            // Runs after the Parent sort and the AppUpdateDB pass, so it sees the final rows.
            VerificaFicheirosParaDisponibilizar();

            try
            {
                // Hides the progress frame after any refresh, including those started by a
                // watcher.
                fraProgress.Visible = false;
            }
            catch { }
            mRefreshingDw = false;
        }

        /// <summary>
        /// Case-insensitive key lookup done by scanning every key; butDownload_Refresh_Click
        /// already stores the keys in lower case.
        /// </summary>
        private bool ContainsKeyUpperLower(string k)
        {
            foreach (string key in mAppDownload.Keys)
            {
                if (key.ToLower().Equals(k.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds mAppDownload from the updates web service. For each configured SQL server it
        /// reads licence ids with MainMod.GetLicID and asks ListaAplicacoes2 for each id's
        /// applications. The first row seen for a file name wins, so a file offered by several
        /// licences or servers appears once. A failure on any server clears the dictionary and
        /// stops, leaving the list empty. The ItemCheck handler is detached while rows are added
        /// and checked, so the group logic does not run for each row.
        /// </summary>
        private void butDownload_Refresh_Click(object sender, EventArgs e)
        {
            eLvwListaServer.ItemCheck -= new ItemCheckEventHandler(eLvwListaServer_ItemCheck);
            eLvwListaServer.Items.Clear();
            mAppDownload = new Dictionary<string, JALRIDORActualizacoes2Comon.Aplicacao>();
            Cursor.Current = Cursors.WaitCursor;

            foreach (JALRIDORActualizacoes2Comon.ConfigServer thisConf in conf.Servers)
            {
                List<string> LicIds;
                try
                {
                    LicIds = JALRIDORActualizacoes2Comon.MainMod.GetLicID(thisConf.Server, thisConf.Login, thisConf.Password, thisConf.Database);

                    JALRIDORActualizacoes2Comon.wsActualizacoes.ActualizacoesSoapClient wsActSoap = JALRIDORActualizacoes2Comon.MainMod.BuildWsJalridorActualizacoesClient();

                    foreach (string LicID in LicIds)
                    {
                        DataSet listaApps = wsActSoap.ListaAplicacoes2(LicID, 0);

                        DataTable dtApps = listaApps.Tables[0];
                        foreach (DataRow rw in dtApps.Rows)
                        {
                            if (!ContainsKeyUpperLower(rw["filename"].ToString()))
                            {
                                // The fileicon column is read as a byte array and turned into the
                                // row's icon.
                                byte[] tempImg = (byte[])rw["fileicon"];
                                MemoryStream pics = new MemoryStream(tempImg);
                                Bitmap img = new Bitmap(pics);
                                mAppDownload.Add(rw["filename"].ToString().ToLower(), new JALRIDORActualizacoes2Comon.Aplicacao(rw["filename"].ToString(), rw["filedesc"].ToString() , JALRIDORActualizacoes2Comon.MainMod.drdatetime(rw["filedate"]), JALRIDORActualizacoes2Comon.MainMod.drint(rw["filesize"]), rw["filever"].ToString(), rw["parent"].ToString(), img, true));
                                pics.Close();
                                pics.Dispose();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    mAppDownload.Clear();
                    eLvwListaServer.ItemCheck += new ItemCheckEventHandler(eLvwListaServer_ItemCheck);
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(string.Format("Ocorreu uma excepção ao recolher a lista das aplicações:\r\n{0}", ex.Message), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                Cursor.Current = Cursors.Default;
            }

            foreach (JALRIDORActualizacoes2Comon.Aplicacao thisApp in mAppDownload.Values)
            {
                string fn = Path.GetFileNameWithoutExtension(thisApp.FileName);
                string ext = Path.GetExtension(thisApp.FileName);
                // Names that match the ignore list stay in mAppDownload but get no row, so they
                // can't be checked or unchecked here.
                if (!mlistaFilesIgnore.Contains(fn.ToLower().Trim()))
                {
                    eLvwListaServer.AddNewItem(thisApp.FileName);
                    eLvwListaServer.setColumnValue(thisApp.FileName, "FileDesc", thisApp.FileDescription);
                    eLvwListaServer.setColumnValue(thisApp.FileName, "FileName", thisApp.FileName);
                    eLvwListaServer.setColumnValue(thisApp.FileName, "FileVer", thisApp.FileVersion);
                    eLvwListaServer.setColumnValue(thisApp.FileName, "FileDate", thisApp.FileDateTime);
                    eLvwListaServer.setColumnValue(thisApp.FileName, "FileNameSExt", fn);
                    eLvwListaServer.setColumnValue(thisApp.FileName, "Extension", ext);
                    eLvwListaServer.setColumnValue(thisApp.FileName, "Parent", thisApp.Parent);
                    eLvwListaServer.setItemIcon(thisApp.FileName, thisApp.FileIcon);
                    // Every visible row starts checked.
                    eLvwListaServer.Items[eLvwListaServer.getItemIndex(thisApp.FileName)].Checked = true;
                }
            }
            eLvwListaServer.OrderByField("Parent", System.Windows.Forms.SortOrder.Ascending);

            if (eLvwListaServer.Items.Count > 0)
            {
                eLvwListaServer.setSelectedItem(0);
            }

            eLvwListaServer.ItemCheck += new ItemCheckEventHandler(eLvwListaServer_ItemCheck);
        }

        /// <summary>
        /// Runs before the check state changes, so it works from e.NewValue. WSuporte.exe and
        /// ElsifWActualizacoes.exe can't be unchecked: an uncheck is turned back into the current
        /// value. A file without Parent only records its choice in DownloadApp. A file with a
        /// Parent pushes the same choice to every row and every mAppDownload entry of that group,
        /// with this handler detached meanwhile so those changes don't re-enter it. fl records
        /// whether it was detached, and finally reattaches it only in that case.
        /// </summary>
        void eLvwListaServer_ItemCheck(object sender, ItemCheckEventArgs e)
        {

            bool fl = false;

            try
            {
                string filename = eLvwListaServer.getColumnValue(e.Index, "FileName", true).ToString();
                string parent = eLvwListaServer.getColumnValue(e.Index, "Parent", true).ToString().ToLower().Trim();
                if (filename.ToLower().StartsWith("wsuporte.exe"))
                {
                    if (e.NewValue == CheckState.Unchecked) e.NewValue = e.CurrentValue;
                    return;
                }
                if (filename.ToLower().StartsWith("elsifwactualizacoes.exe"))
                {
                    if (e.NewValue == CheckState.Unchecked) e.NewValue = e.CurrentValue;
                    return;
                }


                if (parent.Trim().Length == 0)
                {
                    // Stored on the shared Aplicacao object, which butDownload_Click reads when
                    // choosing what to fetch.
                    mAppDownload[filename.ToLower()].DownloadApp = e.NewValue == CheckState.Checked;
                    return;
                }

                eLvwListaServer.ItemCheck -= new ItemCheckEventHandler(eLvwListaServer_ItemCheck);
                fl = true;
                bool checkVal = (e.NewValue == CheckState.Checked);
                mAppDownload[filename.ToLower()].DownloadApp = checkVal;
                for (int i = 0; i < eLvwListaServer.Items.Count; i++)
                {

                    if (i != e.Index)
                    {
                        if (eLvwListaServer.getColumnValue(i, "Parent", true).ToString().ToLower().Trim().Equals(parent))
                        {
                            eLvwListaServer.Items[i].Checked = checkVal;
                        }
                    }
                }
                foreach (JALRIDORActualizacoes2Comon.Aplicacao app in mAppDownload.Values)
                {
                    if (app.Parent.ToLower().Trim().Equals(parent))
                    {
                        if (!app.FileName.Equals(filename))
                        {
                            app.DownloadApp = checkVal;
                        }
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                if (fl) eLvwListaServer.ItemCheck += new ItemCheckEventHandler(eLvwListaServer_ItemCheck);
            }

        }

        /// <summary>
        /// Refreshes the licence texts on every configured server before a download. For each
        /// licence id that GetLicID returns for the configured database, it fetches the licence
        /// from the licences web service and writes it into that database's Licenca table. Then, in
        /// each database whose name starts with Verba, it reads LicGUID; when it is one of the ids
        /// GetLicID returns for master, it stores the text from the Verba web service there. Errors
        /// inside one database are ignored. Failing to open master or to run its query shows a
        /// message and returns false, which makes butDownload_Click stop.
        /// </summary>
        private bool ActLics()
        {
            bool Retorno = true;

            JALRIDORActualizacoes2Comon.wsLicencas.wsLicencasSoapClient wsActSoap = JALRIDORActualizacoes2Comon.MainMod.BuildWsJalridorLicencasClient();

            foreach (JALRIDORActualizacoes2Comon.ConfigServer thisConf in conf.Servers)
            {
                List<string> LicIds = JALRIDORActualizacoes2Comon.MainMod.GetLicID(thisConf.Server, thisConf.Login, thisConf.Password, thisConf.Database, true, false);

                // The master connection is opened and closed without running a command on it.
                // Failing to open it is what reaches the catch that returns false.
                SqlConnection connMaster = new SqlConnection(JALRIDORActualizacoes2Comon.MainMod.ConnStrManual(thisConf.Server, "master", thisConf.Login, thisConf.Password));
                try
                {
                    connMaster.Open();

                    SqlConnection conn = new SqlConnection(JALRIDORActualizacoes2Comon.MainMod.ConnStrManual(thisConf.Server, thisConf.Database, thisConf.Login, thisConf.Password));
                    try
                    {
                        conn.Open();

                        foreach (string LicID in LicIds)
                        {
                            DataSet dslic = wsActSoap.Licenca(LicID, 0);

                            DataTable dtLic = dslic.Tables[0];
                            foreach (DataRow rw in dtLic.Rows)
                            {
                                // The service may return several rows; only the one whose haspID
                                // equals the licence id, ignoring case, is written.
                                if (rw["haspID"].ToString().ToLower().Equals(LicID.ToLower()))
                                {
                                    string conteudo = rw["lic"].ToString();
                                    SqlCommand cmd = new SqlCommand();


                                    cmd.CommandText = "Update Licenca set Licenca=@Licenca Where LicID=@LicID";
                                    cmd.Connection = conn;
                                    cmd.Parameters.Add("@Licenca", SqlDbType.Text).Value = conteudo;
                                    cmd.Parameters.Add("@LicID", SqlDbType.VarChar, 50).Value = LicID;
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                        if (conn.State == ConnectionState.Open)
                        {
                            conn.Close();
                        }
                        conn.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Ocorreu uma falha", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Retorno = false;
                    // break leaves the server loop, so later servers are not processed either.
                    break;
                }
                finally
                {
                    if (connMaster.State == ConnectionState.Open)
                    {
                        connMaster.Close();
                    }
                    connMaster.Dispose();
                }

                LicIds = JALRIDORActualizacoes2Comon.MainMod.GetLicID(thisConf.Server, thisConf.Login, thisConf.Password, "master", false, true);

                SqlConnection conn2 = new SqlConnection(JALRIDORActualizacoes2Comon.MainMod.ConnStrManual(thisConf.Server, "master", thisConf.Login, thisConf.Password));
                try
                {
                    conn2.Open();

                    SqlCommand cmd = new SqlCommand();
                    // sysdatabases is the legacy catalogue view in master. The LIKE picks
                    // databases whose name starts with Verba, in name order.
                    cmd.CommandText = "Select name from sysdatabases where name like 'Verba%' Order By name";
                    cmd.Connection = conn2;
                    SqlDataReader rd = cmd.ExecuteReader();

                    while (rd.Read())
                    {
                        SqlConnection conn3 = new SqlConnection(JALRIDORActualizacoes2Comon.MainMod.ConnStrManual(thisConf.Server, rd["name"].ToString(), thisConf.Login, thisConf.Password));
                        try
                        {
                            conn3.Open();
                            SqlCommand cmd2 = new SqlCommand();
                            cmd2.Connection = conn3;
                            cmd2.CommandText = "Select LicGUID from Licenca";

                            // A Licenca table with no row makes ExecuteScalar return null, so
                            // ToString throws and the catch skips that database.
                            string licid = cmd2.ExecuteScalar().ToString();

                            foreach (string LicID in LicIds)
                            {
                                if (LicID.Equals(licid))
                                {
                                    JALRIDORActualizacoes2Comon.wsVerbaService.VerbaServiceSoapClient vs = JALRIDORActualizacoes2Comon.MainMod.BuildVerbaServiceClient();
                                    string conteudo = vs.GetLic(LicID);
                                    if (conteudo == null)
                                    {
                                        conteudo = "";
                                    }
                                    // A null or blank answer leaves the stored licence as it is.
                                    if (conteudo.Trim().Length > 0)
                                    {
                                        cmd2.CommandText = "Update Licenca Set Licenca=@Licenca";
                                        cmd2.Parameters.Add("@Licenca", SqlDbType.Text).Value = conteudo;
                                        cmd2.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        { }
                        finally
                        {
                            if (conn3.State == ConnectionState.Open)
                            {
                                conn3.Close();
                            }
                            conn3.Dispose();
                        }
                    }


                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Ocorreu uma falha", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Retorno = false;
                    break;
                }
                finally
                {
                    if (conn2.State == ConnectionState.Open)
                    {
                        conn2.Close();
                    }
                    conn2.Dispose();
                }

            }
            return Retorno;
        }

        /// <summary>
        /// Builds the list of applications to fetch and hands it to the worker. It refuses while a
        /// worker run is active, and stops when ActLics fails or DownloadPath is unusable. Each
        /// application in mAppDownload has its row selected, then is skipped when unchecked or when
        /// a current copy is already in DownloadPath. Each remaining one becomes a DownloadFile for
        /// the zip named after FileNameSExt. When the list is not empty, the progress frame is
        /// shown, tmrActDB is paused and both watchers are switched off until the downloads finish.
        /// </summary>
        private void butDownload_Click(object sender, EventArgs e)
        {

            if (backDownload.IsBusy)
            {
                MessageBox.Show("Já existe uma tarefa de download em curso!", "Aguarde por favor!", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            

            if (!ActLics())
            {
                return;
            }

            


            List<DownloadFile> lstFiles = new List<DownloadFile>();

            DirectoryInfo dirinfo;

            // DirectoryInfo throws on an empty or invalid path, which is how an unset DownloadPath
            // is caught.
            try
            {
                dirinfo = new DirectoryInfo(conf.DownloadPath);

            }
            catch
            {
                MessageBox.Show("O directório de base para trabalho da aplicação não se encontra definido!", "Verifique as configurações!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }


            if (!dirinfo.Exists)
            {
                MessageBox.Show("Não foi possível abrir o directório de destino dos downloads: " + conf.DownloadPath);
                return;
            }

            foreach (JALRIDORActualizacoes2Comon.Aplicacao app in mAppDownload.Values)
            {
                eLvwListaServer.setSelectedItem(app.FileName);
                bool download = app.DownloadApp;
                DateTime dataServer = JALRIDORActualizacoes2Comon.MainMod.drdatetime(app.FileDateTime);

                bool isImagensIrs = false;
                FileInfo finfo = null;
                // Images and IRS archives are kept under a name stamped with the server date, so
                // the stamped file's existence alone means this version is present. For irs.zip
                // the file looked for is irs, then that yyyy_MM_dd_HH_mm_ss stamp, then .zip.
                if (isFicheiroImagensIRS(app.FileName))
                {
                    finfo = new FileInfo(string.Format("{0}\\{1}", conf.DownloadPath, getImagensIrsFileName(app.FileName, app.FileDateTime)));
                    isImagensIrs = true;
                }
                else
                {
                    finfo = new FileInfo(string.Format("{0}\\{1}", conf.DownloadPath, app.FileName));
                }

                if (finfo.Exists)
                {
                    if (isImagensIrs)
                    {
                        download = false;
                    }
                    else
                    {
                        // Other files count as current when the server time and the local
                        // last-write time are less than a minute apart, because the cast
                        // truncates. Example: 30 seconds apart gives 0.5 minutes, cast to 0, so
                        // nothing is downloaded; 90 seconds gives 1, so the file is downloaded.
                        TimeSpan diff = (dataServer - finfo.LastWriteTime);
                        if ((int)diff.TotalMinutes == 0)
                        {
                            download = false;
                        }
                    }
                }

                if (download && app.DownloadApp)
                {

                    // Before a new images or IRS archive is fetched, every file starting with its
                    // name minus the last 4 characters is deleted, which removes older stamped
                    // copies: for irs.zip the mask is irs*.*.
                    if (isImagensIrs)
                    {
                        DirectoryInfo dtmp = new DirectoryInfo(conf.DownloadPath);
                        foreach (FileInfo f in dtmp.GetFiles(string.Format("{0}*.*", app.FileName.Substring(0, app.FileName.Length - 4))))
                        {
                            f.Delete();
                        }
                    }

                    // The target is DownloadPath\FileNameSExt.zip. For an .exe application this is
                    // a zip that will be unpacked; for a .zip application it is the file itself.
                    // cl_DownloadFileCompleted tells the two apart by extension.
                    string fl = string.Format("{0}\\{1}.zip", conf.DownloadPath, app.FileNameSExt);

                    // Counted now, so cl_DownloadFileCompleted can tell when the last queued file
                    // has finished.
                    totFilesToDownload++;

                    DownloadFile download2 = new DownloadFile();
                    download2.DownloadFl = fl;
                    download2.FileDateTime = app.FileDateTime;
                    download2.FileName = app.FileName;
                    download2.FileNameSExt = app.FileNameSExt;
                    lstFiles.Add(download2);
                }
            }

            if (lstFiles.Count > 0)
            {

                fraProgress.Text = "Progresso";
                fraProgress.Visible = true;

                tmrActDB.Stop();

                // Watchers stay off so the unpacked files don't each trigger a refresh.
                // cl_DownloadFileCompleted turns the download watcher back on after the last file,
                // and RunWorkerCompleted turns the base-folder one back on.
                fswClientDir.EnableRaisingEvents = false;
                fswDownloadDir.EnableRaisingEvents = false;
                backDownload.RunWorkerAsync(lstFiles);
            }
        }

        /// <summary>
        /// Reloads the configuration and points each watcher at its folder when that folder is set.
        /// It then refreshes the server list first and the two local lists after it, since both
        /// local lists filter by mAppDownload.
        /// </summary>
        private void ActConfigura()
        {
            try
            {
                conf = new JALRIDORActualizacoes2Comon.ServerConfig();
            }
            catch { }

            if (conf.DownloadPath.Trim().Length > 0)
            {
                fswDownloadDir.IncludeSubdirectories = false;
                fswDownloadDir.Path = conf.DownloadPath;
                fswDownloadDir.EnableRaisingEvents = true;
            }
            if (conf.BaseDir.Trim().Length > 0)
            {
                fswClientDir.IncludeSubdirectories = false;
                fswClientDir.Path = conf.BaseDir;
                fswClientDir.EnableRaisingEvents = true;
            }
            butDownload_Refresh_Click(null, null);
            RefreshDownloadedFiles();
            RefreshClientFiles();
        }

        /// <summary>
        /// Enables Stop only when the service is Running and Start only when it is Stopped. Any
        /// pending state, or an error reading the service such as it not being installed, disables
        /// both.
        /// </summary>
        private void ActServiceState()
        {
            bool st = false;
            bool so = false;
            try
            {
                srvController.Refresh();
                if (srvController.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    st = true;
                }
                else if (srvController.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                {
                    so = true;
                }

            }
            catch { 
            }

            butStop.Enabled = so;
            butStart.Enabled = st;

        }

        /// <summary>
        /// The timer is stopped during the check and started again after it, giving one check per
        /// second.
        /// </summary>
        private void tmrService_Tick(object sender, EventArgs e)
        {
            tmrService.Stop();
            ActServiceState();
            tmrService.Start();
        }

        /// <summary>
        /// Runs the application with the ACT_IRS argument string against one server and waits for
        /// it to exit. Before that it unpacks an irs*.zip archive into DownloadPath, and afterwards
        /// it deletes irs.mdb from there. With server S1, winauth 0, login u and password p, the
        /// arguments are &lt;@&gt;ACT_IRS&lt;@&gt;S1&lt;@&gt;0&lt;@&gt;u&lt;@&gt;p&lt;@&gt;. The
        /// archive's UTC last-write time is stored in app.LastIRS for the Agenda update. The return
        /// inside the loop means only the first archive found is considered.
        /// </summary>
        private void ActualizaIRS(string FileName, string server, string login, string password, int winauth, ref AgendaUpdateValues app)
        {
            string appPath = string.Format("{0}\\{1}", conf.DownloadPath, FileName);

            string iss = "<@>ACT_IRS<@>{0}<@>{1}<@>{2}<@>{3}<@>";

            string param = string.Format(iss, server, winauth, login, password);

            DirectoryInfo dirinfo = new DirectoryInfo(conf.DownloadPath);
            foreach (FileInfo f in dirinfo.GetFiles("irs*.zip"))
            {
                DateTime lastW = f.LastWriteTime.ToUniversalTime();

                TimeSpan diff = lastW - app.LastIRS.ToUniversalTime();

                if (diff.TotalMinutes != 1)
                {

                    app.LastIRS = lastW;
                    statusBar.Text = string.Format("Actualizando Tabela de IRS do {0} no servidor {1}", FileName, server);
                    string filecopia = string.Format("{0}\\irs.mdb", conf.DownloadPath);

                    C1ZipFile cZip = new C1ZipFile(f.FullName);
                    cZip.Entries.ExtractFolder(conf.DownloadPath);
                    cZip.Close();

                    Process proc = new Process();
                    proc.StartInfo.FileName = appPath;
                    proc.StartInfo.Arguments = param;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.LoadUserProfile = true;
                    proc.Start();
                    proc.WaitForExit();

                    try { File.Delete(filecopia); }
                    catch { }
                }
                return;
            }
        }

        /// <summary>
        /// Follows the same pattern with ACT_IMG. The first imagensoficiais{appId}*.zip archive
        /// found is copied to the unstamped name imagensoficiais{appId}.zip, then the application
        /// runs against one server and is waited for, and the copy is removed. Example: appId ABC
        /// gives the copy imagensoficiaisABC.zip. The archive's UTC last-write time goes into
        /// app.LastImgOfic.
        /// </summary>
        private void ActualizaIMG(string FileName, string appId, string server, string login, string password, int winauth, ref AgendaUpdateValues app)
        {
            string appPath = string.Format("{0}\\{1}", conf.DownloadPath, FileName);

            string iss = "<@>ACT_IMG<@>{0}<@>{1}<@>{2}<@>{3}<@>";

            string param = string.Format(iss, server, winauth, login, password);

            DirectoryInfo dirinfo = new DirectoryInfo(conf.DownloadPath);
            foreach (FileInfo f in dirinfo.GetFiles(string.Format("imagensoficiais{0}*.zip", appId)))
            {
                DateTime lastW = f.LastWriteTime.ToUniversalTime();

                TimeSpan diff = lastW - app.LastImgOfic.ToUniversalTime();

                if (diff.TotalMinutes != 1)
                {

                    app.LastImgOfic = lastW;
                    statusBar.Text = string.Format("Actualizando Imagens Oficiais do {0} no servidor {1}", FileName, server);
                    string filecopia = string.Format("{0}\\imagensoficiais{1}.zip", conf.DownloadPath, appId);

                    // Overwrites any earlier unstamped copy.
                    System.IO.File.Copy(f.FullName, filecopia, true);

                    Process proc = new Process();
                    proc.StartInfo.FileName = appPath;
                    proc.StartInfo.Arguments = param;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.LoadUserProfile = true;
                    proc.Start();
                    proc.WaitForExit();

                    try { File.Delete(filecopia); }
                    catch { }
                }
                return;
            }
        }

        /// <summary>
        /// Runs the application with ACT_DB arguments and blocks until it exits, so the Agenda loop
        /// handles one update at a time. When MainMod.isFileDotNet reports a .NET file, a copy in
        /// DownloadPath\temp prepared by CreateTempDotNetFile runs instead. The working directory
        /// is the folder of whichever file runs. Example: server S1, WinAuth 0, login u and
        /// password p give &lt;@&gt;ACT_DB&lt;@&gt;S1&lt;@&gt;0&lt;@&gt;u&lt;@&gt;p&lt;@&gt;.
        /// </summary>
        private void ActualizaBD(string FilePath, string Server, string Login, string Pwd, int WinAuth)
        {
            string iss = "<@>ACT_DB<@>{0}<@>{1}<@>{2}<@>{3}<@>";

            string param = string.Format(iss, Server, WinAuth, Login, Pwd);
            
            if (JALRIDORActualizacoes2Comon.MainMod.isFileDotNet(FilePath))
            {
                string FileNameExe = Path.GetFileNameWithoutExtension(FilePath);

                CreateTempDotNetFile(FilePath);

                // The base name is taken before the path is replaced; the temp copy keeps that
                // name with .exe.
                FilePath = string.Format("{0}\\temp\\{1}.exe", conf.DownloadPath, FileNameExe);
            }
            
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = FilePath;
            proc.StartInfo.Arguments = param;
            proc.StartInfo.WorkingDirectory = Path.GetDirectoryName(FilePath);
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.LoadUserProfile = true;
            proc.Start();
            proc.WaitForExit();
        }

        /// <summary>
        /// Prepares DownloadPath\temp. It empties the folder, unpacks the first archive matching
        /// Assembly{appId} followed by the ????_??_??_??_??.zip stamp, and copies the executable
        /// beside the unpacked files. Each ? stands for one character, so appId ABC matches
        /// AssemblyABC plus a stamp of 4, 2, 2, 2 and 2 characters. Errors in creating, unpacking
        /// and copying are ignored.
        /// </summary>
        private void CreateTempDotNetFile(string filename)
        {
            try
            {
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(string.Format("{0}\\temp", conf.DownloadPath));
            }
            catch { }
            string fndest = string.Format("{0}\\temp\\{1}", conf.DownloadPath, Path.GetFileName(filename));
            string appId = GetAppIDFromFile(filename);
            string filemask = string.Format("Assembly{0}????_??_??_??_??.zip", appId);

            DirectoryInfo dinfo = new DirectoryInfo(conf.DownloadPath);
            string tmpDir = string.Format("{0}\\temp", conf.DownloadPath);

            CleanDirectory(tmpDir);
            foreach (FileInfo f in dinfo.GetFiles(filemask))
            {
                C1ZipFile cz = new C1ZipFile(f.FullName);
                try
                {
                    cz.Entries.ExtractFolder(tmpDir);
                }
                catch { }
                cz.Close();
                // Only the first matching archive is unpacked.
                break;
            }

            try
            {
                File.Copy(filename, fndest, true);
            }
            catch { }
        }

        /// <summary>
        /// Deletes only the files directly inside dir, not subfolders. A file that cannot be
        /// deleted is left in place.
        /// </summary>
        private void CleanDirectory(string dir)
        {
            DirectoryInfo dinfo = new DirectoryInfo(dir);
            foreach (FileInfo f in dinfo.GetFiles("*.*"))
            {
                try
                {
                    f.Delete();
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns the first ;-separated part of the trimmed ProductName in upper case. When
        /// ProductName has 3 or fewer characters, it returns an empty string. Example: abc;wapp
        /// gives ABC.
        /// </summary>
        private string GetAppIDFromFile(string filename)
        {
            string appID = "";
            FileVersionInfo fv = System.Diagnostics.FileVersionInfo.GetVersionInfo(filename);
            if (fv.ProductName.Trim().Length > 3)
            {
                try
                {
                    string[] split = fv.ProductName.Trim().Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    appID = split[0];
                }
                catch { }
            }
            return appID.ToUpper().Trim();
        }

        /// <summary>
        /// Drops the last 4 characters, which for a 3-letter extension is the dot and extension,
        /// and appends the date as yyyy_MM_dd_HH_mm_ss and .zip. Example: irs.zip becomes irs, then
        /// the stamp, then .zip. A name shorter than 4 characters makes Substring throw.
        /// </summary>
        private string getImagensIrsFileName(string filename, DateTime filedatetime)
        {
            return string.Format("{0}{1}.zip", filename.Substring(0, filename.Length - 4), filedatetime.ToString("yyyy_MM_dd_HH_mm_ss"));
        }

        /// <summary>
        /// True when the name contains imagens or irs, ignoring case; such files are stored under
        /// the stamped name that getImagensIrsFileName builds.
        /// </summary>
        private bool isFicheiroImagensIRS(string filename)
        {
            bool Retorno = false;

            if (filename.ToLower().Contains("imagens") || filename.ToLower().Contains("irs"))
            {
                Retorno = true;
            }

            return Retorno;
        }

        /// <summary>
        /// Runs on the window thread after each WebClient download. userstate holds the application
        /// file name, the local zip path and the server date as text. When the two extensions
        /// differ, the zip is unpacked into DownloadPath and then deleted. Otherwise the downloaded
        /// file is the archive itself: images and IRS archives are renamed to their stamped name,
        /// and the file gets the server date as its last-write time. Errors are swallowed, but the
        /// file still counts as downloaded.
        /// </summary>
        void cl_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {

            string fname = "";
            // Held true until the unpack or rename is done, so DoWork waits before it starts the
            // next download into the same folder.
            mUnzipping = true;
            try
            {
                List<string> userstate = (List<string>)e.UserState;
                fname = userstate[0];
                string fl = userstate[1];
                DateTime fdate = JALRIDORActualizacoes2Comon.MainMod.drdatetime(userstate[2]);

                // Example: FileName wapp.exe with path ...\wapp.zip differs in extension, so the
                // zip is unpacked. FileName irs.zip with ...\irs.zip matches, so the file is kept
                // and renamed.
                if (Path.GetExtension(fname).ToLower() != Path.GetExtension(fl).ToLower())
                {
                    C1ZipFile cZip = new C1ZipFile(fl);
                    cZip.Entries.ExtractFolder(conf.DownloadPath);
                    cZip.Close();
                    System.IO.File.Delete(fl);
                }
                else
                {
                    if (isFicheiroImagensIRS(fname))
                    {
                        System.IO.File.Move(string.Format("{0}\\{1}", conf.DownloadPath, fname), string.Format("{0}\\{1}", conf.DownloadPath, getImagensIrsFileName(fname, fdate)));
                        fname = getImagensIrsFileName(fname, fdate);
                    }
                    System.IO.File.SetLastWriteTime(string.Format("{0}\\{1}", conf.DownloadPath, fname), fdate);
                }


            }
            catch { }
            mUnzipping = false;

            totFilesDownloaded += 1;

            // Only the last completion of a run refreshes the list and turns the download watcher
            // back on.
            if (totFilesDownloaded == totFilesToDownload)
            {
                try
                {
                    fraProgress.Visible = false;
                    RefreshDownloadedFiles();
                    fswDownloadDir.EnableRaisingEvents = true;

                }
                catch { }
            }




        }

        /// <summary>
        /// Shows the current file's percentage; an error setting the bar is ignored.
        /// </summary>
        void cl_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                pgFileAct.Value = e.ProgressPercentage;
            }
            catch { }
        }

        /// <summary>
        /// The watcher is off during the refresh because RefreshDownloadedFiles itself deletes
        /// unknown files in this folder, which would raise new events.
        /// </summary>
        private void fswDownloadDir_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                fswDownloadDir.EnableRaisingEvents = false;
                RefreshDownloadedFiles();
                fswDownloadDir.EnableRaisingEvents = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs on the window thread once DoWork has started its last download, which may still be
        /// transferring. It resumes the Agenda timer and the base-folder watcher; each tick returns
        /// at once while isDownloadInProcess is true. It then spins on DoEvents until the WebClient
        /// is idle and every queued file has completed. Finally it refreshes the waiting list and
        /// offers to run the support package if that file changed.
        /// </summary>
        private void backDownload_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            statusBar.Text = "";

            tmrActDB.Start();
            fswClientDir.EnableRaisingEvents = true;

            while (isDownloadInProcess())
            {
                Application.DoEvents();
            }

            while (totFilesDownloaded != totFilesToDownload)
            {
                Application.DoEvents();
            }

            RefreshDownloadedFiles();
            fraProgress.Visible = false;



            PedeExecSuporte();



        }

        /// <summary>
        /// When checkExecSuporte reports that WSuporte.exe in DownloadPath differs from the last
        /// recorded run, asks the user first. On OK it stops a running service and waits, runs
        /// WSuporte.exe and waits for it, then stores the file's timestamp in
        /// conf.LastSuporteUpdate and saves it. The prompt therefore does not return until a
        /// different file arrives, or until a run fails before the save. A service that was running
        /// is started again and waited for.
        /// </summary>
        void PedeExecSuporte()
        {
            if (checkExecSuporte())
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.AppendLine("Para poder disponibilizar as atualizações, tem que atualizar o suporte das mesmas neste computador.");
                sb.AppendLine("Caso existam outras aplicações JALRIDOR abertas, recomendamos que as mesmas sejam fechadas, caso contrário será necessário reiniciar.");
                sb.AppendLine("Não poderá agendar atualização da base de dados enquanto este procedimento não for executado.");
                DialogResult resp = MessageBox.Show(sb.ToString(), "Atualização do suporte das aplicações", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (resp == DialogResult.OK)
                {
                    bool Servico = (srvController.Status == System.ServiceProcess.ServiceControllerStatus.Running);
                    if (Servico)
                    {
                        try
                        {
                            srvController.Stop();
                            srvController.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped);
                        }
                        catch { }
                    }

                    string fname = string.Format("{0}\\{1}", conf.DownloadPath, "WSuporte.exe");

                    try
                    {
                        Process proc = Process.Start(fname);
                        proc.WaitForExit();
                        FileInfo finfo = new FileInfo(fname);
                        conf.LastSuporteUpdate = JALRIDORActualizacoes2Comon.MainMod.DateTimeToString(finfo.LastWriteTime);
                        conf.SaveConfig();
                    }
                    catch { }

                    if (Servico)
                    {
                        srvController.Start();
                        srvController.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running);
                    }
                }

            }
        }

        /// <summary>
        /// Runs on the window thread. It sets the total bar, shows the file name in the status bar
        /// and selects its row. The percentage counts files started, not bytes.
        /// </summary>
        private void backDownload_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            try
            {
                pgTotal.Value = e.ProgressPercentage;
            }
            catch { }
            pgTotal.Refresh();

            string file = e.UserState.ToString();
            statusBar.Text = string.Format("Fazendo download de: {0}", file);
            eLvwListaServer.setSelectedItem(file);

        }

        /// <summary>
        /// Runs on a worker thread and starts the downloads one at a time. For each file it reports
        /// progress, then waits in 250 ms steps until the WebClient is idle and the previous file
        /// has been unpacked. It then starts an asynchronous download from
        /// DownloadURL/FileNameSExt.zip to the local zip path. It returns once the last download
        /// has started, not finished. With 4 files the reports are 25, 50, 75 and 100, sent as each
        /// file starts.
        /// </summary>
        private void backDownload_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            fswDownloadDir.EnableRaisingEvents = false;
            List<DownloadFile> lstfiles = (List<DownloadFile>)e.Argument;
            for (int i = 0; i < lstfiles.Count; i++)
            {
                mCurrentDownloadFile = lstfiles[i].FileName;

                double pct = (((double)(i + 1) / (double)lstfiles.Count) * 100);
                backDownload.ReportProgress((int)pct, lstfiles[i].FileName);

                while (mWebCl.IsBusy)
                {
                    JALRIDORActualizacoes2Comon.MainMod.Espera(250);
                }

                while (mUnzipping)
                {
                    JALRIDORActualizacoes2Comon.MainMod.Espera(250);
                }

                // The order matters: cl_DownloadFileCompleted reads the file name at index 0, the
                // local path at 1 and the date text at 2.
                List<string> userstate = new List<string>();
                userstate.Add(lstfiles[i].FileName);
                userstate.Add(lstfiles[i].DownloadFl);
                userstate.Add(lstfiles[i].FileDateTime.ToString("yyyy-MM-ddTHH:mm:ss.ff"));

                string f = string.Format("{0}/{1}.zip", conf.DownloadURL, lstfiles[i].FileNameSExt);
                // Uri throws when DownloadURL joined with the name is not an absolute URI.
                Uri fnameURL = new Uri(f);
                // Started on the window's thread, so that the download's events are raised there.
                this.Invoke((MethodInvoker)delegate { mWebCl.DownloadFileAsync(fnameURL, lstfiles[i].DownloadFl, userstate); });
            }

        }

        /// <summary>
        /// Verifica se se sugere que deve ser actualizado o suporte da aplicação
        /// </summary>
        bool checkExecSuporte()
        {
            // Compares WSuporte.exe's last-write time, as text from MainMod.DateTimeToString, with
            // conf.LastSuporteUpdate. Any difference gives true; an error gives false.
            bool Retorno = false;

            try
            {
                FileInfo f = new FileInfo(string.Format("{0}\\{1}", conf.DownloadPath, "WSuporte.exe"));
                string fdate = JALRIDORActualizacoes2Comon.MainMod.DateTimeToString(f.LastWriteTime);
                if (!fdate.Equals(conf.LastSuporteUpdate))
                {
                    Retorno = true;
                }
            }
            catch { }

            return Retorno;

        }

        /// <summary>
        /// True while the WebClient is transferring or the worker is still starting files;
        /// tmrActDB_Tick and RunWorkerCompleted use it to wait.
        /// </summary>
        bool isDownloadInProcess()
        {
            bool Retorno = false;

            if (mWebCl != null)
            {
                if (mWebCl.IsBusy)
                {
                    Retorno = true;
                }
            }

            if (backDownload.IsBusy)
            {
                Retorno = true;
            }

            return Retorno;
        }


        /// <summary>
        /// Mirrors a check on one downloaded row to every other row of the same Parent group,
        /// comparing Parent in lower case. The handler is detached meanwhile, so the changes it
        /// makes do not call it again. A row without a Parent changes alone.
        /// </summary>
        void eLvwDownloadedFiles_ItemCheck(object sender, ItemCheckEventArgs e)
        {

            string f = eLvwDownloadedFiles.getColumnValue(e.Index, "FileName", true).ToString();
            JALRIDORActualizacoes2Comon.Aplicacao thisApp = mAppDownload[f.ToLower()];
            string parent = thisApp.Parent.ToLower();

            if (parent.Trim().Length == 0)
            {
                return;
            }

            eLvwDownloadedFiles.ItemCheck -= new ItemCheckEventHandler(eLvwDownloadedFiles_ItemCheck);

            bool checkVal = (e.NewValue == CheckState.Checked);
            for (int i = 0; i < eLvwDownloadedFiles.Items.Count; i++)
            {

                if (i != e.Index)
                {
                    if (mAppDownload[eLvwDownloadedFiles.getColumnValue(i, "FileName", true).ToString().ToLower()].Parent.ToLower().Equals(parent))
                    {
                        eLvwDownloadedFiles.Items[i].Checked = checkVal;
                    }
                }
            }

            eLvwDownloadedFiles.ItemCheck += new ItemCheckEventHandler(eLvwDownloadedFiles_ItemCheck);

        }

        private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
        {
            butDownload_Refresh_Click(null, null);
        }

       

        private void downloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            butDownload_Click(null, null);
        }

        private void actualizarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            butLocFiles_Refresh_Click(null, null);
        }

        private void eliminarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            butLocFiles_Delete_Click(null, null);
        }

        /// <summary>
        /// Avalia se existem versões diferentes para uma versão descarregada
        /// e coloca a vermelho as do mesmo grupo
        /// </summary>
        void VerificaFicheirosParaDisponibilizar()
        {

            try
            {
                // Handles each row that belongs to a group but is not the group's parent file
                // itself. If any row of the same group has a different FileVer, the whole group is
                // painted red. Example: members at 2.3.15 and 2.3.14 turn every row of that group
                // red, while a group whose files all show one version keeps its colour. Colours
                // don't carry over, as the list is rebuilt before each pass.
                for (int i = 0; i < eLvwDownloadedFiles.Items.Count; i++)
                {
                    string f = eLvwDownloadedFiles.getColumnValue(i, "FileName", true).ToString();
                    string fvr = eLvwDownloadedFiles.getColumnValue(i, "FileVer", true).ToString();
                    if (eLvwDownloadedFiles.getColumnValue(i, "Parent", true).ToString().Length > 0)
                    {
                        if (!f.Equals(eLvwDownloadedFiles.getColumnValue(i, "Parent", true)))
                        {
                            bool existeMaisRecente = false;

                            for (int j = 0; j < eLvwDownloadedFiles.Items.Count; j++)
                            {
                                if (eLvwDownloadedFiles.getColumnValue(i, "Parent", true).Equals(eLvwDownloadedFiles.getColumnValue(j, "Parent", true)))
                                {
                                    if (!eLvwDownloadedFiles.getColumnValue(j, "FileVer", true).Equals(eLvwDownloadedFiles.getColumnValue(i, "FileVer", true)) )
                                    {
                                        existeMaisRecente = true;
                                        break;
                                    }
                                }
                            }

                            if (existeMaisRecente)
                            {
                                for (int j = 0; j < eLvwDownloadedFiles.Items.Count; j++)
                                {
                                    if (eLvwDownloadedFiles.getColumnValue(i, "Parent", true).Equals(eLvwDownloadedFiles.getColumnValue(j, "Parent", true)))
                                    {
                                        eLvwDownloadedFiles.Items[j].BackColor = Color.Red;
                                    }
                                }
                            }
                        }
                    }


                }
            }
            catch { }



        }

        /// <summary>
        /// A rename also rebuilds the list; here the watcher's events stay on during the refresh.
        /// </summary>
        private void fswDownloadDir_Renamed(object sender, System.IO.RenamedEventArgs e)
        {
            try
            {
                RefreshDownloadedFiles();           
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Exits when another process with the same name runs in the same Windows session; copies
        /// running in other sessions are allowed.
        /// </summary>
        private void frmActualizacoesSCM_Load(object sender, EventArgs e)
        {            
            Process curProc = Process.GetCurrentProcess();
            Process[] procs = Process.GetProcesses();

            foreach (Process proc in procs)
            { 
                if (curProc.Id != proc.Id)
                {
                    if (curProc.ProcessName == proc.ProcessName)
                    {
                        if (proc.SessionId == curProc.SessionId)
                        {
                            MessageBox.Show("Não pode abrir duas vezes este aplicativo!", "Actualizações Server", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            Application.Exit();
                            return;
                        }
                    }
                }
            }
            curProc.Dispose();

        }

        /// <summary>
        /// Downloads the service installer from DownloadURL into BaseDir\ServerUpdate with a
        /// blocking WebClient call and asks for confirmation. On OK it stops the service and waits
        /// until Stopped, starts the installer and closes this form. A failed download or service
        /// call is swallowed and only resets the cursor. CheckServiceUpdate also calls this method.
        /// </summary>
        private void butServerUpdate_Click(object sender, EventArgs e)
        {
            string destDir = string.Format("{0}\\ServerUpdate", conf.BaseDir);

            if (!Directory.Exists(destDir))
            {
                Directory.CreateDirectory(destDir);
            }

            this.Cursor = Cursors.WaitCursor;

            try
            {

                string insXName = "SetupJalridorActualizacoesServer.exe";

                WebClient myWebClient = new WebClient();
                myWebClient.DownloadFile(string.Format("{0}//{1}", conf.DownloadURL, insXName), string.Format("{0}\\{1}", destDir, insXName));

                DialogResult result = MessageBox.Show("No instalador que será lançado, escolha a opção \"reparar\" e aguarde que o processo termine.\r\nNo fim, inicie o serviço de atualizações como normalmente o faz.", "Actualização do serviço", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    if (srvController.Status != System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        srvController.Stop();
                        srvController.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped);
                    }
                        
                    Process.Start(string.Format("{0}\\{1}", destDir, insXName));
                    this.Close();
                }
            }
            catch
            {
                this.Cursor = Cursors.Default;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// State per AppCall collected in tmrActDB_Tick and written back to the Agenda: the
        /// timestamps of the last IRS and images archives used, starting at MinValue until set.
        /// </summary>
        private class AgendaUpdateValues
        {
            public string AppCall = "";
            public DateTime LastIRS = DateTime.MinValue;
            public DateTime LastImgOfic = DateTime.MinValue;
        }

        /// <summary>
        /// One queued download: the application name, the local zip path, the server date used for
        /// the stamp and the last-write time, and the name without extension used in the URL.
        /// </summary>
        private class DownloadFile
        {
            public string FileName = "";
            public string DownloadFl = "";
            public DateTime FileDateTime = DateTime.MinValue;
            public string FileNameSExt = "";
        }

    }




}
