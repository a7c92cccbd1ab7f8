/*
 * Keeps a single SQLite connection to the MCI database and offers the queries the user interface
 * needs. Constructing cDB calls Open(null), which takes the path from the registry value DBPath or
 * asks the user for a folder, then opens that file or builds a fresh schema with CreateDB.
 * FetchData and FetchDuplicates read whole tables into a DataTable, filter them in memory through
 * a DataView and hand the view to a ucBrowse or ucDuplicates control. The command helpers return
 * null while no connection is open, so callers depend on Open having succeeded, which isConnected
 * reports. The small EventArgs classes at the end carry a file, folder or integer code to event
 * handlers.
 */
using System;
using System.IO;
using System.Windows.Forms;

using System.Data;
using System.Data.SQLite;

using Microsoft.VisualBasic;

namespace MCI
{
    public class cDB
    {
        public bool isConnected()
        {
            if (_cnn != null) return true;
            else return false;
        }

        /// <summary>
        /// The only connection; null means not connected, and every query method uses it, so Open
        /// or SetDBFileName must succeed first.
        /// </summary>
        private SQLiteConnection _cnn;
        /// <summary>
        /// Set by Open before the open is attempted and kept after a failure or a cancelled dialog,
        /// so GetDBFileName can return a path with no open connection behind it.
        /// </summary>
        private string dbFile="";
        
        public cDB()
        {
            Open(null);
        }
        public string GetDBFileName() { return this.dbFile; }
        /// <summary>
        /// Returns true only if Open left a connection behind; a failed or cancelled open shows its
        /// own message and yields false here.
        /// </summary>
        public bool SetDBFileName(string _DBFileName) 
        {
            Open(_DBFileName);
            if (_cnn != null) return true;
            else return false;
        }

        /// <summary>
        /// Can be called when already closed; it then only resets _cnn to null.
        /// </summary>
        public void Close()
        {
            if (_cnn != null) { _cnn.Close(); }
            _cnn = null;
        }
        /// <summary>
        /// Opens the file given by _DBFileName, or, when that is null or three characters or
        /// shorter, the path stored in the registry, falling back to a folder dialog. A missing
        /// file is created with the full schema rather than reported.
        /// </summary>
        public void Open(string _DBFileName)
        {
            bool bSelFolder = false;
            try
            {
                // Any previous connection is dropped first, so a failed attempt leaves the object
                // disconnected rather than still on the old database.
                Close();
                // For example "C:\" has three characters and falls through to the registry lookup,
                // while "a.db" is used directly.
                if (_DBFileName != null && _DBFileName.Length > 3)
                {
                    dbFile = _DBFileName;
                    if (!File.Exists(dbFile))
                    {
                        CreateDB(dbFile);
                    }
                    else
                    {
                        _cnn = new SQLiteConnection("Data Source=" + dbFile + ";UTF8Encoding=True;Version=3;");
                        _cnn.Open();
                    }
                }
                else
                {
                    RegMCI reg = new RegMCI();
                    dbFile = reg.GetString("DBPath");

                    //Check Path
                    if (dbFile != null && dbFile.Length > 1)
                    {
                        if (!File.Exists(dbFile))
                        {
                            // A stored path whose file has disappeared is not recreated there; the
                            // user is asked for a new folder instead.
                            MessageBox.Show("Database not found!");
                            bSelFolder = true;
                        }
                    }
                    else
                    {
                        bSelFolder = true;
                    }

                    //Or Select folder
                    if (bSelFolder)
                    {
                        FolderBrowserDialog fldDlg = new FolderBrowserDialog();
                        fldDlg.Description = "Please select folder for MCI database:";
                        // Cancelling, or choosing a path shorter than two characters, returns with
                        // _cnn still null, which callers see through isConnected.
                        DialogResult rslt = fldDlg.ShowDialog();

                        //User Cancel
                        if (rslt != DialogResult.OK) return;
                        if (fldDlg.SelectedPath.Length < 2)
                        {
                            return;
                        }

                        // The file name is fixed to smci.db inside the chosen folder, and the path
                        // is saved to the registry before the file is opened or created, so the
                        // next start goes straight to it.
                        dbFile = fldDlg.SelectedPath + "\\smci.db";
                        reg.SetString("DBPath", dbFile);
                        if (!File.Exists(dbFile))
                        {
                            CreateDB(dbFile);
                        }
                        else
                        {
                            _cnn = new SQLiteConnection("Data Source=" + dbFile + ";UTF8Encoding=True;Version=3;");
                            _cnn.Open();
                        }
                    }
                    else
                    {
                        _cnn = new SQLiteConnection("Data Source=" + dbFile + ";UTF8Encoding=True;Version=3;");
                        _cnn.Open();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only shown, not rethrown; callers must check isConnected()
                // afterwards, which a connection that failed to open does not pass.
                Close();
                MessageBox.Show(e.Message + "\n" + e.StackTrace, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Opens a new connection on DBlocation with New=True and runs the schema statements in
        /// order, leaving _cnn open for use. A failing statement throws to the caller; from Open it
        /// lands in the catch there, which closes the connection.
        /// </summary>
        public void CreateDB(string DBlocation)
        {
            _cnn = new SQLiteConnection("Data Source=" + DBlocation + ";Version=3;New=True;");
            _cnn.Open();

            // This batch holds two statements: the t_mps table of audio file data and a unique
            // index on filename_path, so the same full path cannot be stored twice.
            String sql = "CREATE TABLE t_mps ( id             integer PRIMARY KEY AUTOINCREMENT UNIQUE, filename_path  nvarchar NOT NULL, filename       nvarchar NOT NULL, crc_id         char(64), title          nvarchar(256), artist         nvarchar(256), album          nvarchar(256), genre          nvarchar(256), year           integer, composer       nvarchar(256), trck           smallint DEFAULT 0, length_s       integer NOT NULL, size_b         integer NOT NULL, codec          nvarchar(256) NOT NULL, icodec         smallint DEFAULT 0, bitrate        integer NOT NULL, bitrate_type   smallint, channel        smallint NOT NULL, sample_rate    integer NOT NULL, bps            integer NOT NULL, quality        smallint NOT NULL, ts_fileadd     timestamp, ts_fileo       timestamp, ts_filem       timestamp, is_checked     smallint DEFAULT 0, is_sent        smallint DEFAULT 0);CREATE UNIQUE INDEX t_mps_fullname ON t_mps (filename_path);";
            SQLiteCommand cmd = new SQLiteCommand(sql, _cnn);
            cmd.ExecuteNonQuery();

            sql = "CREATE TABLE t_fi( ind     integer PRIMARY KEY AUTOINCREMENT UNIQUE, id integer NOT NULL, cnt integer NOT NULL, lo        BLOB NOT NULL, hi        BLOB NOT NULL);";
            cmd = new SQLiteCommand(sql, _cnn);
            cmd.ExecuteNonQuery();

            sql = "CREATE TABLE t_sifa(  id        integer NOT NULL,  si     integer NOT NULL,  pos  integer NOT NULL);";
            cmd = new SQLiteCommand(sql, _cnn);
            cmd.ExecuteNonQuery();

            sql = "CREATE TABLE t_si5a(  id        integer NOT NULL,  si     integer NOT NULL,  pos  integer NOT NULL);";
            cmd = new SQLiteCommand(sql, _cnn);
            cmd.ExecuteNonQuery();

            // t_duplGroup and t_duplGroupMembers link groups of duplicates to t_mps rows by id;
            // FetchDuplicates joins them through mpsid.
            sql = "CREATE TABLE t_duplGroup (  id  integer PRIMARY KEY AUTOINCREMENT UNIQUE, title text, artist text, length text);";
            cmd = new SQLiteCommand(sql, _cnn);
            cmd.ExecuteNonQuery();

            sql = "CREATE TABLE t_duplGroupMembers (  groupid  integer,  mpsid  integer);";
            cmd = new SQLiteCommand(sql, _cnn);
            cmd.ExecuteNonQuery();
            
        }

        /// <summary>
        /// Binds t_mps rows, optionally filtered by one field, to the ucBrowse control passed as
        /// source; source must be a ucBrowse or the cast throws.
        /// </summary>
        public void FetchData(Object source, string filterType, string filterValue)
        {
            DataTable dt = new DataTable();
            // Display columns: quality 3 shows as High, 2 as Middle, anything else Low; icodec 1
            // to 3 shows as MP3, 4 WMA, 5 Vorbis, anything else AAC; size_kb uses integer
            // division, so 5,000,000 bytes gives 4882; a year or track of 0 shows as an empty
            // string.
            string sql = "SELECT t_mps.*, case when t_mps.quality=3 then 'High' when t_mps.quality=2 then 'Middle' else 'Low' end as qlt, "
                + " case when t_mps.channel=2 then 'Stereo' else 'Mono' end as chl, "
                + " case when t_mps.icodec<4 then 'MP3' when t_mps.icodec=4 then 'WMA' when t_mps.icodec=5 then 'Vorbis' else 'AAC' end as filetype,"
                + " t_mps.size_b/1024 as size_kb, "
                + " case when t_mps.year=0 then '' else cast (t_mps.year as char(4)) end as year_a, "
                + " case when t_mps.trck=0 then '' else cast (t_mps.trck as char(3)) end as trck_a "
                + " FROM t_mps";

            DataView dv;
            String sqlfilter="";

            try
            {
                SQLiteCommand cmd = new SQLiteCommand(sql, _cnn);
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd);

                // All rows are loaded every time; filtering happens afterwards in memory.
                adapter.Fill(dt);
                adapter.Dispose();
                cmd.Dispose();

                if (filterType == "filename") { filterType = "filename_path"; }

                // An empty type or value means no filter. A null type or value throws here and
                // ends in the catch block, which shows all rows.
                if (filterType.Length > 0 && filterValue.Length > 0)
                {
                    // Codec and quality names are turned into the stored numbers that the filetype
                    // and qlt columns are built from, with mp3 covering 1 to 3. An unknown codec
                    // or quality value leaves sqlfilter empty, and the DataView then shows all
                    // rows.
                    if (filterType == "codec")
                    {
                        filterType = "icodec";
                        if (filterValue == "mp3") { sqlfilter = filterType + " in (1,2,3) "; }
                        else if (filterValue == "aac") { sqlfilter = filterType + " ='6'"; }
                        else if (filterValue == "ogg") { sqlfilter = filterType + " ='5'"; }
                        else if (filterValue == "wma") { sqlfilter = filterType + " ='4'"; }
                    }
                    else if (filterType == "quality")
                    {
                        if (filterValue == "High") { sqlfilter = filterType + " ='3'"; }
                        else if (filterValue == "Middle") { sqlfilter = filterType + " ='2'"; }
                        else if (filterValue == "Low") { sqlfilter = filterType + " ='1'"; }
                    }
                    else
                    {
                        // Only year and bitrate with numeric values compare by equality, e.g. year
                        // 2001 gives "year = '2001'". Everything else is a substring match with
                        // quotes doubled, so artist O'Neil gives "artist like '%O''Neil%'".
                        if (Information.IsNumeric(filterValue) && (filterType == "year" || filterType == "bitrate"))
                        {
                            sqlfilter = filterType + " = '" + filterValue + "'";
                        }
                        else
                        {
                            sqlfilter = filterType + " like '%" + filterValue.Replace("'", "''") + "%'";
                        }
                    }
                    // The filter is a DataView row filter over the loaded columns, not SQL sent to
                    // SQLite, so it can also name the computed columns.
                    dv = new DataView(dt, sqlfilter, "", DataViewRowState.CurrentRows);
                }
                else
                {
                    dv = dt.DefaultView;
                }

                // An empty result clears the control instead of binding an empty view.
                if (dv.Count > 0)
                {
                    ((ucBrowse)source).DataSource = dv;
                }
                else
                {
                    ((ucBrowse)source).DataSource = null;
                }
            }
            catch (Exception e)
            {
                // On any failure whatever the table holds is bound unfiltered, so the control is
                // still filled if the load itself worked.
                MessageBox.Show(e.Message);
                dv = dt.DefaultView; 
                ((ucBrowse)source).DataSource = dv;
            }
        }

        /// <summary>
        /// Returns the stored full path for a t_mps id, or an empty string when no row matches. The
        /// command comes from the application-wide db object in cApp rather than this instance's
        /// connection, with the id passed as a parameter.
        /// </summary>
        public string FetchFilePath(int FileId)
        {
            string s = "";
            
            using (SQLiteCommand cmd = cApp.Application.db.CreateCommand("SELECT filename_path FROM t_mps WHERE  id= @id"))
            {
                SQLiteParameter par = cmd.CreateParameter();
                par.ParameterName = "@id";
                par.Value = FileId;

                cmd.Parameters.Add(par);


                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        s = reader.GetString(0);
                    }

                    reader.Close();
                    reader.Dispose();
                }
            }
            return s;
        }

        /// <summary>
        /// Works like FetchData but lists only files that belong to a duplicate group, with the
        /// group id as gid and rows sorted by it; a file in two groups appears twice.
        /// </summary>
        public void FetchDuplicates(Object source, string filterType, string filterValue)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT gm.groupid as gid, m.*, case when m.quality=3 then 'High' when m.quality=2 then 'Middle' else 'Low' end as qlt, "
                    + " case when m.channel=2 then 'Stereo' else 'Mono' end as chl, "
                    + " case when m.icodec<4 then 'MP3' when m.icodec=4 then 'WMA' when m.icodec=5 then 'Vorbis' else 'AAC' end as filetype,"
                    + " m.size_b/1024 as size_kb, "
                    + " case when m.year=0 then '' else cast (m.year as char(4)) end as year_a, "
                    + " case when m.trck=0 then '' else cast (m.trck as char(3)) end as trck_a "
                    + " FROM t_mps as m JOIN t_duplGroupMembers gm ON gm.mpsid = m.id order by gid";

            DataView dv;

            try
            {
                SQLiteCommand cmd = new SQLiteCommand(sql, _cnn);
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd);

                adapter.Fill(dt);
                adapter.Dispose();
                cmd.Dispose();

                // groupid is accepted as a filter name and mapped to the gid alias, which only
                // exists in the loaded table.
                if (filterType == "filename") { filterType = "filename_path"; }
                else if (filterType == "groupid") { filterType = "gid"; }

                if (filterType.Length > 0 && filterValue.Length > 0)
                {
                    String sqlFilter;
                    // Unlike FetchData, quality is compared here as the stored number 1 to 3, and
                    // there is no codec mapping, so codec matches the codec text column by
                    // substring.
                    if (Information.IsNumeric(filterValue) && (filterType == "gid" || filterType == "year" || filterType == "bitrate" || filterType == "quality"))
                    {
                        sqlFilter = filterType + " = '" + filterValue + "'";
                    }
                    else
                    {
                        sqlFilter = filterType + " like '%" + filterValue.Replace("'", "''") + "%'";
                    }

                    dv = new DataView(dt, sqlFilter, "", DataViewRowState.CurrentRows);
                }
                else
                {
                    dv = dt.DefaultView;
                }

                if (dv.Count > 0)
                {
                    ((ucDuplicates)source).DataSource = dv;
                }
                else
                {
                    ((ucDuplicates)source).DataSource = null;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                dv = dt.DefaultView;
                ((ucDuplicates)source).DataSource = dv;
            }


        }

        /// <summary>
        /// Returns null when not connected; callers must check before using the result.
        /// </summary>
        public SQLiteCommand CreateCommand()
        {
            if (_cnn == null) { return null; }
            return _cnn.CreateCommand();
            
        }
        public SQLiteCommand CreateCommand(string commandText)
        {
            if (_cnn == null) { return null; }
            SQLiteCommand cmd = _cnn.CreateCommand();
            cmd.CommandText = commandText;
            return cmd;
        }
        /// <summary>
        /// Requires an open connection; unlike CreateCommand there is no null check.
        /// </summary>
        public SQLiteTransaction BeginTransaction()
        {
            return _cnn.BeginTransaction();
        }
        // CRUD updater methods


        public void MarkAsChecked(cAudio data)
        {
            // Only sets the property on the given object; storing it is left to SaveAudio, which
            // calls the object's Save.
            data.IsChecked = true;
        }
        public void MarkAsSend(cAudio data)
        {
            data.IsSent = true;
        }

        /// <summary>
        /// Looks up the id for an exact full path and loads a cAudio for it, or returns null when
        /// the path is not stored. ExecuteScalar gives null for no row and a 64-bit integer
        /// otherwise, hence Convert.ToInt32.
        /// </summary>
        public cAudio GetData4File(string fileName)
        {
            using (SQLiteCommand cmd = CreateCommand("SELECT id FROM t_mps WHERE filename_path = @filename_path"))
            {
                cmd.Parameters.AddWithValue("@filename_path", fileName);
                object id = cmd.ExecuteScalar();
                if (id == null) return null;
                cAudio data = new cAudio();
                data.Load(Convert.ToInt32(id));
                return data;
            }
        }

        public void SaveAudio(cAudio data)
        {
            data.Save();
        }
    }

    /// <summary>
    /// Passes the cAudio of a handled file to event handlers through a public field.
    /// </summary>
    class FileProcessedEventArgs : EventArgs
    {
        public cAudio data;
        public FileProcessedEventArgs(cAudio data)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// Passes the name of the file being handled; read-only after construction.
    /// </summary>
    class FileProcessingEventArgs : EventArgs
    {
        private string _filename;
        public string FileName
        {
            get { return _filename; }
        }

        public FileProcessingEventArgs(string filename)
        {
            this._filename = filename;
        }
    }

    /// <summary>
    /// Passes a folder path; read-only after construction.
    /// </summary>
    class ScanFolderCangedEventArgs : EventArgs
    {
        private string _folder;
        public string Folder
        {
            get { return _folder; }
        }

        public ScanFolderCangedEventArgs(string folder)
        {
            this._folder = folder;
        }
    }

    /// <summary>
    /// Passes an integer code chosen by whoever raises the event; this class gives it no further
    /// meaning.
    /// </summary>
    class OperationFinishedEventArgs : EventArgs
    {
        private int _what;
        public int What
        {
            get { return _what; }
        }

        public  OperationFinishedEventArgs (int what)
        {
            this._what = what;
        }
    }

}
