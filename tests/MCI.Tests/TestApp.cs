using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

// cApp.Application is one instance for the whole program, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MCI.Tests
{
    /// <summary>
    /// Starts the program's application object once, as Program.Main does, and gives each test a
    /// new database and folder of its own.
    /// </summary>
    static class TestApp
    {
        public static string Dir;

        public static cApp Start()
        {
            Dir = Path.Combine(Path.GetTempPath(), "mci-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            if (cApp.Application == null)
            {
                // An existing DBPath opens without the folder prompt.
                string first = Path.Combine(Dir, "first.db");
                File.WriteAllBytes(first, new byte[0]);
                new RegMCI().SetString("DBPath", first);
                new cApp();
            }
            cApp.Application.bMP3 = cApp.Application.bOGG = cApp.Application.bAAC = true;
            cApp.Application.db.SetDBFileName(Path.Combine(Dir, "smci.db"));
            return cApp.Application;
        }

        public static string Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Dir, name)).FullName;
        }

        /// <summary>
        /// Five seconds of new noise, so each recording made is another.
        /// </summary>
        public static string Recording()
        {
            string wav = Path.Combine(Dir, Guid.NewGuid().ToString("N") + ".wav");
            Run("sox", "-n -r 44100 -c 2 \"" + wav + "\" synth 5 pinknoise");
            return wav;
        }

        /// <summary>
        /// Encodes a recording at 128 kbps with the given tags; one recording always gives the same
        /// audio frames, whatever the tags.
        /// </summary>
        public static string Mp3(string folder, string name, string wav, string title, int year = 1999)
        {
            string mp3 = Path.Combine(folder, name);
            Run("lame", "--quiet -b 128 --tt \"" + title + "\" --ta Artist --tl Album --tg Rock --ty " + year + " --tn 3 \"" + wav + "\" \"" + mp3 + "\"");
            return mp3;
        }

        public static string Ogg(string folder, string name, string wav, string title)
        {
            string ogg = Path.Combine(folder, name);
            Run("ffmpeg", "-loglevel error -y -i \"" + wav + "\" -c:a libvorbis -metadata title=\"" + title + "\" \"" + ogg + "\"");
            return ogg;
        }

        private static void Run(string exe, string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo(exe, args) { UseShellExecute = false }))
            {
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        public static long Scalar(string sql)
        {
            using (var cmd = cApp.Application.db.CreateCommand(sql))
            {
                return Convert.ToInt64(cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// Runs action, clicking the given button of each window it opens (a message box or
        /// dialog) after prepare, if any, has set that window up; returns the windows' captions.
        /// </summary>
        public static string Answer(string button, Action action, Action<Form> prepare = null)
        {
            string captions = "";
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    Button b = Find<Button>(form, c => c.Text.Replace("&", "") == button);
                    if (b != null && form.Visible && form.Modal)
                    {
                        captions += form.Text + ";";
                        if (prepare != null) prepare(form);
                        b.PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); }
            return captions;
        }

        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T && match((T)c)) return (T)c;
                T found = Find(c, match);
                if (found != null) return found;
            }
            return null;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return Find<T>(parent, c => c.Name == name);
        }
    }
}
