/*
 * Shows the machine's drives as a checkable folder tree beside a list of the selected folder's
 * files, and keeps Folders as the FullPath of every checked folder node. Root nodes come from the
 * drive list on Load, and each folder node carries an empty-text placeholder child until
 * BeforeExpand replaces it with real subfolders through EnumerateDirectory. User ticks go through
 * tvFolders_AfterCheck, which updates the list and pushes the tick down the subtree. Ticks set in
 * code are ignored there, so every method that sets Checked keeps m_Folders in step itself.
 * OnSelectionChanged fires after such changes so the host can reread Folders.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using System.Runtime.InteropServices;

namespace MCI
{
    public partial class ucFolders : UserControl
    {
        /// <summary>
        /// Raised through SelectionChanged after a user changes a tick and after a folder's
        /// children are loaded; the arguments carry no data, so handlers read Folders.
        /// </summary>
        public delegate void SelectionChangedHandler(object source, EventArgs e);
        public event SelectionChangedHandler OnSelectionChanged;

        /// <summary>
        /// Image index for the next file item; it is never reset and the image lists only grow, so
        /// it stays equal to the number of images added as long as each file adds one image to each
        /// list.
        /// </summary>
        private int nIndex;
        /// <summary>
        /// Entries are TreeView FullPath strings joined by backslashes, not file system paths;
        /// DirPath converts one.
        /// </summary>
        private List<string> m_Folders = new List<string>();

        public ucFolders()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the live list itself, so callers see later changes.
        /// </summary>
        public List<string> Folders
        {
            get
            {
                return m_Folders;
            }
        }

        /// <summary>
        /// Rebuilds the root level only when the drives differ from the root nodes, compared name
        /// by name in order; otherwise the loaded subtrees are kept.
        /// </summary>
        public void UpdateFolders()
        {
            bool bReload = false;
            int nCount = 0;
            // Check if drives are changed
            try
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    // More drives than root nodes.
                    if (nCount >= tvFolders.Nodes.Count)
                    {
                        bReload = true;
                        break;
                    }
                    TreeNode node = tvFolders.Nodes[nCount];
                    if (node.Text != drive.Name)
                    {
                        bReload = true;
                        break;
                    }
                    nCount++;
                }

                // Catches extra root nodes after every drive matched, e.g. two drives against
                // three nodes leaves nCount at 2.
                if (nCount != tvFolders.Nodes.Count)
                {
                    bReload = true;
                }
            }
            catch (Exception)
            { }

            // If listing the drives throws, the tree stays as it was unless a mismatch was already
            // found.
            if (bReload)
            {
                tvFolders.Nodes.Clear();
                LoadRootItems();
            }
        }

        /// <summary>
        /// Setting Checked in code raises AfterCheck with an Unknown action, which the handler
        /// skips, so the list is cleared here by hand.
        /// </summary>
        public void UnCheckFolders()
        {
            foreach (TreeNode node in tvFolders.Nodes)
            {
                UnCheckAllChildNodes(node);
                node.Checked = false;
            }
            m_Folders.Clear();
        }

        private bool UnCheckAllChildNodes(TreeNode Node)
        {
            foreach (TreeNode node in Node.Nodes)
            {
                node.Checked = false;
                if (node.Nodes.Count > 0)
                {
                    this.UnCheckAllChildNodes(node);
                }
            }
            return false;
        }

        private void ucFolders_Load(object sender, EventArgs e)
        {
            LoadRootItems();
        }

        /// <summary>
        /// Returns true when at least one drive node was added without error; a failure partway
        /// keeps the nodes added so far but returns false.
        /// </summary>
        private bool LoadRootItems()
        {
            bool bLoaded = false;
            try
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    TreeNode node = new TreeNode();

                    node.Text = drive.Name;
                    // The placeholder makes the node expandable and marks it as not yet loaded for
                    // tvFolders_BeforeExpand.
                    node.Nodes.Add("");
                    tvFolders.Nodes.Add(node);
                    bLoaded = true;
                }
            }
            catch (Exception)
            {
                bLoaded = false;
            }
            return bLoaded;
        }

        private void tvFolders_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Only a node whose first child is still the placeholder is loaded, so expanding it
            // again does not add its folders twice.
            if (e.Node.Nodes[0].Text == "")
            {
                EnumerateDirectory(e.Node);
            }
        }

        /// <summary>
        /// Replaces the node's placeholder with one child per subfolder, each with its own
        /// placeholder, and returns the same node.
        /// </summary>
        public TreeNode EnumerateDirectory(TreeNode parentNode)
        {
            try
            {   
                DirectoryInfo dirInfo = null;

                // Build the path of the node to load its subdirectories.
                char[] splitDir = { '\\' };
                // FullPath joins node texts with the tree's path separator, backslash by default,
                // and the split relies on that.
                string[] splitNodes = parentNode.FullPath.Split(splitDir);

                string path = "";

                // A first segment of Desktop maps to the user's desktop folder, e.g. Desktop\Music
                // becomes the desktop path followed by \Music\.
                if (splitNodes.GetValue(0).ToString() == "Desktop")
                {
                    path = SpecialDirectories.Desktop + "\\";
                    for (int i = 1; i < splitNodes.Length; i++)
                    {
                        path = path + splitNodes[i] + "\\";
                    }
                    dirInfo = new DirectoryInfo(path);
                }
                else
                {
                    dirInfo = new DirectoryInfo(DirPath(parentNode.FullPath));
                }

                // Read before the placeholder goes, so a folder that cannot be read keeps it.
                DirectoryInfo[] subDirs = dirInfo.GetDirectories();
                parentNode.Nodes[0].Remove();

                // Get all sub directories based on the path from above.
                foreach (DirectoryInfo subDir in subDirs)
                {   // Add each one to the tree view with a placeholder child for lazy loading
                    TreeNode node = new TreeNode();

                    node.Text = subDir.Name;
                    node.Nodes.Add("");
                    // Children inherit the parent's tick; a tick set in code is skipped by
                    // tvFolders_AfterCheck, so the new folder is listed here instead.
                    node.Checked = parentNode.Checked;
                    parentNode.Nodes.Add(node);
                    if (node.Checked)
                    {
                        // Runs after the node joins its parent, so FullPath includes the
                        // ancestors' text.
                        m_Folders.Add(node.FullPath);
                    }
                }
                SelectionChanged();
            }
            catch (Exception ex)
            {
                // The error is shown to the user; the node keeps its placeholder, so the next
                // expand tries again.
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return parentNode;
        }

        private void tvFolders_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Mouse and keyboard ticks carry a known action; ticks set by CheckAllChildNodes,
            // EnumerateDirectory or UnCheckFolders arrive as Unknown and are skipped, which also
            // stops this handler from running again for each descendant.
            if (e.Action != TreeViewAction.Unknown)
            {
                if (e.Node.Checked)
                {
                    m_Folders.Add(e.Node.FullPath);
                }
                else
                {
                    m_Folders.Remove(e.Node.FullPath);
                }

                // Pushes the new state onto every descendant, placeholders included.
                if (e.Node.Nodes.Count > 0)
                {
                    this.CheckAllChildNodes(e.Node, e.Node.Checked);
                }

                SelectionChanged();
            }
        }

        private void CheckAllChildNodes(TreeNode treeNode, bool nodeChecked)
        {
            foreach (TreeNode node in treeNode.Nodes)
            {
                node.Checked = nodeChecked;
                // Placeholder children are ticked too, but they are not folders and are kept out
                // of the list. A child the user ticked before is listed already.
                if (node.Text != "")
                {
                    if (node.Checked)
                    {
                        if (!m_Folders.Contains(node.FullPath)) m_Folders.Add(node.FullPath);
                    }
                    else
                    {
                        m_Folders.Remove(node.FullPath);
                    }
                }

                if (node.Nodes.Count > 0)
                {
                    this.CheckAllChildNodes(node, nodeChecked);
                }
            }
        }

        /// <summary>
        /// Calls, through reflection, a non-public static Icon member of this name with the path
        /// and index; any exception, including the member not being found, gives null.
        /// </summary>
        public static System.Drawing.Icon ExtractAssociatedIcon(string filePath, int index)
        {
            Type t = typeof(Icon);
            Icon result = null;
            try
            {
                result = (Icon)t.InvokeMember("ExtractAssociatedIcon",
                                 BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.InvokeMethod,
                                 null, null, new object[] { filePath, index });
            }
            catch (Exception)
            { }
            return result;
        }

        private void tvFolders_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SHFILEINFO shInfoS = new SHFILEINFO();
            SHFILEINFO shInfoL = new SHFILEINFO();
            lvFiles.Items.Clear();
            // The same image lists stay in use across selections, so images from earlier folders
            // remain and nIndex keeps counting past them.
            lvFiles.SmallImageList = ilImagesSmall;
            lvFiles.LargeImageList = ilImagesLarge;

            string sDir = DirPath(e.Node.FullPath);

            DirectoryInfo di = new DirectoryInfo(sDir);

            try
            {
                // Any error ends the listing without a message and keeps the files read so far.
                foreach (FileInfo fi in di.GetFiles())
                {
                    // The small icon's handle alone decides whether the shell result or the
                    // fallback is used for both sizes.
                    Win32.SHGetFileInfo(fi.FullName, 0, ref shInfoS, (uint)Marshal.SizeOf(shInfoS),
                                                Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                    Win32.SHGetFileInfo(fi.FullName, 0, ref shInfoL, (uint)Marshal.SizeOf(shInfoL),
                                                Win32.SHGFI_ICON | Win32.SHGFI_LARGEICON);

                   
                    //Add the icon to imagelist
                    if (shInfoS.hIcon.ToInt32() != 0)
                    {
                        ilImagesSmall.Images.Add(Icon.FromHandle(shInfoS.hIcon));
                        ilImagesLarge.Images.Add(Icon.FromHandle(shInfoL.hIcon));
                        // The lists keep copies, so the shell's handles are freed here.
                        Win32.DestroyIcon(shInfoS.hIcon);
                        Win32.DestroyIcon(shInfoL.hIcon);
                    }
                    else
                    {
                        // Fallback when the shell gives no small icon; the same lookup fills both
                        // lists.
                        ilImagesSmall.Images.Add(ExtractAssociatedIcon(fi.FullName, 0));
                        ilImagesLarge.Images.Add(ExtractAssociatedIcon(fi.FullName, 0));
                    }

                    //Create New listviewitem
                    ListViewItem lvi = lvFiles.Items.Add(fi.Name, nIndex++);

                    // Is file supported?
                    string sExt = fi.Extension.ToLower();
                    // Files in formats that are not enabled stay listed but are greyed.
                    if (!IsEnabledFormat(sExt))
                    {
                        lvi.ForeColor = System.Drawing.Color.Gray;
                    }

                    //Size
                    lvi.SubItems.Add(fi.Length.ToString());

                    //Type
                    lvi.SubItems.Add("");
                    
                    //Date
                    lvi.SubItems.Add(fi.LastWriteTime.ToString()); 
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Turns a node's FullPath into its directory path, ending in a separator: "C:\Users\" on
        /// Windows, "/tmp/music/" where the only root is "/" (FullPath "/\tmp\music").
        /// </summary>
        public static string DirPath(string fullPath)
        {
            char sep = Path.DirectorySeparatorChar;
            // A root FullPath C:\ becomes C:\\ once the backslash is appended, and collapsing the
            // double gives C:\ again.
            return (fullPath + @"\").Replace(sep + @"\", @"\").Replace('\\', sep);
        }

        /// <summary>
        /// True only when the extension is .mp3, .ogg, .mp4, .m4a or .aac and its cApp.Application
        /// flag is set; the last three share bAAC. Case is ignored, so .MP3 counts.
        /// </summary>
        public static bool IsEnabledFormat(string sExt)
        {
            sExt = sExt.ToLower();
            if ((sExt != ".mp3" || !cApp.Application.bMP3) &&
                (sExt != ".ogg" || !cApp.Application.bOGG) &&
                (sExt != ".mp4" || !cApp.Application.bAAC) &&
                (sExt != ".m4a" || !cApp.Application.bAAC) &&
                (sExt != ".aac" || !cApp.Application.bAAC))
            {
                return false;
            }
            return true;
        }

        private void SelectionChanged()
        {
            if(OnSelectionChanged != null)
            {
                OnSelectionChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// The context menu items switch lvFiles between four views; the icon views use the image
        /// lists attached on selection.
        /// </summary>
        private void miLarge_Click(object sender, EventArgs e)
        {
            lvFiles.View = View.LargeIcon;
        }

        private void miSmall_Click(object sender, EventArgs e)
        {
            lvFiles.View = View.SmallIcon;
        }

        private void miList_Click(object sender, EventArgs e)
        {
            lvFiles.View = View.List;
        }

        private void miDetails_Click(object sender, EventArgs e)
        {
            lvFiles.View = View.Details;
        }
    }
}
