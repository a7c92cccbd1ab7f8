/*
 * Shows inventory rows in a read-only, full-row-select grid under a filter bar. Apply, or Enter in
 * the value box, calls Fetch, which passes the chosen filter kind and the typed text to the
 * database object. Rebinding and moving the current cell both raise CurrentChanged, so a listener
 * reading Current sees the row in view. The context-menu handlers turn the selected rows into
 * track ids, act on them through cAudio, and fetch again so the grid shows the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace MCI
{
    /// <summary>
    /// The inventory grid with its filter. Fetch hands the filter to cDB, which sets DataSource;
    /// the context menu edits, moves and deletes the selected tracks.
    /// </summary>
    public class ucBrowse : UserControl
    {
        /// <summary>
        /// Raised when the grid's current row changes, and when its rows are reloaded.
        /// </summary>
        public event EventHandler CurrentChanged;

        private System.ComponentModel.IContainer components;
        private Panel pnlFilter;
        private Label lblFilter;
        protected ComboBox cbFilterType;
        private TextBox txtFilterValue;
        private Button btnFilter;
        private DataGridView dgvData;
        private ContextMenuStrip contextData;
        private ToolStripMenuItem miEdit;
        private ToolStripMenuItem miMove;
        private ToolStripMenuItem miDelete;

        public ucBrowse()
        {
            InitializeComponent();
            // The item texts are the filter kinds Fetch passes on as FilterType. ucDuplicates
            // relies on this list being filled before its constructor body inserts "groupid".
            cbFilterType.Items.AddRange(new object[] { "filename", "title", "artist", "album", "genre", "year", "composer", "codec", "quality", "bitrate" });
            // A DropDownList with no selection has an empty Text, so this makes "filename" the
            // kind the first Fetch uses.
            cbFilterType.SelectedIndex = 0;
        }

        /// <summary>
        /// The grid is added before the filter panel because WinForms docks the last-added control
        /// first. The panel therefore takes the top 30 pixels and the grid fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlFilter = new System.Windows.Forms.Panel();
            this.lblFilter = new System.Windows.Forms.Label();
            this.cbFilterType = new System.Windows.Forms.ComboBox();
            this.txtFilterValue = new System.Windows.Forms.TextBox();
            this.btnFilter = new System.Windows.Forms.Button();
            this.dgvData = new System.Windows.Forms.DataGridView();
            this.contextData = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.miMove = new System.Windows.Forms.ToolStripMenuItem();
            this.miDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlFilter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).BeginInit();
            this.contextData.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlFilter
            // 
            this.pnlFilter.Controls.Add(this.lblFilter);
            this.pnlFilter.Controls.Add(this.cbFilterType);
            this.pnlFilter.Controls.Add(this.txtFilterValue);
            this.pnlFilter.Controls.Add(this.btnFilter);
            this.pnlFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFilter.Name = "pnlFilter";
            this.pnlFilter.Size = new System.Drawing.Size(657, 30);
            // 
            // lblFilter
            // 
            this.lblFilter.AutoSize = true;
            this.lblFilter.Location = new System.Drawing.Point(3, 8);
            this.lblFilter.Name = "lblFilter";
            this.lblFilter.Text = "Filter:";
            // 
            // cbFilterType
            // 
            this.cbFilterType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFilterType.Location = new System.Drawing.Point(45, 4);
            this.cbFilterType.Name = "cbFilterType";
            this.cbFilterType.Size = new System.Drawing.Size(110, 21);
            this.cbFilterType.TabIndex = 0;
            // 
            // txtFilterValue
            // 
            this.txtFilterValue.Location = new System.Drawing.Point(161, 4);
            this.txtFilterValue.Name = "txtFilterValue";
            this.txtFilterValue.Size = new System.Drawing.Size(200, 20);
            this.txtFilterValue.TabIndex = 1;
            this.txtFilterValue.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFilterValue_KeyDown);
            // 
            // btnFilter
            // 
            this.btnFilter.Location = new System.Drawing.Point(367, 3);
            this.btnFilter.Name = "btnFilter";
            this.btnFilter.Size = new System.Drawing.Size(75, 23);
            this.btnFilter.TabIndex = 2;
            this.btnFilter.Text = "Apply";
            this.btnFilter.Click += new System.EventHandler(this.btnFilter_Click);
            // 
            // dgvData
            // 
            this.dgvData.AllowUserToAddRows = false;
            this.dgvData.AllowUserToDeleteRows = false;
            this.dgvData.ContextMenuStrip = this.contextData;
            this.dgvData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvData.Name = "dgvData";
            this.dgvData.ReadOnly = true;
            this.dgvData.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvData.TabIndex = 3;
            this.dgvData.CurrentCellChanged += new System.EventHandler(this.dgvData_CurrentCellChanged);
            // 
            // contextData
            // 
            this.contextData.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miEdit,
            this.miMove,
            this.miDelete});
            this.contextData.Name = "contextData";
            // 
            // miEdit
            // 
            this.miEdit.Name = "miEdit";
            this.miEdit.Text = "Edit tags...";
            this.miEdit.Click += new System.EventHandler(this.miEdit_Click);
            // 
            // miMove
            // 
            this.miMove.Name = "miMove";
            this.miMove.Text = "Move...";
            this.miMove.Click += new System.EventHandler(this.miMove_Click);
            // 
            // miDelete
            // 
            this.miDelete.Name = "miDelete";
            this.miDelete.Text = "Delete";
            this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
            // 
            // ucBrowse
            // 
            this.Controls.Add(this.dgvData);
            this.Controls.Add(this.pnlFilter);
            this.Name = "ucBrowse";
            this.Size = new System.Drawing.Size(657, 267);
            this.pnlFilter.ResumeLayout(false);
            this.pnlFilter.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvData)).EndInit();
            this.contextData.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public object DataSource
        {
            get { return dgvData.DataSource; }
            set
            {
                dgvData.DataSource = value;
                // Raised after binding, so handlers reading Current already see the new rows. An
                // empty source gives them null.
                OnCurrentChanged();
            }
        }

        /// <summary>
        /// The row in view (a DataRowView), or null when the grid has none.
        /// </summary>
        public object Current
        {
            get { return dgvData.CurrentRow == null ? null : dgvData.CurrentRow.DataBoundItem; }
        }

        public string FilterType
        {
            get { return cbFilterType.Text; }
            set { cbFilterType.SelectedItem = value; }
        }

        public string FilterValue
        {
            get { return txtFilterValue.Text; }
            set { txtFilterValue.Text = value; }
        }

        /// <summary>
        /// Reloads the rows with the current filter.
        /// </summary>
        public virtual void Fetch()
        {
            cApp.Application.db.FetchData(this, FilterType, FilterValue);
        }

        /// <summary>
        /// Needs rows bound as DataRowView with an id column. Edit and move use only ids[0], the
        /// first entry of SelectedRows, which need not be the current row.
        /// </summary>
        private List<int> SelectedIds()
        {
            List<int> ids = new List<int>();
            foreach (DataGridViewRow row in dgvData.SelectedRows)
            {
                ids.Add(Convert.ToInt32(((DataRowView)row.DataBoundItem)["id"]));
            }
            return ids;
        }

        private void OnCurrentChanged()
        {
            if (CurrentChanged != null) CurrentChanged(this, EventArgs.Empty);
        }

        private void dgvData_CurrentCellChanged(object sender, EventArgs e)
        {
            OnCurrentChanged();
        }

        private void btnFilter_Click(object sender, EventArgs e)
        {
            Fetch();
        }

        private void txtFilterValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter) Fetch();
        }

        private void miEdit_Click(object sender, EventArgs e)
        {
            List<int> ids = SelectedIds();
            if (ids.Count == 0) return;
            cAudio data = new cAudio();
            data.Load(ids[0]);
            using (frmTags dlg = new frmTags(data))
            {
                // Fetches only on OK, so a cancelled edit leaves the grid and its current row as
                // they were.
                if (dlg.ShowDialog(this) == DialogResult.OK) Fetch();
            }
        }

        private void miMove_Click(object sender, EventArgs e)
        {
            List<int> ids = SelectedIds();
            if (ids.Count == 0) return;
            string path = cApp.Application.db.FetchFilePath(ids[0]);
            FolderBrowserDialog fldDlg = new FolderBrowserDialog();
            fldDlg.Description = "Move " + path + " to folder:";
            fldDlg.SelectedPath = Path.GetDirectoryName(path);
            if (fldDlg.ShowDialog(this) != DialogResult.OK) return;
            // InputBox also returns an empty string on Cancel, so cancelling here still moves the
            // file under its old name.
            string name = Interaction.InputBox("New file name (empty keeps " + Path.GetFileName(path) + "):", "Move file", "");
            try
            {
                new cAudio().MoveToPath(ids[0], fldDlg.SelectedPath, name);
            }
            catch (Exception ex)
            {
                // With no inner exception, ex is used in its place, so the same message shows
                // twice, e.g. "Access denied\nAccess denied".
                MessageBox.Show(ex.Message + "\n" + (ex.InnerException ?? ex).Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Runs after a failure too, so the grid shows whatever the database now holds.
            Fetch();
        }

        private void miDelete_Click(object sender, EventArgs e)
        {
            List<int> ids = SelectedIds();
            if (ids.Count == 0) return;
            try
            {
                // One id goes to Delete, and several go to DeleteFiles as strings, so ids {4, 9}
                // become {"4", "9"}. EditTests show that both ask for confirmation and return
                // false on No.
                if (ids.Count == 1) new cAudio().Delete(ids[0]);
                else new cAudio().DeleteFiles(ids.ConvertAll(id => id.ToString()).ToArray());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + (ex.InnerException ?? ex).Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Fetch();
        }
    }
}
