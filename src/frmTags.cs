/*
 * Fills the editors from the track's metadata when built and hands all seven values to the track's
 * Update, with its own Id, on OK; the dialog ends with OK only after that call returns without an
 * exception.
 */
using System;
using System.Windows.Forms;

namespace MCI
{
    /// <summary>
    /// Edits a loaded track's tags; OK stores them through cAudio.Update, in the database and the file.
    /// </summary>
    public class frmTags : Form
    {
        private cAudio _data;

        private TableLayoutPanel tlpTags;
        private TextBox txtTitle;
        private TextBox txtArtist;
        private TextBox txtComposer;
        private TextBox txtGenre;
        private TextBox txtAlbum;
        private NumericUpDown nudYear;
        private NumericUpDown nudTrack;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// Values must fit the editor ranges set in InitializeComponent: 0 to Int16.MaxValue for
        /// the year, 0 to 255 for the track.
        /// </summary>
        public frmTags(cAudio data)
        {
            InitializeComponent();
            _data = data;
            Text = "Tags of " + data.MetaData.filename;
            txtTitle.Text = data.MetaData.title;
            txtArtist.Text = data.MetaData.artist;
            txtComposer.Text = data.MetaData.composer;
            txtGenre.Text = data.MetaData.genre;
            txtAlbum.Text = data.MetaData.album;
            nudYear.Value = data.MetaData.year;
            nudTrack.Value = data.MetaData.trck;
        }

        private void InitializeComponent()
        {
            this.tlpTags = new System.Windows.Forms.TableLayoutPanel();
            this.txtTitle = new System.Windows.Forms.TextBox();
            this.txtArtist = new System.Windows.Forms.TextBox();
            this.txtComposer = new System.Windows.Forms.TextBox();
            this.txtGenre = new System.Windows.Forms.TextBox();
            this.txtAlbum = new System.Windows.Forms.TextBox();
            this.nudYear = new System.Windows.Forms.NumericUpDown();
            this.nudTrack = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tlpTags.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpTags: a caption and an editor on each row
            // 
            this.tlpTags.ColumnCount = 2;
            this.tlpTags.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tlpTags.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTags.Dock = System.Windows.Forms.DockStyle.Top;
            this.tlpTags.Name = "tlpTags";
            this.tlpTags.Size = new System.Drawing.Size(360, 196);
            AddRow("Title:", this.txtTitle);
            AddRow("Artist:", this.txtArtist);
            AddRow("Composer:", this.txtComposer);
            AddRow("Genre:", this.txtGenre);
            AddRow("Album:", this.txtAlbum);
            AddRow("Year:", this.nudYear);
            AddRow("Track:", this.nudTrack);
            this.nudYear.Maximum = new decimal(Int16.MaxValue);
            this.nudTrack.Maximum = new decimal(byte.MaxValue);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(192, 204);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(273, 204);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // frmTags
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(360, 236);
            this.Controls.Add(this.tlpTags);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmTags";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.tlpTags.ResumeLayout(false);
            this.tlpTags.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// RowCount serves as the next free row: the first call puts Title in row 0 and raises
        /// RowCount to 1, so rows follow call order.
        /// </summary>
        private void AddRow(string caption, Control editor)
        {
            Label label = new Label();
            label.Text = caption;
            label.Anchor = System.Windows.Forms.AnchorStyles.Left;
            editor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpTags.Controls.Add(label, 0, this.tlpTags.RowCount);
            this.tlpTags.Controls.Add(editor, 1, this.tlpTags.RowCount);
            this.tlpTags.RowCount++;
        }

        /// <summary>
        /// The casts fit because the editors' maxima match Int16 and byte. On failure the dialog
        /// stays open, showing the message twice when there is no inner exception.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                _data.Update(_data.Id, txtTitle.Text, txtArtist.Text, txtComposer.Text, txtGenre.Text, txtAlbum.Text,
                    (Int16)nudYear.Value, (byte)nudTrack.Value);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + (ex.InnerException ?? ex).Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
