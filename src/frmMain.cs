/*
 * Drives the whole program from one window. Menu commands start a scan or the duplicate search on
 * a background thread through cApp.Application, whose events come back here to update the status
 * bar and refetch the grids. The form needs cApp.Application to exist before it is built; it
 * subscribes to the events in its constructor and detaches them on close. Picking a row in either
 * grid, or switching tabs, feeds the current record to the details panel.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace MCI
{
    /// <summary>
    /// The main window: the folder tree, the inventory and the duplicate groups on tabs, the details
    /// of the current track, and the commands that open a database, scan and search for duplicates.
    /// </summary>
    public class frmMain : Form
    {
        private MenuStrip msMain;
        private ToolStripMenuItem miFile;
        private ToolStripMenuItem miOpenDB;
        private ToolStripMenuItem miExit;
        private ToolStripMenuItem miFolders;
        private ToolStripMenuItem miRefreshDrives;
        private ToolStripMenuItem miUntickAll;
        private ToolStripMenuItem miInventory;
        private ToolStripMenuItem miScan;
        private ToolStripMenuItem miFindDuplicates;
        private ToolStripMenuItem miOptions;
        private ToolStripMenuItem miMP3;
        private ToolStripMenuItem miOGG;
        private ToolStripMenuItem miAAC;
        private TabControl tabMain;
        private TabPage tpFolders;
        private TabPage tpBrowse;
        private TabPage tpDuplicates;
        private ucFolders ucFolders1;
        private ucBrowse ucBrowse1;
        private ucDuplicates ucDuplicates1;
        private ucAudioInfo ucAudioInfo1;
        private StatusStrip ssMain;
        private ToolStripStatusLabel slStatus;
        private ToolStripStatusLabel slFolders;

        /// <summary>
        /// True while the duplicate search runs, so FileProcessed shows its progress.
        /// </summary>
        private bool bSearching;

        /// <summary>
        /// Menu ticks start from the saved settings. Calling the selection handler once sets the
        /// ticked-folder count and the Scan item's state before any tick is made, and ReloadData
        /// fills the grids from the database cApp opened.
        /// </summary>
        public frmMain()
        {
            InitializeComponent();
            miMP3.Checked = cApp.Application.bMP3;
            miOGG.Checked = cApp.Application.bOGG;
            miAAC.Checked = cApp.Application.bAAC;
            cApp.Application.ScanFolderCanged += app_ScanFolderCanged;
            cApp.Application.FileProcessing += app_FileProcessing;
            cApp.Application.FileProcessed += app_FileProcessed;
            cApp.Application.OperationFinished += app_OperationFinished;
            ucFolders1_OnSelectionChanged(null, EventArgs.Empty);
            ReloadData();
        }

        private void InitializeComponent()
        {
            this.msMain = new System.Windows.Forms.MenuStrip();
            this.miFile = new System.Windows.Forms.ToolStripMenuItem();
            this.miOpenDB = new System.Windows.Forms.ToolStripMenuItem();
            this.miExit = new System.Windows.Forms.ToolStripMenuItem();
            this.miFolders = new System.Windows.Forms.ToolStripMenuItem();
            this.miRefreshDrives = new System.Windows.Forms.ToolStripMenuItem();
            this.miUntickAll = new System.Windows.Forms.ToolStripMenuItem();
            this.miInventory = new System.Windows.Forms.ToolStripMenuItem();
            this.miScan = new System.Windows.Forms.ToolStripMenuItem();
            this.miFindDuplicates = new System.Windows.Forms.ToolStripMenuItem();
            this.miOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.miMP3 = new System.Windows.Forms.ToolStripMenuItem();
            this.miOGG = new System.Windows.Forms.ToolStripMenuItem();
            this.miAAC = new System.Windows.Forms.ToolStripMenuItem();
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tpFolders = new System.Windows.Forms.TabPage();
            this.tpBrowse = new System.Windows.Forms.TabPage();
            this.tpDuplicates = new System.Windows.Forms.TabPage();
            this.ucFolders1 = new MCI.ucFolders();
            this.ucBrowse1 = new MCI.ucBrowse();
            this.ucDuplicates1 = new MCI.ucDuplicates();
            this.ucAudioInfo1 = new MCI.ucAudioInfo();
            this.ssMain = new System.Windows.Forms.StatusStrip();
            this.slStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.slFolders = new System.Windows.Forms.ToolStripStatusLabel();
            this.msMain.SuspendLayout();
            this.tabMain.SuspendLayout();
            this.tpFolders.SuspendLayout();
            this.tpBrowse.SuspendLayout();
            this.tpDuplicates.SuspendLayout();
            this.ssMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // msMain
            // 
            this.msMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFile,
            this.miFolders,
            this.miInventory,
            this.miOptions});
            this.msMain.Name = "msMain";
            // 
            // miFile
            // 
            this.miFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miOpenDB,
            this.miExit});
            this.miFile.Name = "miFile";
            this.miFile.Text = "&File";
            // 
            // miOpenDB
            // 
            this.miOpenDB.Name = "miOpenDB";
            this.miOpenDB.Text = "&Open database...";
            this.miOpenDB.Click += new System.EventHandler(this.miOpenDB_Click);
            // 
            // miExit
            // 
            this.miExit.Name = "miExit";
            this.miExit.Text = "E&xit";
            this.miExit.Click += new System.EventHandler(this.miExit_Click);
            // 
            // miFolders
            // 
            this.miFolders.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miRefreshDrives,
            this.miUntickAll});
            this.miFolders.Name = "miFolders";
            this.miFolders.Text = "F&olders";
            // 
            // miRefreshDrives
            // 
            this.miRefreshDrives.Name = "miRefreshDrives";
            this.miRefreshDrives.Text = "&Refresh drives";
            this.miRefreshDrives.Click += new System.EventHandler(this.miRefreshDrives_Click);
            // 
            // miUntickAll
            // 
            this.miUntickAll.Name = "miUntickAll";
            this.miUntickAll.Text = "&Untick all";
            this.miUntickAll.Click += new System.EventHandler(this.miUntickAll_Click);
            // 
            // miInventory
            // 
            this.miInventory.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miScan,
            this.miFindDuplicates});
            this.miInventory.Name = "miInventory";
            this.miInventory.Text = "&Inventory";
            // 
            // miScan
            // 
            this.miScan.Name = "miScan";
            this.miScan.Text = "&Scan ticked folders";
            this.miScan.Click += new System.EventHandler(this.miScan_Click);
            // 
            // miFindDuplicates
            // 
            this.miFindDuplicates.Name = "miFindDuplicates";
            this.miFindDuplicates.Text = "Find &duplicates";
            this.miFindDuplicates.Click += new System.EventHandler(this.miFindDuplicates_Click);
            // 
            // miOptions
            // 
            this.miOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miMP3,
            this.miOGG,
            this.miAAC});
            this.miOptions.Name = "miOptions";
            this.miOptions.Text = "O&ptions";
            // 
            // miMP3
            // 
            this.miMP3.CheckOnClick = true;
            this.miMP3.Name = "miMP3";
            this.miMP3.Text = "MP3";
            this.miMP3.Click += new System.EventHandler(this.miFormat_Click);
            // 
            // miOGG
            // 
            this.miOGG.CheckOnClick = true;
            this.miOGG.Name = "miOGG";
            this.miOGG.Text = "OGG";
            this.miOGG.Click += new System.EventHandler(this.miFormat_Click);
            // 
            // miAAC
            // 
            this.miAAC.CheckOnClick = true;
            this.miAAC.Name = "miAAC";
            this.miAAC.Text = "AAC";
            this.miAAC.Click += new System.EventHandler(this.miFormat_Click);
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tpFolders);
            this.tabMain.Controls.Add(this.tpBrowse);
            this.tabMain.Controls.Add(this.tpDuplicates);
            this.tabMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndexChanged += new System.EventHandler(this.tabMain_SelectedIndexChanged);
            // 
            // tpFolders
            // 
            this.tpFolders.Controls.Add(this.ucFolders1);
            this.tpFolders.Name = "tpFolders";
            this.tpFolders.Text = "Folders";
            // 
            // tpBrowse
            // 
            this.tpBrowse.Controls.Add(this.ucBrowse1);
            this.tpBrowse.Name = "tpBrowse";
            this.tpBrowse.Text = "Browse";
            // 
            // tpDuplicates
            // 
            this.tpDuplicates.Controls.Add(this.ucDuplicates1);
            this.tpDuplicates.Name = "tpDuplicates";
            this.tpDuplicates.Text = "Duplicates";
            // 
            // ucFolders1
            // 
            this.ucFolders1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucFolders1.Name = "ucFolders1";
            this.ucFolders1.OnSelectionChanged += new MCI.ucFolders.SelectionChangedHandler(this.ucFolders1_OnSelectionChanged);
            // 
            // ucBrowse1
            // 
            this.ucBrowse1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucBrowse1.Name = "ucBrowse1";
            this.ucBrowse1.CurrentChanged += new System.EventHandler(this.grid_CurrentChanged);
            // 
            // ucDuplicates1
            // 
            this.ucDuplicates1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ucDuplicates1.Name = "ucDuplicates1";
            this.ucDuplicates1.CurrentChanged += new System.EventHandler(this.grid_CurrentChanged);
            // 
            // ucAudioInfo1
            // 
            this.ucAudioInfo1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ucAudioInfo1.Name = "ucAudioInfo1";
            // 
            // ssMain
            // 
            this.ssMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.slStatus,
            this.slFolders});
            this.ssMain.Name = "ssMain";
            // 
            // slStatus
            // 
            this.slStatus.Name = "slStatus";
            this.slStatus.Spring = true;
            this.slStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // slFolders
            // 
            this.slFolders.Name = "slFolders";
            // 
            // frmMain
            // 
            this.ClientSize = new System.Drawing.Size(800, 560);
            this.Controls.Add(this.tabMain);
            this.Controls.Add(this.ucAudioInfo1);
            this.Controls.Add(this.ssMain);
            this.Controls.Add(this.msMain);
            this.MainMenuStrip = this.msMain;
            this.Name = "frmMain";
            this.msMain.ResumeLayout(false);
            this.msMain.PerformLayout();
            this.tabMain.ResumeLayout(false);
            this.tpFolders.ResumeLayout(false);
            this.tpBrowse.ResumeLayout(false);
            this.tpDuplicates.ResumeLayout(false);
            this.ssMain.ResumeLayout(false);
            this.ssMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// cApp.Application outlives this form, so the handlers are detached to stop its events
        /// reaching a closed window.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            cApp.Application.ScanFolderCanged -= app_ScanFolderCanged;
            cApp.Application.FileProcessing -= app_FileProcessing;
            cApp.Application.FileProcessed -= app_FileProcessed;
            cApp.Application.OperationFinished -= app_OperationFinished;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Shows the open database in the title and reloads both grids from it.
        /// </summary>
        private void ReloadData()
        {
            Text = "MCI - " + cApp.Application.db.GetDBFileName();
            // The title shows the file name even when no connection is open; only a connected
            // database is fetched into the grids.
            if (!cApp.Application.db.isConnected()) return;
            ucBrowse1.Fetch();
            ucDuplicates1.Fetch();
        }

        private void ShowStatus(string text)
        {
            // Events are raised on the operation's thread, so the label is set through BeginInvoke
            // on the UI thread; the call does not wait.
            BeginInvoke((MethodInvoker)delegate { slStatus.Text = text; });
        }

        /// <summary>
        /// Runs a scan or the duplicate search off the UI thread; OperationFinished ends it.
        /// </summary>
        private void RunOperation(ThreadStart operation)
        {
            // Inventory and File stay off until OperationFinished, so no second operation or
            // database switch starts while one runs; Options stays enabled.
            miInventory.Enabled = miFile.Enabled = false;
            Thread t = new Thread(delegate ()
            {
                try { operation(); }
                catch (Exception ex)
                {
                    BeginInvoke((MethodInvoker)delegate { MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error); });
                    // A failure passes What 0, which matches neither operation: the menus come
                    // back and bSearching clears, but the status text and grids stay as they were.
                    app_OperationFinished(this, new OperationFinishedEventArgs(0));
                }
            });
            // A background thread doesn't keep the process alive once the main window has closed.
            t.IsBackground = true;
            t.Start();
        }

        private void app_ScanFolderCanged(object sender, ScanFolderCangedEventArgs e)
        {
            ShowStatus("Scanning " + e.Folder);
        }

        private void app_FileProcessing(object sender, FileProcessingEventArgs e)
        {
            ShowStatus("Processing " + e.FileName);
        }

        private void app_FileProcessed(object sender, FileProcessedEventArgs e)
        {
            MetaDataEx md = e.data.MetaData;
            // During the search the status text reads rsv1 as tracks left, composer as time left
            // and rsv as the next group id; a scan reports quality 0 as skipped because Scan
            // stores only files with nonzero quality.
            if (bSearching)
                ShowStatus("Checked " + md.filename + ": " + md.rsv1 + " tracks left, " + md.composer + " left, next group " + md.rsv);
            else
                ShowStatus(md.quality == 0 ? "Skipped " + md.filename : "Stored " + md.filename);
        }

        private void app_OperationFinished(object sender, OperationFinishedEventArgs e)
        {
            BeginInvoke((MethodInvoker)delegate
            {
                bSearching = false;
                miInventory.Enabled = miFile.Enabled = true;
                // Only the grid matching the finished operation is fetched again, so new rows or
                // groups appear.
                if (e.What == cApp.OP_SCAN) { slStatus.Text = "Scan finished"; ucBrowse1.Fetch(); }
                else if (e.What == cApp.OP_DUPLICATES) { slStatus.Text = "Duplicate search finished"; ucDuplicates1.Fetch(); }
            });
        }

        private void grid_CurrentChanged(object sender, EventArgs e)
        {
            // Both grids share this handler, and the selected tab decides whose current row the
            // details panel shows; on the Folders tab it is cleared.
            if (tabMain.SelectedTab == tpBrowse) ucAudioInfo1.DataSource = ucBrowse1.Current;
            else if (tabMain.SelectedTab == tpDuplicates) ucAudioInfo1.DataSource = ucDuplicates1.Current;
            else ucAudioInfo1.DataSource = null;
        }

        private void tabMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switching tabs shows the current row of the newly selected grid.
            grid_CurrentChanged(sender, e);
        }

        private void ucFolders1_OnSelectionChanged(object source, EventArgs e)
        {
            slFolders.Text = ucFolders1.Folders.Count + " folder(s) ticked";
            miScan.Enabled = ucFolders1.Folders.Count > 0;
        }

        private void miOpenDB_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "Open MCI database";
            dlg.Filter = "MCI database (*.db)|*.db|All files (*.*)|*.*";
            // Lets the user give the name of a file that doesn't exist yet.
            dlg.CheckFileExists = false;
            if (dlg.ShowDialog(this) != DialogResult.OK) return;
            cApp.Application.db.SetDBFileName(dlg.FileName);
            ReloadData();
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void miRefreshDrives_Click(object sender, EventArgs e)
        {
            ucFolders1.UpdateFolders();
        }

        private void miUntickAll_Click(object sender, EventArgs e)
        {
            // The count and the Scan item are refreshed here after unticking.
            ucFolders1.UnCheckFolders();
            ucFolders1_OnSelectionChanged(sender, e);
        }

        private void miScan_Click(object sender, EventArgs e)
        {
            // The worker gets a copy of the ticked folders, so ticking in the tree during a scan
            // doesn't change its list.
            List<string> folders = new List<string>(ucFolders1.Folders);
            RunOperation(delegate () { cApp.Application.Scan(folders); });
        }

        private void miFindDuplicates_Click(object sender, EventArgs e)
        {
            // Set before the thread starts, so the very first processed track already shows search
            // progress.
            bSearching = true;
            RunOperation(cApp.Application.FindDuplicates);
        }

        private void miFormat_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already flipped the clicked item, so all three ticks are written;
            // each setter saves, so one click saves three times.
            cApp.Application.bMP3 = miMP3.Checked;
            cApp.Application.bOGG = miOGG.Checked;
            cApp.Application.bAAC = miAAC.Checked;
        }
    }
}
