using System.Collections.Generic;
using System.IO;
using Xunit;

namespace MCI.Tests
{
    public class ScanTests
    {
        [Fact]
        public void ScanStoresEachAudioFileWithItsTagsAndIndexes()
        {
            cApp app = TestApp.Start();
            string music = TestApp.Folder("music");
            string mp3 = TestApp.Mp3(music, "a.mp3", TestApp.Recording(), "Song A");
            string ogg = TestApp.Ogg(music, "b.ogg", TestApp.Recording(), "Song B");
            File.WriteAllText(Path.Combine(music, "notes.txt"), "text");
            List<string> events = new List<string>();
            app.ScanFolderCanged += (s, e) => events.Add("folder");
            app.FileProcessed += (s, e) => events.Add(e.data.MetaData.filename);
            app.OperationFinished += (s, e) => events.Add("finished " + e.What);

            app.Scan(new[] { music });

            Assert.Equal(2, TestApp.Scalar("SELECT count(*) FROM t_mps"));
            cAudio a = app.db.GetData4File(mp3);
            Assert.Equal("Song A", a.MetaData.title);
            Assert.Equal("Artist", a.MetaData.artist);
            Assert.Equal(1999, a.MetaData.year);
            Assert.Equal(5, a.MetaData.length);
            Assert.Equal("MP3", a.MetaData.codec);
            Assert.Equal(2, a.MetaData.quality);
            Assert.InRange(a.MetaData.bitrate, 127, 129);
            Assert.Equal("Vorbis", app.db.GetData4File(ogg).MetaData.codec);
            Assert.True(TestApp.Scalar("SELECT count(*) FROM t_si5a WHERE id = " + a.Id) > 20);
            Assert.True(TestApp.Scalar("SELECT count(*) FROM t_sifa WHERE id = " + a.Id) > 2);
            Assert.Equal(new[] { "folder", "a.mp3", "b.ogg", "finished 1" }, events.ToArray());
        }
    }
}
