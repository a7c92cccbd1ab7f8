/*
 * Checks folder scanning: which files become t_mps rows with their tags and index rows, the order
 * of events a scan raises, the error and last-file logs, rescanning, format switches and file
 * lookup.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace MCI.Tests
{
    public class ScanTests
    {
        private static string Log(string name)
        {
            // Log files sit in a "log" folder relative to the current directory, named with the
            // application's date prefix.
            return Path.Combine("log", cApp.Application.LogFileDatePrefix + name);
        }

        [Fact]
        public void ScanStoresEachAudioFileWithItsTagsAndIndexesAndLogsTheRest()
        {
            cApp app = TestApp.Start();
            string music = TestApp.Folder("music");
            string mp3 = TestApp.Mp3(music, "a.mp3", TestApp.Recording(), "Song A");
            string ogg = TestApp.Ogg(music, "b.ogg", TestApp.Recording(), "Song B");
            string fake = Path.Combine(music, "c.mp3");
            // c.mp3 has an audio extension but holds no audio, so it is processed with quality 0,
            // logged as an error and not stored. notes.txt is not processed at all.
            File.WriteAllText(fake, "not audio");
            File.WriteAllText(Path.Combine(music, "notes.txt"), "text");
            List<string> events = new List<string>();
            app.ScanFolderCanged += (s, e) => events.Add("folder " + e.Folder);
            app.FileProcessing += (s, e) => events.Add(Path.GetFileName(e.FileName));
            app.FileProcessed += (s, e) => events.Add(e.data.MetaData.quality + " " + e.data.MetaData.filename);
            app.OperationFinished += (s, e) => events.Add("finished " + e.What);
            // The first scan on a machine finds no temp copy of an earlier file to replace.
            File.Delete(Path.Combine(Path.GetTempPath(), "mci_tmp.mp3"));

            app.Scan(new[] { music });

            Assert.Equal(2, TestApp.Scalar("SELECT count(*) FROM t_mps"));
            cAudio a = app.db.GetData4File(mp3);
            Assert.Equal("Song A", a.MetaData.title);
            Assert.Equal("Artist", a.MetaData.artist);
            Assert.Equal("Album", a.MetaData.album);
            Assert.Equal(1999, a.MetaData.year);
            Assert.Equal(3, a.MetaData.trck);
            Assert.Equal(5, a.MetaData.length);
            Assert.Equal("MP3", a.MetaData.codec);
            Assert.Equal(2, a.MetaData.quality);
            // A range is accepted rather than one exact value.
            Assert.InRange(a.MetaData.bitrate, 127, 129);
            cAudio b = app.db.GetData4File(ogg);
            Assert.Equal("Vorbis", b.MetaData.codec);
            Assert.Equal(5, b.MetaData.icodec);
            // t_si5a holds the MP3's index rows and t_sifa the Ogg's, and only their counts are
            // checked.
            Assert.True(TestApp.Scalar("SELECT count(*) FROM t_si5a WHERE id = " + a.Id) > 20);
            Assert.True(TestApp.Scalar("SELECT count(*) FROM t_sifa WHERE id = " + b.Id) > 2);
            // There are eight events: the folder with a trailing "/", a processing and a processed
            // event for each of the three audio files, then "finished 1".
            Assert.Equal("folder " + music + "/", events[0]);
            Assert.Equal("finished 1", events[7]);
            // For i = 1, 3 and 5, the processed text ends with the name just announced, e.g.
            // "a.mp3" then "2 a.mp3". The files may come in any order.
            for (int i = 1; i < 7; i += 2) Assert.EndsWith(" " + events[i], events[i + 1]);
            string[] processed = { events[2], events[4], events[6] };
            Assert.Contains("0 c.mp3", processed);
            Assert.Contains("2 a.mp3", processed);
            Assert.Contains(processed, e => e.EndsWith(" b.ogg") && !e.StartsWith("0"));
            Assert.Contains(fake, File.ReadAllText(Log("_errlog.txt")));
            // The last-scan log holds the full path of the third file processed.
            Assert.Equal(Path.Combine(music, events[5]), File.ReadAllText(Log("_lastscanfile.txt")).Trim());
        }

        [Fact]
        public void ScanningAgainUpdatesTheSameRows()
        {
            cApp app = TestApp.Start();
            string music = TestApp.Folder("music");
            string mp3 = TestApp.Mp3(music, "a.mp3", TestApp.Recording(), "Song A");
            app.Scan(new[] { music });
            int id = app.db.GetData4File(mp3).Id;
            long indexes = TestApp.Scalar("SELECT count(*) FROM t_si5a");

            TestApp.Mp3(music, "a.mp3", TestApp.Recording(), "Song A again");
            app.Scan(new[] { music });

            cAudio again = app.db.GetData4File(mp3);
            Assert.Equal(id, again.Id);
            Assert.Equal("Song A again", again.MetaData.title);
            Assert.Equal(1, TestApp.Scalar("SELECT count(*) FROM t_mps"));
            Assert.Equal(indexes, TestApp.Scalar("SELECT count(*) FROM t_si5a"));
        }

        [Fact]
        public void AFormatSwitchedOffIsNotScanned()
        {
            cApp app = TestApp.Start();
            string music = TestApp.Folder("music");
            string wav = TestApp.Recording();
            TestApp.Mp3(music, "a.mp3", wav, "Song A");
            string ogg = TestApp.Ogg(music, "b.ogg", wav, "Song B");
            // With MP3 off, only the Ogg file is stored, though both hold the same audio.
            app.bMP3 = false;

            app.Scan(new[] { music });

            Assert.Equal(1, TestApp.Scalar("SELECT count(*) FROM t_mps"));
            Assert.NotNull(app.db.GetData4File(ogg));
        }

        [Fact]
        public void LookingUpAFileGivesItsStoredTrackOrNull()
        {
            cApp app = TestApp.Start();
            string music = TestApp.Folder("music");
            string mp3 = TestApp.Mp3(music, "a.mp3", TestApp.Recording(), "Song A");
            app.Scan(new[] { music });

            Assert.Equal(mp3, app.db.GetData4File(mp3).MetaData.filename_path);
            // An unknown path gives null, not an empty track.
            Assert.Null(app.db.GetData4File(Path.Combine(music, "b.mp3")));
        }
    }
}
