/*
 * Checks duplicate search on MP3 files encoded from shared recordings. Groups reads every group
 * from the database as one string, "groupid:file,file" per group. Sorted orders the names within
 * one group so comparisons do not depend on group_concat order.
 */
using System.Linq;
using Xunit;

namespace MCI.Tests
{
    public class DuplicatesTests
    {
        /// <summary>
        /// Joining t_duplGroup hides members whose group row is gone. With no groups, group_concat
        /// yields NULL, which ExecuteScalar returns as DBNull rather than a string, hence the empty
        /// result.
        /// </summary>
        private static string Groups()
        {
            using (var cmd = cApp.Application.db.CreateCommand("SELECT group_concat(g, ' ') FROM (SELECT gm.groupid || ':' || group_concat(m.filename) AS g "
                + "FROM t_duplGroupMembers gm JOIN t_mps m ON m.id = gm.mpsid JOIN t_duplGroup d ON d.id = gm.groupid "
                + "GROUP BY gm.groupid ORDER BY gm.groupid)"))
            {
                object groups = cmd.ExecuteScalar();
                return groups is string ? (string)groups : "";
            }
        }

        private static string Sorted(string group)
        {
            string[] parts = group.Split(':');
            // Handles a single group, e.g. "1:a.mp3,a copy.mp3" becomes "1:a copy.mp3,a.mp3".
            return parts[0] + ":" + string.Join(",", parts[1].Split(',').OrderBy(n => n));
        }

        [Fact]
        public void CopiesOfOneRecordingFormOneGroupAndLaterCopiesJoinIt()
        {
            cApp app = TestApp.Start();
            string music = TestApp.Folder("music");
            string wav = TestApp.Recording();
            TestApp.Mp3(music, "a.mp3", wav, "Song A");
            TestApp.Mp3(music, "a copy.mp3", wav, "Another title", 2001);
            TestApp.Mp3(music, "b.mp3", TestApp.Recording(), "Song B");
            app.Scan(new[] { music });
            int finished = 0;
            app.OperationFinished += (s, e) => finished = e.What;

            app.FindDuplicates();

            Assert.Equal("1:a copy.mp3,a.mp3", Sorted(Groups()));
            Assert.Equal(cApp.OP_DUPLICATES, finished);
            Assert.Equal(0, TestApp.Scalar("SELECT count(*) FROM t_mps WHERE is_checked = 0"));

            app.FindDuplicates();
            Assert.Equal(2, TestApp.Scalar("SELECT count(*) FROM t_duplGroupMembers"));

            string more = TestApp.Folder("more");
            TestApp.Mp3(more, "third.mp3", wav, "Third");
            app.Scan(new[] { more });
            app.FindDuplicates();
            Assert.Equal("1:a copy.mp3,a.mp3,third.mp3", Sorted(Groups()));
            Assert.Equal(1, TestApp.Scalar("SELECT count(*) FROM t_duplGroup"));
        }

        [Fact]
        public void ANewGroupGetsTheIdOfItsGroupRowAfterAGroupWasDeleted()
        {
            cApp app = TestApp.Start();
            string music = TestApp.Folder("music");
            string wav = TestApp.Recording();
            TestApp.Mp3(music, "a.mp3", wav, "Song A");
            TestApp.Mp3(music, "a copy.mp3", wav, "Song A");
            app.Scan(new[] { music });
            app.FindDuplicates();
            // Answering Yes deletes the copy, and the group left with one track disappears, so
            // Groups is empty.
            TestApp.Answer("Yes", () => new cAudio().Delete(app.db.GetData4File(music + "/a copy.mp3").Id));
            Assert.Equal("", Groups());

            string more = TestApp.Folder("more");
            string other = TestApp.Recording();
            TestApp.Mp3(more, "b.mp3", other, "Song B");
            TestApp.Mp3(more, "b copy.mp3", other, "Song B");
            app.Scan(new[] { more });
            int gidShown = 0;
            app.FileProcessed += (s, e) => gidShown = e.data.MetaData.rsv;
            app.FindDuplicates();

            // Groups lists only members whose groupid has a t_duplGroup row, so "2:" shows that
            // the new members point at the new group row.
            Assert.Equal("2:b copy.mp3,b.mp3", Sorted(Groups()));
            Assert.Equal(3, gidShown);
        }
    }
}
