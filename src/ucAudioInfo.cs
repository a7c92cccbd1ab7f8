/*
 * A Windows Forms user control that shows one audio file's details in a fixed grid of read-only
 * labels and two disabled check boxes inside a "File info" group box. The constructor builds the
 * controls. After that, the DataSource property is the only thing that changes what they show.
 * Each assignment removes every existing binding and blanks the fields. It then binds each field
 * to a named property of the new object, so the display follows that object through Windows Forms
 * data binding.
 */
using System.Drawing;
using System.Drawing.Text;
using System.ComponentModel;
using System.Windows.Forms;

namespace MCI {
	public class ucAudioInfo : System.Windows.Forms.UserControl  {
		#region Data
		/// <summary>
		/// The object most recently assigned through DataSource. Every binding created in the
		/// setter points at this object.
		/// </summary>
		private object _datasource;
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.GroupBox grFileInfo;
		private System.Windows.Forms.Label lblGenre;
		private System.Windows.Forms.Label lblGenreL;
		private System.Windows.Forms.Label lblAlbum;
		private System.Windows.Forms.Label lblAlbumL;
		private System.Windows.Forms.Label lblPath;
		private System.Windows.Forms.Label lblPathL;
		private System.Windows.Forms.Label lblComposer;
		private System.Windows.Forms.Label lblComposerL;
		private System.Windows.Forms.Label lblYear;
		private System.Windows.Forms.Label lblYearL;
		private System.Windows.Forms.Label lblChannel;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lblTrack;
		private System.Windows.Forms.Label lblTrackL;
		private System.Windows.Forms.Label lblCodec;
		private System.Windows.Forms.Label lblCodecL;
		private System.Windows.Forms.Label lblSize;
		private System.Windows.Forms.Label lblSizeL;
		private System.Windows.Forms.Label lblLength;
		private System.Windows.Forms.Label lblLengthL;
		/// <summary>
		/// This box and its caption start hidden. The setter still binds and resets it like the
		/// visible fields.
		/// </summary>
		private System.Windows.Forms.CheckBox chkSent;
		private System.Windows.Forms.Label lblSentL;
		private System.Windows.Forms.Label lblCheckedL;
		private System.Windows.Forms.CheckBox chkChecked;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
	#endregion

		#region Construction
		/// <summary>
		/// DataSource must only be set after this runs, because its setter uses the labels created
		/// here.
		/// </summary>
		public ucAudioInfo() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		#endregion
		
		#region util

		/// <summary>
		/// The placeholder texts such as "path" show only until DataSource is first assigned. Any
		/// assignment, even null, replaces them with empty text.
		/// </summary>
		private void InitializeComponent()
		{
			this.grFileInfo = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.lblCheckedL = new System.Windows.Forms.Label();
			this.chkChecked = new System.Windows.Forms.CheckBox();
			this.lblSentL = new System.Windows.Forms.Label();
			this.chkSent = new System.Windows.Forms.CheckBox();
			this.lblCodec = new System.Windows.Forms.Label();
			this.lblCodecL = new System.Windows.Forms.Label();
			this.lblSize = new System.Windows.Forms.Label();
			this.lblSizeL = new System.Windows.Forms.Label();
			this.lblLength = new System.Windows.Forms.Label();
			this.lblLengthL = new System.Windows.Forms.Label();
			this.lblChannel = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lblTrack = new System.Windows.Forms.Label();
			this.lblTrackL = new System.Windows.Forms.Label();
			this.lblYear = new System.Windows.Forms.Label();
			this.lblYearL = new System.Windows.Forms.Label();
			this.lblComposer = new System.Windows.Forms.Label();
			this.lblComposerL = new System.Windows.Forms.Label();
			this.lblGenre = new System.Windows.Forms.Label();
			this.lblGenreL = new System.Windows.Forms.Label();
			this.lblAlbum = new System.Windows.Forms.Label();
			this.lblAlbumL = new System.Windows.Forms.Label();
			this.lblPath = new System.Windows.Forms.Label();
			this.lblPathL = new System.Windows.Forms.Label();
			this.grFileInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// grFileInfo
			// 
			this.grFileInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.grFileInfo.Controls.Add(this.label2);
			this.grFileInfo.Controls.Add(this.label1);
			this.grFileInfo.Controls.Add(this.lblCheckedL);
			this.grFileInfo.Controls.Add(this.chkChecked);
			this.grFileInfo.Controls.Add(this.lblSentL);
			this.grFileInfo.Controls.Add(this.chkSent);
			this.grFileInfo.Controls.Add(this.lblCodec);
			this.grFileInfo.Controls.Add(this.lblCodecL);
			this.grFileInfo.Controls.Add(this.lblSize);
			this.grFileInfo.Controls.Add(this.lblSizeL);
			this.grFileInfo.Controls.Add(this.lblLength);
			this.grFileInfo.Controls.Add(this.lblLengthL);
			this.grFileInfo.Controls.Add(this.lblChannel);
			this.grFileInfo.Controls.Add(this.label4);
			this.grFileInfo.Controls.Add(this.lblTrack);
			this.grFileInfo.Controls.Add(this.lblTrackL);
			this.grFileInfo.Controls.Add(this.lblYear);
			this.grFileInfo.Controls.Add(this.lblYearL);
			this.grFileInfo.Controls.Add(this.lblComposer);
			this.grFileInfo.Controls.Add(this.lblComposerL);
			this.grFileInfo.Controls.Add(this.lblGenre);
			this.grFileInfo.Controls.Add(this.lblGenreL);
			this.grFileInfo.Controls.Add(this.lblAlbum);
			this.grFileInfo.Controls.Add(this.lblAlbumL);
			this.grFileInfo.Controls.Add(this.lblPath);
			this.grFileInfo.Controls.Add(this.lblPathL);
			this.grFileInfo.Location = new System.Drawing.Point(0, 0);
			this.grFileInfo.Name = "grFileInfo";
			this.grFileInfo.Size = new System.Drawing.Size(645, 82);
			this.grFileInfo.TabIndex = 3;
			this.grFileInfo.TabStop = false;
			this.grFileInfo.Text = "File info";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(507, 30);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(43, 14);
			this.label2.TabIndex = 25;
			this.label2.Text = "sec";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(507, 46);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(43, 14);
			this.label1.TabIndex = 24;
			this.label1.Text = "KBytes";
			// 
			// lblCheckedL
			// 
			this.lblCheckedL.Location = new System.Drawing.Point(561, 30);
			this.lblCheckedL.Name = "lblCheckedL";
			this.lblCheckedL.Size = new System.Drawing.Size(55, 14);
			this.lblCheckedL.TabIndex = 23;
			this.lblCheckedL.Text = "Checked:";
			// 
			// chkChecked
			// 
			this.chkChecked.Enabled = false;
			this.chkChecked.Location = new System.Drawing.Point(616, 30);
			this.chkChecked.Margin = new System.Windows.Forms.Padding(0);
			this.chkChecked.Name = "chkChecked";
			this.chkChecked.Size = new System.Drawing.Size(21, 15);
			this.chkChecked.TabIndex = 22;
			this.chkChecked.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.chkChecked.UseVisualStyleBackColor = true;
			// 
			// lblSentL
			// 
			this.lblSentL.Location = new System.Drawing.Point(561, 57);
			this.lblSentL.Name = "lblSentL";
			this.lblSentL.Size = new System.Drawing.Size(37, 14);
			this.lblSentL.TabIndex = 21;
			this.lblSentL.Text = "Sent:";
			this.lblSentL.Visible = false;
			// 
			// chkSent
			// 
			this.chkSent.Enabled = false;
			this.chkSent.Location = new System.Drawing.Point(616, 56);
			this.chkSent.Margin = new System.Windows.Forms.Padding(0);
			this.chkSent.Name = "chkSent";
			this.chkSent.Size = new System.Drawing.Size(21, 15);
			this.chkSent.TabIndex = 20;
			this.chkSent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.chkSent.UseVisualStyleBackColor = true;
			this.chkSent.Visible = false;
			// 
			// lblCodec
			// 
			this.lblCodec.Location = new System.Drawing.Point(460, 58);
			this.lblCodec.Name = "lblCodec";
			this.lblCodec.Size = new System.Drawing.Size(50, 14);
			this.lblCodec.TabIndex = 18;
			this.lblCodec.Text = "codec";
			this.lblCodec.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblCodecL
			// 
			this.lblCodecL.AutoSize = true;
			this.lblCodecL.Location = new System.Drawing.Point(412, 59);
			this.lblCodecL.Name = "lblCodecL";
			this.lblCodecL.Size = new System.Drawing.Size(41, 13);
			this.lblCodecL.TabIndex = 17;
			this.lblCodecL.Text = "Codec:";
			// 
			// lblSize
			// 
			this.lblSize.Location = new System.Drawing.Point(460, 45);
			this.lblSize.Name = "lblSize";
			this.lblSize.Size = new System.Drawing.Size(41, 14);
			this.lblSize.TabIndex = 16;
			this.lblSize.Text = "size";
			this.lblSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblSizeL
			// 
			this.lblSizeL.AutoSize = true;
			this.lblSizeL.Location = new System.Drawing.Point(412, 46);
			this.lblSizeL.Name = "lblSizeL";
			this.lblSizeL.Size = new System.Drawing.Size(30, 13);
			this.lblSizeL.TabIndex = 15;
			this.lblSizeL.Text = "Size:";
			// 
			// lblLength
			// 
			this.lblLength.Location = new System.Drawing.Point(460, 30);
			this.lblLength.Name = "lblLength";
			this.lblLength.Size = new System.Drawing.Size(41, 14);
			this.lblLength.TabIndex = 14;
			this.lblLength.Text = "length";
			this.lblLength.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblLengthL
			// 
			this.lblLengthL.AutoSize = true;
			this.lblLengthL.Location = new System.Drawing.Point(412, 31);
			this.lblLengthL.Name = "lblLengthL";
			this.lblLengthL.Size = new System.Drawing.Size(43, 13);
			this.lblLengthL.TabIndex = 13;
			this.lblLengthL.Text = "Length:";
			// 
			// lblChannel
			// 
			this.lblChannel.Location = new System.Drawing.Point(347, 58);
			this.lblChannel.Name = "lblChannel";
			this.lblChannel.Size = new System.Drawing.Size(50, 14);
			this.lblChannel.TabIndex = 12;
			this.lblChannel.Text = "channels";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(289, 58);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(54, 13);
			this.label4.TabIndex = 11;
			this.label4.Text = "Channels:";
			// 
			// lblTrack
			// 
			this.lblTrack.Location = new System.Drawing.Point(347, 44);
			this.lblTrack.Name = "lblTrack";
			this.lblTrack.Size = new System.Drawing.Size(50, 14);
			this.lblTrack.TabIndex = 10;
			this.lblTrack.Text = "track";
			// 
			// lblTrackL
			// 
			this.lblTrackL.AutoSize = true;
			this.lblTrackL.Location = new System.Drawing.Point(289, 45);
			this.lblTrackL.Name = "lblTrackL";
			this.lblTrackL.Size = new System.Drawing.Size(38, 13);
			this.lblTrackL.TabIndex = 9;
			this.lblTrackL.Text = "Track:";
			// 
			// lblYear
			// 
			this.lblYear.Location = new System.Drawing.Point(347, 29);
			this.lblYear.Name = "lblYear";
			this.lblYear.Size = new System.Drawing.Size(50, 14);
			this.lblYear.TabIndex = 8;
			this.lblYear.Text = "year";
			// 
			// lblYearL
			// 
			this.lblYearL.AutoSize = true;
			this.lblYearL.Location = new System.Drawing.Point(289, 30);
			this.lblYearL.Name = "lblYearL";
			this.lblYearL.Size = new System.Drawing.Size(32, 13);
			this.lblYearL.TabIndex = 7;
			this.lblYearL.Text = "Year:";
			// 
			// lblComposer
			// 
			this.lblComposer.Location = new System.Drawing.Point(69, 58);
			this.lblComposer.Name = "lblComposer";
			this.lblComposer.Size = new System.Drawing.Size(200, 13);
			this.lblComposer.TabIndex = 6;
			this.lblComposer.Text = "composer";
			// 
			// lblComposerL
			// 
			this.lblComposerL.AutoSize = true;
			this.lblComposerL.Location = new System.Drawing.Point(11, 58);
			this.lblComposerL.Name = "lblComposerL";
			this.lblComposerL.Size = new System.Drawing.Size(57, 13);
			this.lblComposerL.TabIndex = 5;
			this.lblComposerL.Text = "Composer:";
			// 
			// lblGenre
			// 
			this.lblGenre.Location = new System.Drawing.Point(69, 44);
			this.lblGenre.Name = "lblGenre";
			this.lblGenre.Size = new System.Drawing.Size(200, 13);
			this.lblGenre.TabIndex = 4;
			this.lblGenre.Text = "genre";
			// 
			// lblGenreL
			// 
			this.lblGenreL.AutoSize = true;
			this.lblGenreL.Location = new System.Drawing.Point(11, 44);
			this.lblGenreL.Name = "lblGenreL";
			this.lblGenreL.Size = new System.Drawing.Size(39, 13);
			this.lblGenreL.TabIndex = 3;
			this.lblGenreL.Text = "Genre:";
			// 
			// lblAlbum
			// 
			this.lblAlbum.Location = new System.Drawing.Point(69, 30);
			this.lblAlbum.Name = "lblAlbum";
			this.lblAlbum.Size = new System.Drawing.Size(200, 13);
			this.lblAlbum.TabIndex = 2;
			this.lblAlbum.Text = "album";
			// 
			// lblAlbumL
			// 
			this.lblAlbumL.AutoSize = true;
			this.lblAlbumL.Location = new System.Drawing.Point(11, 30);
			this.lblAlbumL.Name = "lblAlbumL";
			this.lblAlbumL.Size = new System.Drawing.Size(39, 13);
			this.lblAlbumL.TabIndex = 1;
			this.lblAlbumL.Text = "Album:";
			// 
			// lblPath
			// 
			this.lblPath.Location = new System.Drawing.Point(69, 16);
			this.lblPath.Name = "lblPath";
			this.lblPath.Size = new System.Drawing.Size(545, 13);
			this.lblPath.TabIndex = 0;
			this.lblPath.Text = "path";
			// 
			// lblPathL
			// 
			this.lblPathL.AutoSize = true;
			this.lblPathL.Location = new System.Drawing.Point(11, 16);
			this.lblPathL.Name = "lblPathL";
			this.lblPathL.Size = new System.Drawing.Size(32, 13);
			this.lblPathL.TabIndex = 0;
			this.lblPathL.Text = "Path:";
			// 
			// ucAudioInfo
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.grFileInfo);
			this.Name = "ucAudioInfo";
			this.Size = new System.Drawing.Size(648, 85);
			this.grFileInfo.ResumeLayout(false);
			this.grFileInfo.PerformLayout();
			this.ResumeLayout(false);
		}

		public object DataSource {
			get { return _datasource;}
			// Every binding is cleared before any is added. Adding a second "Text" or "Checked"
			// binding to the same control would otherwise throw an ArgumentException on
			// reassignment.
			set {
				_datasource=value;

                lblPath.DataBindings.Clear();
                lblPath.Text = "";

                lblAlbum.DataBindings.Clear();
                lblAlbum.Text = "";

                lblGenre.DataBindings.Clear();
                lblGenre.Text = "";

                lblComposer.DataBindings.Clear();
                lblComposer.Text = "";

                lblYear.DataBindings.Clear();
                lblYear.Text = "";

                lblTrack.DataBindings.Clear();
                lblTrack.Text = "";

                lblChannel.DataBindings.Clear();
                lblChannel.Text = "";

                lblLength.DataBindings.Clear();
                lblLength.Text = "";

                lblSize.DataBindings.Clear();
                lblSize.Text = "";

                lblCodec.DataBindings.Clear();
                lblCodec.Text = "";

                chkSent.DataBindings.Clear();
                chkSent.Checked = false;

                chkChecked.DataBindings.Clear();
                chkChecked.Checked = false;

                // With null, all fields stay blank and both boxes unchecked.
                if (_datasource != null)
                {
                    // Each name given here must match a property of the bound object for its value
                    // to be read.
                    lblPath.DataBindings.Add(new Binding("Text", _datasource, "filename_path"));
                    lblAlbum.DataBindings.Add(new Binding("Text", _datasource, "album"));
                    lblGenre.DataBindings.Add(new Binding("Text", _datasource, "genre"));
                    lblComposer.DataBindings.Add(new Binding("Text", _datasource, "composer"));
                    lblYear.DataBindings.Add(new Binding("Text", _datasource, "year_a"));
                    lblTrack.DataBindings.Add(new Binding("Text", _datasource, "trck_a"));
                    lblChannel.DataBindings.Add(new Binding("Text", _datasource, "chl"));
                    lblLength.DataBindings.Add(new Binding("Text", _datasource, "length_s"));
                    lblSize.DataBindings.Add(new Binding("Text", _datasource, "size_kb"));
                    lblCodec.DataBindings.Add(new Binding("Text", _datasource, "filetype"));
                    // The check boxes bind "Checked", so these two properties need values
                    // convertible to bool.
                    chkSent.DataBindings.Add(new Binding("Checked", _datasource, "is_sent"));
                    chkChecked.DataBindings.Add(new Binding("Checked", _datasource, "is_checked"));
                }
			}
		}

		/// <summary>
		/// Only the components container is disposed here. The child controls are released through
		/// the base class.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if (disposing)	{
				if (components != null)  {
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

        #endregion

		
	}
}
