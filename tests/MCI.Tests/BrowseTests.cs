/*
 * Checks the browse and duplicates grids against three tracks inserted straight into t_mps,
 * without a scan. Paths sets a filter, calls Fetch and reads filename_path from the DataView it
 * binds. The tests cover which rows each filter kind keeps, the main form's detail labels, and the
 * membership rows of the duplicates grid.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MCI.Tests
{
    public class BrowseTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the three rows are inserted before every
        /// one.
        /// </summary>
        public BrowseTests()
        {
            TestApp.Start();
            AddTrack("/m/one.mp3", 3, 3, 1999, 256);
            AddTrack("/m/two.ogg", 5, 2, 2005, 160);
            AddTrack("/m/three.m4a", 6, 1, 1999, 96);
        }

        private static void AddTrack(string path, int icodec, int quality, int year, int bitrate)
        {
            // Every text column except the paths holds the same literal, so only path, year,
            // icodec, bitrate and quality tell the rows apart. The filename column also receives
            // the full path.
            using (var cmd = cApp.Application.db.CreateCommand("INSERT INTO t_mps(filename_path, filename, title, artist, album, genre, year, composer, "
                + "trck, length_s, size_b, codec, icodec, bitrate, bitrate_type, channel, sample_rate, bps, quality, ts_fileadd, ts_filem, is_checked, is_sent) "
                + "VALUES(@path, @path, 'title', 'artist', 'album', 'genre', @year, '', 1, 60, 4096, 'codec', @icodec, @bitrate, 0, 2, 44100, 16, @quality, @now, @now, 0, 0)"))
            {
                cmd.Parameters.AddWithValue("@path", path);
                cmd.Parameters.AddWithValue("@year", year);
                cmd.Parameters.AddWithValue("@icodec", icodec);
                cmd.Parameters.AddWithValue("@bitrate", bitrate);
                cmd.Parameters.AddWithValue("@quality", quality);
                cmd.Parameters.AddWithValue("@now", System.DateTime.Now);
                cmd.ExecuteNonQuery();
            }
        }

        private static string[] Paths(ucBrowse grid, string filterType, string filterValue)
        {
            grid.FilterType = filterType;
            grid.FilterValue = filterValue;
            grid.Fetch();
            // Covers a Fetch that binds nothing; otherwise the source must be a DataView.
            if (grid.DataSource == null) return new string[0];
            return ((DataView)grid.DataSource).Cast<DataRowView>().Select(r => (string)r["filename_path"]).ToArray();
        }

        [Fact]
        public void EachFilterNarrowsTheInventory()
        {
            ucBrowse browse = new ucBrowse();
            // Every row stores 'codec' as its codec text, so the codec and quality filters must
            // match through the icodec and quality numbers. Year matches whole values ("99" finds
            // nothing), filename matches part of the text ("tw"), and an empty value keeps all
            // three rows.
            Assert.Equal(new[] { "/m/one.mp3" }, Paths(browse, "codec", "mp3"));
            Assert.Equal(new[] { "/m/three.m4a" }, Paths(browse, "codec", "aac"));
            Assert.Equal(new[] { "/m/one.mp3" }, Paths(browse, "quality", "High"));
            Assert.Equal(new[] { "/m/one.mp3", "/m/three.m4a" }, Paths(browse, "year", "1999"));
            Assert.Equal(new[] { "/m/two.ogg" }, Paths(browse, "filename", "tw"));
            Assert.Equal(new[] { "/m/two.ogg" }, Paths(browse, "bitrate", "160"));
            Assert.Empty(Paths(browse, "year", "99"));
            Assert.Equal(3, Paths(browse, "codec", "").Length);
        }

        [Fact]
        public void TheDetailsPanelFollowsTheCurrentRowOfTheGridInView()
        {
            frmMain main = new frmMain();
            main.Show();
            TabControl tabs = TestApp.Find<TabControl>(main, "tabMain");
            DataGridView grid = TestApp.Find<DataGridView>(TestApp.Find<ucBrowse>(main, "ucBrowse1"), "dgvData");
            Label path = TestApp.Find<Label>(main, "lblPath");
            Label year = TestApp.Find<Label>(main, "lblYear");

            // Tab 1 holds the browse grid, and its row 1 is two.ogg, the second track inserted.
            // Switching to tab 2 must blank the path label, so the labels follow the grid in view.
            tabs.SelectedIndex = 1;
            grid.CurrentCell = grid.Rows[1].Cells[0];
            Assert.Equal("/m/two.ogg", path.Text);
            Assert.Equal("2005", year.Text);
            Assert.Equal("Middle", ((DataRowView)grid.CurrentRow.DataBoundItem)["qlt"]);

            tabs.SelectedIndex = 2;
            Assert.Equal("", path.Text);
            main.Close();
        }

        [Fact]
        public void TheDuplicatesGridShowsEachGroupsTracksAndFiltersOnTheGroup()
        {
            // The pairs are (groupid, mpsid). Group 1 holds tracks 1 and 3 and group 2 holds
            // tracks 2 and 3, so track 3 appears in both and the unfiltered grid has four rows.
            using (var cmd = cApp.Application.db.CreateCommand("INSERT INTO t_duplGroupMembers VALUES(1, 1), (1, 3), (2, 2), (2, 3)"))
                cmd.ExecuteNonQuery();
            ucDuplicates duplicates = new ucDuplicates();

            Assert.Equal(new[] { "/m/two.ogg", "/m/three.m4a" }, Paths(duplicates, "groupid", "2"));
            Assert.Equal(new[] { 2L, 2L }, ((DataView)duplicates.DataSource).Cast<DataRowView>().Select(r => (long)r["gid"]));
            Assert.Equal(4, Paths(duplicates, "groupid", "").Length);
            // Here the quality filter takes the number "3" rather than "High". Track 1 belongs to
            // one group only, so it is listed once.
            Assert.Equal(new[] { "/m/one.mp3" }, Paths(duplicates, "quality", "3"));
        }
    }
}
