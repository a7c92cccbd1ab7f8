/*
 * Checks the folder tree and file list of ucFolders, hosted on a shown form as in the application.
 * Open expands the tree from its first root one path segment at a time. Tick sets a check and then
 * calls the private AfterCheck handler by reflection with a mouse action, because a check set in
 * code is reported as TreeViewAction.Unknown. Folders lists the ticked folders, which
 * ucFolders.DirPath turns into directory paths.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace MCI.Tests
{
    public class FoldersTests
    {
        private readonly ucFolders folders = new ucFolders();
        private readonly TreeView tree;

        public FoldersTests()
        {
            TestApp.Start();
            Form host = new Form();
            host.Controls.Add(folders);
            host.Show();
            tree = TestApp.Find<TreeView>(folders, "tvFolders");
        }

        /// <summary>
        /// Expands the tree down to an existing folder, as a user opens it level by level.
        /// </summary>
        private TreeNode Open(string dir)
        {
            TreeNode node = tree.Nodes[0];
            // dir must be an absolute '/'-separated path: "/tmp/tree" expands the root, picks
            // "tmp", expands it and returns "tree" unexpanded. Single throws when a segment is
            // missing or matches twice.
            foreach (string part in dir.Split('/').Where(p => p != ""))
            {
                node.Expand();
                node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == part);
            }
            return node;
        }

        /// <summary>
        /// A tick by the user: the check changes, and the tree reports it as done by mouse.
        /// </summary>
        private void Tick(TreeNode node, bool check)
        {
            node.Checked = check;
            // The handler is found by name, so renaming it breaks these tests.
            typeof(ucFolders).GetMethod("tvFolders_AfterCheck", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(folders, new object[] { tree, new TreeViewEventArgs(node, TreeViewAction.ByMouse) });
        }

        [Fact]
        public void TickingFoldersKeepsExactlyTheTickedPathsAsDirectories()
        {
            string root = TestApp.Folder("tree");
            Directory.CreateDirectory(Path.Combine(root, "a", "a1"));
            Directory.CreateDirectory(Path.Combine(root, "b"));
            TreeNode node = Open(root);
            node.Expand();
            int changes = 0;
            folders.OnSelectionChanged += (s, e) => changes++;

            Tick(node, true);
            // Ticking a folder adds it and its loaded subfolders, each with a trailing "/", and
            // raises OnSelectionChanged once. a1 is not listed yet because "a" has not been
            // expanded.
            Assert.Equal(new[] { root + "/", root + "/a/", root + "/b/" }, folders.Folders.Select(ucFolders.DirPath).OrderBy(p => p));
            Assert.True(folders.Folders.Select(ucFolders.DirPath).All(Directory.Exists));
            Assert.Equal(1, changes);

            // Expanding a ticked folder adds its newly loaded subfolders.
            node.Nodes.Cast<TreeNode>().Single(n => n.Text == "a").Expand();
            Assert.Contains(root + "/a/a1/", folders.Folders.Select(ucFolders.DirPath));
            Tick(node.Nodes.Cast<TreeNode>().Single(n => n.Text == "b"), false);
            // Root, a and a1 remain after b is unticked.
            Assert.Equal(3, folders.Folders.Count);
            Assert.DoesNotContain(root + "/b/", folders.Folders.Select(ucFolders.DirPath));

            // The drives are the same, so refreshing them keeps the loaded tree and its ticks.
            folders.UpdateFolders();
            Assert.NotNull(node.TreeView);
            Assert.Equal(3, folders.Folders.Count);

            folders.UnCheckFolders();
            Assert.Empty(folders.Folders);
            // UnCheckFolders clears the check marks as well as the list.
            Assert.False(node.Checked);

            // A child ticked before its parent is listed once, so unticking the parent drops it.
            Tick(node.Nodes.Cast<TreeNode>().Single(n => n.Text == "b"), true);
            Tick(node, true);
            Tick(node, false);
            Assert.Empty(folders.Folders);
        }

        [Fact]
        public void AFolderThatCannotBeReadCanBeExpandedAgainLater()
        {
            string root = TestApp.Folder("tree");
            string gone = Directory.CreateDirectory(Path.Combine(root, "gone")).FullName;
            TreeNode node = Open(root);
            node.Expand();
            TreeNode child = node.Nodes.Cast<TreeNode>().Single(n => n.Text == "gone");
            Directory.Delete(gone);

            // The failed expand shows one box, answered OK. Once the folder exists again,
            // expanding it lists its subfolders, so a failed expand does not block a later one.
            Assert.Equal(";", TestApp.Answer("OK", child.Expand));
            child.Collapse();
            Directory.CreateDirectory(Path.Combine(gone, "sub"));
            child.Expand();
            Assert.Equal(new[] { "sub" }, child.Nodes.Cast<TreeNode>().Select(n => n.Text));
        }

        [Fact]
        public void SelectingAFolderListsItsFilesWithFormatsOffInGrey()
        {
            string dir = TestApp.Folder("files");
            foreach (string name in new[] { "a.mp3", "b.ogg", "c.m4a", "notes.txt" })
                File.WriteAllText(Path.Combine(dir, name), "12345");
            // Switching Ogg off greys .ogg files as well as the non-audio notes.txt.
            cApp.Application.bOGG = false;
            ListView list = TestApp.Find<ListView>(folders, "lvFiles");

            tree.SelectedNode = Open(dir);

            ListViewItem[] items = list.Items.Cast<ListViewItem>().OrderBy(i => i.Text).ToArray();
            Assert.Equal(new[] { "a.mp3", "b.ogg", "c.m4a", "notes.txt" }, items.Select(i => i.Text));
            Assert.Equal(new[] { false, true, false, true }, items.Select(i => i.ForeColor == Color.Gray));
            // The size column shows the byte count, so "12345" is 5 bytes.
            Assert.Equal("5", items[0].SubItems[1].Text);
            // Each file has its icon from the shell (the shell32 stand-in here).
            Assert.Equal(list.SmallImageList.Images.Count - 1, items.Max(i => i.ImageIndex));
            Assert.Equal(list.SmallImageList.Images.Count, list.LargeImageList.Images.Count);

            // The first four context-menu items switch the list to these views, in this order.
            View[] views = { View.LargeIcon, View.SmallIcon, View.List, View.Details };
            for (int i = 0; i < views.Length; i++)
            {
                list.ContextMenuStrip.Items[i].PerformClick();
                Assert.Equal(views[i], list.View);
            }
        }
    }
}
