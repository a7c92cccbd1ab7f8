using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using MCI.Properties;

namespace MCI
{
    /// <summary>
    /// The application object: the one instance, made at start, holds the inventory database, the
    /// enabled formats and the log file names, and runs the scan and the duplicate search.
    /// </summary>
    public class cApp
    {
        public const int OP_SCAN = 1;
        public const int OP_DUPLICATES = 2;

        public static cApp Application;
        public cDB db;
        public string LogFileDatePrefix = DateTime.Now.ToString("yyyyMMdd");

        internal event EventHandler<ScanFolderCangedEventArgs> ScanFolderCanged;
        internal event EventHandler<FileProcessingEventArgs> FileProcessing;
        internal event EventHandler<FileProcessedEventArgs> FileProcessed;
        internal event EventHandler<OperationFinishedEventArgs> OperationFinished;

        public cApp()
        {
            Application = this;
            // cAudio writes its last-scan and error logs into log\ under the working folder.
            Directory.CreateDirectory("log");
            db = new cDB();
        }

        public bool bMP3
        {
            get { return Settings.Default.bMP3; }
            set { Settings.Default.bMP3 = value; Settings.Default.Save(); }
        }

        public bool bOGG
        {
            get { return Settings.Default.bOGG; }
            set { Settings.Default.bOGG = value; Settings.Default.Save(); }
        }

        public bool bAAC
        {
            get { return Settings.Default.bAAC; }
            set { Settings.Default.bAAC = value; Settings.Default.Save(); }
        }

        public static void writelog(string file, string text)
        {
            File.AppendAllText(file, text + Environment.NewLine);
        }

        /// <summary>
        /// Analyses and stores each file of an enabled format directly in the given folders
        /// (entries of ucFolders.Folders). A file that can't be analysed is left out; cAudio has
        /// logged it.
        /// </summary>
        public void Scan(IEnumerable<string> folders)
        {
            foreach (string folder in folders)
            {
                DirectoryInfo di = new DirectoryInfo(ucFolders.DirPath(folder));
                if (ScanFolderCanged != null) ScanFolderCanged(this, new ScanFolderCangedEventArgs(di.FullName));
                foreach (FileInfo fi in di.GetFiles())
                {
                    if (!ucFolders.IsEnabledFormat(fi.Extension)) continue;
                    if (FileProcessing != null) FileProcessing(this, new FileProcessingEventArgs(fi.FullName));
                    cAudio data = new cAudio(fi);
                    if (data.MetaData.quality != 0) db.SaveAudio(data);
                    if (FileProcessed != null) FileProcessed(this, new FileProcessedEventArgs(data));
                }
            }
            if (OperationFinished != null) OperationFinished(this, new OperationFinishedEventArgs(OP_SCAN));
        }

        /// <summary>
        /// Checks each unchecked track, in id order, against the others and groups the duplicates.
        /// </summary>
        public void FindDuplicates()
        {
            List<int> ids = new List<int>();
            using (SQLiteCommand cmd = db.CreateCommand("SELECT id FROM t_mps WHERE is_checked = 0 ORDER BY id"))
            using (DbDataReader r = cmd.ExecuteReader())
            {
                while (r.Read()) ids.Add(r.GetInt32(0));
            }

            // The id the next group row will get: t_duplGroup is AUTOINCREMENT, so deleted groups
            // leave gaps that MAX(id) would not see.
            int gid = 1;
            using (SQLiteCommand cmd = db.CreateCommand("SELECT seq FROM sqlite_sequence WHERE name = @name"))
            {
                cmd.Parameters.AddWithValue("@name", "t_duplGroup");
                object seq = cmd.ExecuteScalar();
                if (seq != null) gid = Convert.ToInt32(seq) + 1;
            }

            DateTime started = DateTime.Now;
            for (int i = 0; i < ids.Count; i++)
            {
                cAudio data = new cAudio();
                data.Load(ids[i]);
                // An earlier track of this run may have put this one into its group already.
                if (data.IsChecked) continue;
                data.CheckDupl(ids[i], out gid, gid, 0);
                db.MarkAsChecked(data);

                int left = ids.Count - i - 1;
                TimeSpan timeLeft = TimeSpan.FromTicks((DateTime.Now - started).Ticks / (i + 1) * left);
                data.SetCheckedStatus(left, timeLeft.ToString(@"hh\:mm\:ss"));
                data.SetGID(gid);
                if (FileProcessed != null) FileProcessed(this, new FileProcessedEventArgs(data));
            }
            if (OperationFinished != null) OperationFinished(this, new OperationFinishedEventArgs(OP_DUPLICATES));
        }
    }
}
