/*
 * Tests how the program starts and chooses its database: the first start with no DBPath, switching
 * to another database file, and format switches that persist in user settings. Each test calls
 * TestApp.Start, which gives the shared application a fresh database in its own temporary folder.
 * The first test saves and restores the DBPath registry value and deletes smci.db from the home
 * folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MCI.Properties;
using Xunit;

namespace MCI.Tests
{
    public class StartTests
    {
        private static string[] Tables(cDB db)
        {
            // In LIKE, '_' matches any single character, so this selects every table whose name
            // starts with 't' and has at least two characters. The inner ORDER BY gives a sorted,
            // comma-joined list.
            using (var cmd = db.CreateCommand("SELECT group_concat(name) FROM (SELECT name FROM sqlite_master WHERE type = 'table' AND name LIKE 't_%' ORDER BY name)"))
            {
                return cmd.ExecuteScalar().ToString().Split(',');
            }
        }

        [Fact]
        public void FirstStartAsksForAFolderAndCreatesTheDatabaseThereThenOpensItWithoutAsking()
        {
            TestApp.Start();
            RegMCI reg = new RegMCI();
            string kept = reg.GetString("DBPath");
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string created = Path.Combine(home, "smci.db");
            File.Delete(created);
            try
            {
                // An empty DBPath makes cDB show the folder prompt instead of opening a file
                // directly.
                reg.SetString("DBPath", "");
                cDB db = null;
                // The folder prompt: its tree's "Personal" node is the home folder.
                string asked = TestApp.Answer("OK", () => db = new cDB(), form =>
                {
                    TreeView tree = TestApp.Find<TreeView>(form, c => true);
                    foreach (TreeNode node in tree.Nodes[0].Nodes)
                        if (node.Text == "Personal") tree.SelectedNode = node;
                });
                // Answer returns the captions of the windows it clicked, so a non-empty result
                // shows that a prompt appeared.
                Assert.NotEqual("", asked);
                Assert.True(db.isConnected());
                Assert.True(File.Exists(created));
                Assert.Equal(new[] { "t_duplGroup", "t_duplGroupMembers", "t_fi", "t_mps", "t_si5a", "t_sifa" }, Tables(db));
                db.Close();

                cDB next = null;
                // DBPath now points at the created file, so no window opens and the captions stay
                // empty.
                Assert.Equal("", TestApp.Answer("OK", () => next = new cDB()));
                Assert.True(next.isConnected());
                Assert.Equal(db.GetDBFileName(), next.GetDBFileName());
                next.Close();
            }
            finally
            {
                reg.SetString("DBPath", kept);
                File.Delete(created);
            }
        }

        [Fact]
        public void OpeningAnotherDatabaseFileSwitchesToIt()
        {
            cApp app = TestApp.Start();
            string first = app.db.GetDBFileName();
            using (var cmd = app.db.CreateCommand("INSERT INTO t_duplGroup(title) VALUES('first')")) cmd.ExecuteNonQuery();
            string other = Path.Combine(TestApp.Dir, "other.db");

            Assert.True(app.db.SetDBFileName(other));
            Assert.Equal(other, app.db.GetDBFileName());
            // Switching to a new file creates the same six tables there, and the zero count below
            // shows its data is separate.
            Assert.Equal(6, Tables(app.db).Length);
            Assert.Equal(0, TestApp.Scalar("SELECT count(*) FROM t_duplGroup"));

            Assert.True(app.db.SetDBFileName(first));
            // The row inserted before the switch is back, so the first file was reopened, not
            // recreated.
            Assert.Equal(1, TestApp.Scalar("SELECT count(*) FROM t_duplGroup"));
        }

        [Fact]
        public void FormatSwitchesAreKeptInTheUserSettings()
        {
            cApp app = TestApp.Start();
            app.bOGG = false;
            // Reload re-reads the saved settings, so bOGG staying false shows that the setter
            // saved it.
            Settings.Default.Reload();
            Assert.False(app.bOGG);
            Assert.True(app.bMP3);
            Assert.False(ucFolders.IsEnabledFormat(".OGG"));
            Assert.True(ucFolders.IsEnabledFormat(".M4A"));
            app.bOGG = true;
        }
    }
}
