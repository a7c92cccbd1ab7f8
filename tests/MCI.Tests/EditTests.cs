/*
 * Checks tag edits, file moves and deletions made through cAudio on scanned MP3 files. Each test
 * instance starts the application and takes a music folder from TestApp.Folder. Group builds one
 * duplicate group so the delete tests can check that group rows go with the tracks. TestApp.Answer
 * supplies the reply to the confirmation box and returns the text it showed.
 */
using System.IO;
using Xunit;

namespace MCI.Tests
{
    public class EditTests
    {
        /// <summary>
        /// Field initializers run in textual order for each test instance, so the application is
        /// started before the folder is made.
        /// </summary>
        private readonly cApp app = TestApp.Start();
        private readonly string music = TestApp.Folder("music");

        /// <summary>
        /// Scans files made from one recording, so a duplicate search groups them all.
        /// </summary>
        private int[] Group(params string[] names)
        {
            string wav = TestApp.Recording();
            // All files are encoded from one wav, so the duplicate search puts them in one group.
            // Each file's title is its name.
            foreach (string name in names) TestApp.Mp3(music, name, wav, name);
            app.Scan(new[] { music });
            app.FindDuplicates();
            int[] ids = new int[names.Length];
            // ids[i] is the stored id of names[i].
            for (int i = 0; i < names.Length; i++) ids[i] = app.db.GetData4File(Path.Combine(music, names[i])).Id;
            return ids;
        }

        [Fact]
        public void EditedTagsAreStoredAndWrittenIntoTheFile()
        {
            string mp3 = TestApp.Mp3(music, "a.mp3", TestApp.Recording(), "Song A");
            app.Scan(new[] { music });
            cAudio data = new cAudio();
            data.Load(app.db.GetData4File(mp3).Id);

            // The arguments after the id are title, artist, composer, genre, album, year and
            // track, as the asserts below read them back.
            data.Update(data.Id, "New title", "New artist", "Composer", "Jazz", "New album", 2010, 7);

            cAudio stored = app.db.GetData4File(mp3);
            Assert.Equal("New title", stored.MetaData.title);
            Assert.Equal("Composer", stored.MetaData.composer);
            Assert.Equal(2010, stored.MetaData.year);
            // Reading the file again shows the tags were written into the file itself, not only
            // into the database.
            cAudio reread = new cAudio(new FileInfo(mp3));
            Assert.Equal("New title", reread.MetaData.title);
            Assert.Equal("New artist", reread.MetaData.artist);
            Assert.Equal("Jazz", reread.MetaData.genre);
            Assert.Equal("New album", reread.MetaData.album);
            Assert.Equal(2010, reread.MetaData.year);
            Assert.Equal(7, reread.MetaData.trck);
        }

        [Fact]
        public void MovingATrackMovesItsFileAndKeepsTheNameWhenNoneIsGiven()
        {
            string mp3 = TestApp.Mp3(music, "a.mp3", TestApp.Recording(), "Song A");
            app.Scan(new[] { music });
            int id = app.db.GetData4File(mp3).Id;
            string other = TestApp.Folder("other");

            new cAudio().MoveToPath(id, other, "renamed.mp3");
            Assert.False(File.Exists(mp3));
            Assert.True(File.Exists(Path.Combine(other, "renamed.mp3")));
            Assert.Equal(Path.Combine(other, "renamed.mp3"), app.db.FetchFilePath(id));

            // An empty name keeps the current one, "renamed.mp3", not the name the file was
            // scanned under.
            new cAudio().MoveToPath(id, music, "");
            Assert.Equal(Path.Combine(music, "renamed.mp3"), app.db.FetchFilePath(id));
            Assert.True(File.Exists(Path.Combine(music, "renamed.mp3")));
        }

        [Fact]
        public void DeletingOneTrackRemovesItsRowsItsFileAndAGroupLeftWithOne()
        {
            int[] ids = Group("a.mp3", "b.mp3");

            // Answering No leaves the file and both member rows in place, and Delete returns
            // false.
            Assert.Equal("Delete file?;", TestApp.Answer("No", () => Assert.False(new cAudio().Delete(ids[0]))));
            Assert.True(File.Exists(Path.Combine(music, "a.mp3")));
            Assert.Equal(2, TestApp.Scalar("SELECT count(*) FROM t_duplGroupMembers"));

            Assert.Equal("Delete file?;", TestApp.Answer("Yes", () => Assert.True(new cAudio().Delete(ids[0]))));
            Assert.False(File.Exists(Path.Combine(music, "a.mp3")));
            Assert.Equal(0, TestApp.Scalar("SELECT count(*) FROM t_mps WHERE id = " + ids[0]));
            Assert.Equal(0, TestApp.Scalar("SELECT count(*) FROM t_si5a WHERE id = " + ids[0]));
            Assert.Equal(0, TestApp.Scalar("SELECT count(*) FROM t_sifa WHERE id = " + ids[0]));
            // With only one track left, the member rows and the group row are removed as well.
            Assert.Equal(0, TestApp.Scalar("SELECT count(*) FROM t_duplGroupMembers"));
            Assert.Equal(0, TestApp.Scalar("SELECT count(*) FROM t_duplGroup"));
        }

        [Fact]
        public void DeletingTwoTracksOfAThreeTrackGroupLeavesNoGroup()
        {
            int[] ids = Group("a.mp3", "b.mp3", "c.mp3");
            // DeleteFiles takes ids as strings. b.mp3 is the one of the three that remains.
            string[] two = { ids[0].ToString(), ids[2].ToString() };

            TestApp.Answer("No", () => Assert.False(new cAudio().DeleteFiles(two)));
            Assert.Equal(3, TestApp.Scalar("SELECT count(*) FROM t_duplGroupMembers"));

            // A delete statement that fails rolls the rows back, and their files stay too.
            TestApp.Scalar("CREATE TRIGGER keep BEFORE DELETE ON t_mps BEGIN SELECT RAISE(ABORT, 'kept'); END");
            // Assert.Throws requires exactly System.Exception, not a subclass of it.
            TestApp.Answer("Yes", () => Assert.Throws<System.Exception>(() => new cAudio().DeleteFiles(two)));
            Assert.True(File.Exists(Path.Combine(music, "a.mp3")));
            Assert.Equal(3, TestApp.Scalar("SELECT count(*) FROM t_mps"));
            TestApp.Scalar("DROP TRIGGER keep");

            TestApp.Answer("Yes", () => Assert.True(new cAudio().DeleteFiles(two)));
            Assert.False(File.Exists(Path.Combine(music, "a.mp3")));
            Assert.False(File.Exists(Path.Combine(music, "c.mp3")));
            Assert.True(File.Exists(Path.Combine(music, "b.mp3")));
            Assert.Equal(1, TestApp.Scalar("SELECT count(*) FROM t_mps"));
            // Only the kept track, ids[1], still has index rows.
            Assert.Equal(0, TestApp.Scalar("SELECT count(*) FROM t_si5a WHERE id <> " + ids[1]));
            Assert.Equal(0, TestApp.Scalar("SELECT count(*) FROM t_duplGroupMembers"));
            Assert.Equal(0, TestApp.Scalar("SELECT count(*) FROM t_duplGroup"));
        }
    }
}
