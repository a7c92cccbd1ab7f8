namespace MCI
{
    partial class ucFolders
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucFolders));
            this.ilImagesSmall = new System.Windows.Forms.ImageList(this.components);
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.contextFiles = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miLarge = new System.Windows.Forms.ToolStripMenuItem();
            this.miSmall = new System.Windows.Forms.ToolStripMenuItem();
            this.miList = new System.Windows.Forms.ToolStripMenuItem();
            this.miDetails = new System.Windows.Forms.ToolStripMenuItem();
            this.ilImagesLarge = new System.Windows.Forms.ImageList(this.components);
            this.tvFolders = new System.Windows.Forms.TreeView();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.lvFiles = new System.Windows.Forms.ListView();
            this.contextFiles.SuspendLayout();
            this.SuspendLayout();
            // 
            // ilImagesSmall
            // 
            this.ilImagesSmall.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.ilImagesSmall.ImageSize = new System.Drawing.Size(16, 16);
            this.ilImagesSmall.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 189;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Size";
            this.columnHeader2.Width = 82;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Type";
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Date Modified";
            this.columnHeader5.Width = 131;
            // 
            // contextFiles
            // 
            this.contextFiles.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miLarge,
            this.miSmall,
            this.miList,
            this.miDetails});
            this.contextFiles.Name = "contextFiles";
            this.contextFiles.Size = new System.Drawing.Size(140, 92);
            // 
            // miLarge
            // 
            this.miLarge.Image = ((System.Drawing.Image)(resources.GetObject("miLarge.Image")));
            this.miLarge.Name = "miLarge";
            this.miLarge.Size = new System.Drawing.Size(139, 22);
            this.miLarge.Text = "Large icons";
            this.miLarge.Click += new System.EventHandler(this.miLarge_Click);
            // 
            // miSmall
            // 
            this.miSmall.Image = ((System.Drawing.Image)(resources.GetObject("miSmall.Image")));
            this.miSmall.Name = "miSmall";
            this.miSmall.Size = new System.Drawing.Size(139, 22);
            this.miSmall.Text = "Small icons";
            this.miSmall.Click += new System.EventHandler(this.miSmall_Click);
            // 
            // miList
            // 
            this.miList.Image = ((System.Drawing.Image)(resources.GetObject("miList.Image")));
            this.miList.Name = "miList";
            this.miList.Size = new System.Drawing.Size(139, 22);
            this.miList.Text = "List";
            this.miList.Click += new System.EventHandler(this.miList_Click);
            // 
            // miDetails
            // 
            this.miDetails.Image = ((System.Drawing.Image)(resources.GetObject("miDetails.Image")));
            this.miDetails.Name = "miDetails";
            this.miDetails.Size = new System.Drawing.Size(139, 22);
            this.miDetails.Text = "Details";
            this.miDetails.Click += new System.EventHandler(this.miDetails_Click);
            // 
            // ilImagesLarge
            // 
            this.ilImagesLarge.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.ilImagesLarge.ImageSize = new System.Drawing.Size(32, 32);
            this.ilImagesLarge.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // tvFolders
            // 
            this.tvFolders.CheckBoxes = true;
            this.tvFolders.Dock = System.Windows.Forms.DockStyle.Left;
            this.tvFolders.Location = new System.Drawing.Point(0, 0);
            this.tvFolders.Margin = new System.Windows.Forms.Padding(0);
            this.tvFolders.Name = "tvFolders";
            this.tvFolders.Size = new System.Drawing.Size(188, 267);
            this.tvFolders.TabIndex = 1;
            this.tvFolders.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvFolders_AfterCheck);
            this.tvFolders.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvFolders_BeforeExpand);
            this.tvFolders.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvFolders_AfterSelect);
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(188, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 267);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // lvFiles
            // 
            this.lvFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader4,
            this.columnHeader5});
            this.lvFiles.ContextMenuStrip = this.contextFiles;
            this.lvFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvFiles.Location = new System.Drawing.Point(191, 0);
            this.lvFiles.Name = "lvFiles";
            this.lvFiles.Size = new System.Drawing.Size(466, 267);
            this.lvFiles.TabIndex = 3;
            this.lvFiles.UseCompatibleStateImageBehavior = false;
            this.lvFiles.View = System.Windows.Forms.View.Details;
            // 
            // ucFolders
            // 
            this.Controls.Add(this.lvFiles);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.tvFolders);
            this.Name = "ucFolders";
            this.Size = new System.Drawing.Size(657, 267);
            this.Load += new System.EventHandler(this.ucFolders_Load);
            this.contextFiles.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ImageList ilImagesSmall;
        private System.Windows.Forms.ContextMenuStrip contextFiles;
        private System.Windows.Forms.ToolStripMenuItem miLarge;
        private System.Windows.Forms.ToolStripMenuItem miSmall;
        private System.Windows.Forms.ToolStripMenuItem miList;
        private System.Windows.Forms.ToolStripMenuItem miDetails;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ImageList ilImagesLarge;
        private System.Windows.Forms.TreeView tvFolders;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ListView lvFiles;
    }
}
