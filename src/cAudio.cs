/*
 * Wraps a single audio track: the FileInfo constructor copies the file to a temporary path and
 * passes it to the native dmci.dll routine ProcessFileExSI. The returned metadata is kept in _data
 * and two flat index arrays in _si5a and _sifa. Save and SaveData write the metadata into t_mps
 * and the index pairs into t_si5a and t_sifa, while Load reads a row back into the same fields.
 * CheckDupl compares the stored indexes of one track with every other track through CheckFIs and
 * CheckFI and records matches in t_duplGroup and t_duplGroupMembers. Update, MoveToPath, Delete,
 * DeleteFiles and DeleteFromDuplicates edit rows, and where needed files on disk, inside
 * transactions on the shared connection cApp.Application.db; _Id names the current row, and tname,
 * set by CheckDupl, decides which index table CheckFIs and CheckFI read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Data.SQLite;
using System.Data.Common;
using System.Collections;
using MCI.Properties;


namespace MCI
{
    /// <summary>
    /// Класс - обертка C# для передачи аудиоданных в dmci.dll и обратно. В классе реализована
    /// работа с данными через локальную БД.
    /// </summary>
    public class cAudio
    {
      //Объявление функции для вызова из библиотеки dmci.dll
      [DllImport("dmci.dll", CharSet = CharSet.Unicode)]
      private static extern int ProcessFileExSI(ref MetaDataEx md, out ShortIndex si5a, out ShortIndex sifa, ref Params prms);

      /// <summary>
      /// Hands the current metadata back to the native library by reference; Update calls it only
      /// after its database row has been committed.
      /// </summary>
      [DllImport("dmci.dll", CharSet = CharSet.Unicode)]
      private static extern int UpdateFile(ref MetaDataEx md);

      //объявление локальных переменных
      private int _Id;
      /// <summary>
      /// Filled only by Load, from the ts_fileadd column; SaveData does not read it.
      /// </summary>
      private DateTime _created;
      private DateTime _fileo;
      /// <summary>
      /// Filled only by Load from ts_filem; SaveData writes the current time to that column instead
      /// of this value.
      /// </summary>
      private DateTime _changed;
      /// <summary>
      /// Mirrors the is_checked column: Load sets it directly, the IsChecked setter can also write
      /// the row, and SaveData stores it with the rest of the row.
      /// </summary>
      private bool _isChecked;
      private bool _isSent;

      /// <summary>
      /// Name of the index table used by the comparison methods, either t_si5a or t_sifa; CheckDupl
      /// sets it on every call and CheckFIs and CheckFI read it, so they must run after CheckDupl
      /// has chosen the table.
      /// </summary>
      private string tname;
      /// <summary>
      /// Metadata record exchanged with dmci.dll by reference and copied field by field to and from
      /// t_mps; most public methods change it in memory before touching the database.
      /// </summary>
      private MetaDataEx _data;

      /// <summary>
      /// Flat arrays of (si, pos) pairs: even elements are index values, odd ones their positions.
      /// They are filled only at the end of the FileInfo constructor and written by SaveData two
      /// elements per row.
      /// </summary>
      private Int32[] _si5a;
      private Int32[] _sifa;
      /// <summary>
      /// Parameter block passed by reference to ProcessFileExSI; the FileInfo constructor sets its
      /// four fields before the call.
      /// </summary>
      private Params _prms = new Params();

      private int[] _fiHC;
      private int[] _fiLC;
      private int _fiSizeC;

      private double gvTV = 0.3;
      /// <summary>
      /// CheckDupl multiplies it by the number of distinct index values of the current track to get
      /// the minimum number of matching rows a candidate needs.
      /// </summary>
      private double gKThresh = 0.6;

      /// <summary>
      /// CheckFIs needs strictly more coincident index values than this, so with 10 a candidate
      /// passes only at 11 matches.
      /// </summary>
      private byte gMinNumFIOk = 10;
      //объем корреляционного фрагмента
      private byte gCheckCorLength = 150;
 
      /// <summary>
      /// Конструктор класса.
      /// </summary>
      public cAudio()
      {
      }

        /// <summary>
        /// Создание класса и передачи в библиотеку dmci.dll  
        /// через указатели для анализа данных.
        /// </summary>
        /// <param name="file">Информация о файле</param>
        public cAudio(FileInfo file)
        {
            // Name and path come from the source file first; the path is replaced by the temporary
            // copy below and restored after the native call.
            _data.filename = file.Name;
            _data.filename_path = file.FullName;
        

            ShortIndex si;
            ShortIndex sifa;
            int stat;
            

            // Копирование файла во временный файл mci_tmp
            string filename_p = Path.GetTempPath() + "mci_tmp" + file.Extension;
            // The native routine reads the file named in _data.filename_path, so from here until
            // the call returns it points at the copy in the temp folder, not at the source.
            _data.filename_path = filename_p;

            FileInfo f = new FileInfo(filename_p);
            // A read-only leftover from an earlier scan would block the Delete below, so its
            // attributes are reset first.
            if (f.Exists && f.IsReadOnly) f.Attributes = FileAttributes.Normal;

            try
            {
                // The copy overwrites any earlier copy with the same extension; a failure is shown
                // in a message box and the constructor returns with no indexes.
                if (f.Exists) f.Delete();
                File.Copy( file.FullName, _data.filename_path, true);
                
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); return; }


            // Convert.ToInt32 throws OverflowException for a file longer than 2,147,483,647 bytes;
            // this line is outside any try, so the exception leaves the constructor.
            _data.size = Convert.ToInt32(file.Length);

            // The four parameters are the same for every file and go to ProcessFileExSI by
            // reference together with _data.
            _prms.lengthOfFragment = 45000; // 45000
            _prms.shift = 3000;  // 3000
            _prms.stepOfShift = 100; // 100
            _prms.lengthOfIndex = 15000;     //15000

            string infoHint;

                // The path of the file being scanned is written before the native call, so the log
                // still names it if the call does not come back.
                infoHint = file.FullName;

                // FileMode.Create truncates the file each time, so it holds only the last scanned
                // path; the relative log folder is resolved against the current directory.
                FileStream fs = new FileStream(@"log\" + cApp.Application.LogFileDatePrefix + "_lastscanfile.txt"
                                   , FileMode.Create);
                StreamWriter w = new StreamWriter(fs);
                w.WriteLine(infoHint);//
                w.Flush();
                w.Close();
                fs.Close();

            // On success the call fills _data and returns two native buffers described by size and
            // data; a thrown exception is logged to the error log with the file path and ends the
            // constructor.
            try { stat = ProcessFileExSI(ref _data, out si, out sifa, ref _prms); }
            catch (Exception ex)
            {
                // A quality of zero marks this file as failed in _data.
                _data.quality = 0;
                cApp.writelog(@"log\" + cApp.Application.LogFileDatePrefix + "_errlog.txt"
                    , infoHint + "\t" + ex.Message);
                return;
            }
            // Points the record back at the source file now that the temporary copy has been read.
            _data.filename_path = file.FullName;
            // A nonzero status is logged together with the file path, and the constructor returns
            // without filling _si5a and _sifa.
            if (stat != 0)
            {
                infoHint = file.FullName + " " + Convert.ToString(stat);
                cApp.writelog(@"log\" + cApp.Application.LogFileDatePrefix + "_errlog.txt",
                    infoHint);//
                return;
            }

            // _data went to the native call by reference, so name, path and size are set again
            // from the source file after it returns.
            _data.filename_path = file.FullName;
            _data.filename = file.Name;
            _data.size = Convert.ToInt32(file.Length);

            // Marshal.Copy copies si.size Int32 values from the native buffer into a new managed
            // array, and the same is done for the second buffer. SaveData reads the Length of both
            // arrays, so Save depends on the constructor having reached this point.
            _si5a = new Int32[si.size];
            Marshal.Copy(si.data, _si5a, 0, si.size);

            _sifa = new Int32[sifa.size];
            Marshal.Copy(sifa.data, _sifa, 0, sifa.size);
        }
        //свойства класса предназначенные для отображения или передачи в dmci.dll
      #region Properties
        /// <summary>
        /// Id файла в базе данных
        /// </summary>
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        /// <summary>
        /// Дата добавления в базу данных
        /// </summary>
        public DateTime Created
        {
            get { return _created; }
            set { _created = value; }
        }

        /// <summary>
        /// Дата изменения файла
        /// </summary>
        public DateTime Changed
        {
            get { return _changed; }
            set { _changed = value; }
        }

        /// <summary>
        /// Статус проверки на дубликаты
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            // The row is written only on a change from false to true; setting true again, or
            // setting false, changes the in-memory flag alone. The update uses _Id, so the row id
            // must be set before.
            set
            {
                if (value == true && _isChecked == false)
                {
                    using (DbCommand cmd = cApp.Application.db.CreateCommand("UPDATE t_mps SET is_checked = 1 WHERE id = @id"))
                    {
                        DbParameter p = cmd.CreateParameter();
                        p.ParameterName = "@id";
                        p.Value = _Id;
                        cmd.Parameters.Add(p);
                        cmd.ExecuteNonQuery();
                    }
                }

                _isChecked = value;
            }
        }

        /// <summary>
        /// Статус отправки треков на сервер
        /// </summary>
        public bool IsSent
        {
          // Kept in memory only; SaveData writes it to is_sent and Load reads it back.
          get { return _isSent; }
          set { _isSent = value; }
        }
        
        /// <summary>
        /// Данные о файле. Структура MetaData определена в библиотеке dmci.dll
        /// </summary>
        public MetaDataEx MetaData
        {
            // Read-only access to the current record; changes go through SetFileName,
            // SetCheckedStatus, SetGID, Update and MoveToPath.
            get { return _data; }
        }

      #endregion

       
        /// <summary>
        /// метод установки полного имени файла в структуре MetaData
        /// </summary>
        /// <param name="FileName">Имя файла для записи в базу данных (path + filename) </param>
        /// <param name="FileName_path">полное имя файла для отображения в диалоговом окне (path + filename)</param>
        public void SetFileName(string FileName, string FileName_path)
        {
            // Changes only the in-memory record. Because SaveData finds an existing row by
            // filename_path, a new path here makes the next Save insert a new row unless a row
            // with that path already exists.
            _data.filename = FileName;
            _data.filename_path = FileName_path;
        }

        public void SetCheckedStatus(int FilesLeft, string TimeLeft)
        {
            // Stores the two values in the rsv1 and composer fields of the in-memory record;
            // nothing is written to the database.
            _data.rsv1 = FilesLeft;
            _data.composer = TimeLeft;
        }

        public void SetGID(int gid)
        {
            // Stores the group number in the rsv field of the in-memory record only.
            _data.rsv = gid;
        }

        /// <summary>
        /// Обновление данных о файле
        /// </summary>
        /// <param name="id">Id файла в базе данных</param>
        /// <param name="title">Название композиции</param>
        /// <param name="artist">Исполнитель</param>
        /// <param name="composer">Композитор</param>
        /// <param name="genre">Жанр</param>
        /// <param name="album">Альбом</param>
        /// <param name="year">Год</param>
        /// <param name="track">Номер трека</param>
        public void Update(int id, string title, string artist, string composer, string genre, string album, Int16 year, byte track)
        {
            // The in-memory fields are set before the transaction starts; the SQL parameters below
            // are read back from them.
            _Id = id;
            _data.title = title;
            _data.artist = artist;
            _data.composer = composer;
            _data.genre = genre;
            _data.album = album;
            _data.year = year;
            _data.trck = track;


            // Only the seven descriptive columns are written; file name, path and technical fields
            // of the row stay as they are. A failure rolls back and is rethrown with the original
            // as inner exception.
            using (DbTransaction transaction = cApp.Application.db.BeginTransaction())
            {
                try
                {

                    string sql = " UPDATE t_mps SET "
                                 + "title = @title,"
                                 + "artist = @artist,"
                                 + "album = @album,"
                                 + "genre = @genre,"
                                 + "year = @year,"
                                 + "composer = @composer,"
                                 + "trck = @trck"
                                 + " WHERE id = @id;";

                    // Parameters are matched by name, so the order in which they are added does
                    // not matter here.
                    DbCommand cmd = cApp.Application.db.CreateCommand(sql);
                    DbParameter p = cmd.CreateParameter(); p.ParameterName = "@title"; p.Value = _data.title; cmd.Parameters.Add(p);
                    p = cmd.CreateParameter(); p.ParameterName = "@artist"; p.Value = _data.artist; cmd.Parameters.Add(p);
                    p = cmd.CreateParameter(); p.ParameterName = "@album"; p.Value = _data.album; cmd.Parameters.Add(p);
                    p = cmd.CreateParameter(); p.ParameterName = "@genre"; p.Value = _data.genre; cmd.Parameters.Add(p);
                    p = cmd.CreateParameter(); p.ParameterName = "@year"; p.Value = _data.year; cmd.Parameters.Add(p);
                    p = cmd.CreateParameter(); p.ParameterName = "@composer"; p.Value = _data.composer; cmd.Parameters.Add(p);
                    p = cmd.CreateParameter(); p.ParameterName = "@trck"; p.Value = _data.trck; cmd.Parameters.Add(p);
                    p = cmd.CreateParameter(); p.ParameterName = "@id"; p.Value = _Id; cmd.Parameters.Add(p);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    transaction.Commit();

                    // Runs after Commit, so the database row already holds the new values when the
                    // native library gets the record.
                    UpdateFile(ref _data);
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new Exception("Error on update audio data:", ex);
                }
            }
        }

        /// <summary>
        /// метод - ПЕРЕМЕЩЕНИЯ ФАЙЛОВ в БД
        /// перемещение файлов из одного места в MPS в другое под новым именем
        /// записывает в БД новое имя файла и его путь
        /// </summary>
        /// <param name="id">Id файла в базе данных</param>
        /// <param name="filePath">папка в которую перемещается ФАЙЛ</param>
        /// <param name="fileName">новое имя файла</param>
        public void MoveToPath(int id, string filePath, string fileName)
        {
            // _Id is replaced by the given id for this and later calls. The database row is
            // updated first and the file is moved second; Commit follows the move, so if File.Move
            // throws, the rollback undoes the new name in t_mps.
            _Id = id;
            string sql;
            string pathNamePrev = "";
            using (DbTransaction transaction = cApp.Application.db.BeginTransaction())
            {
                try
                {
                    // Сначала ищем имя файла в базе данных  (старое полное имя: путь + имя + расширение)
                    // потом переименовываем его на файловой системе
                    DbCommand cmd;
                    DbParameter p;
                    // Reads the current full path; if no row has this id, pathNamePrev stays empty
                    // and File.Move below throws, which ends in the rollback. fileName must not be
                    // null, because its Length is read.
                    using (cmd = cApp.Application.db.CreateCommand("SELECT filename_path FROM t_mps WHERE id = @id"))
                    {
                        p = cmd.CreateParameter();
                        p.ParameterName = "@id";
                        p.Value = _Id;
                        cmd.Parameters.Add(p);
                        using (DbDataReader r = cmd.ExecuteReader())
                        {
                            if (r.Read()) pathNamePrev = r.GetString(0);

                        }
                    }

                    if (fileName.Length < 1) fileName = Path.GetFileName(pathNamePrev); //если имя файла не пришло, то берем имя предыдущее.
                                                                                        // в данном случае файл просто перемещается в другой каталог
                    _data.filename = fileName;                                  // имя файла - новое в базе данных!
                    _data.filename_path = Path.Combine(filePath, fileName);     //полный путь и имя файла - новое в базе данных!

                    // обновляем в базе данных
                    sql = " UPDATE t_mps SET "
                             + "filename = @filename,"
                             + "filename_path = @filename_path"
                             + " WHERE id = @id;";
                    // Both the bare name and the combined path are written, matching the location
                    // File.Move will produce.
                    cmd = cApp.Application.db.CreateCommand(sql);
                    p = cmd.CreateParameter(); p.ParameterName = "@filename"; p.Value = _data.filename; cmd.Parameters.Add(p);
                    p = cmd.CreateParameter(); p.ParameterName = "@filename_path"; p.Value = _data.filename_path; cmd.Parameters.Add(p);
                    p = cmd.CreateParameter(); p.ParameterName = "@id"; p.Value = _Id; cmd.Parameters.Add(p);
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    //на файловой системе переименовываем
                    File.Move(pathNamePrev, _data.filename_path);
                    //На файловой системе переназначем - это не всегда возможно (файл может быть в читающем процессе
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // Every failure, from the query, the update or the move, is rethrown wrapped;
                    // nothing has been committed at that point.
                    transaction.Rollback();
                    throw new Exception("Error on update audio data:", ex);
                }
            }
        }

        /// <summary>
        /// метод - СОХРАНЕНИЯ ФАЙЛОВ
        /// Сохранить файл и информацию о нем в БД
        /// </summary>
        public void Save()
        {
            // All statements in SaveData run in one transaction, so the t_mps row and both index
            // tables are committed together or not at all.
            using (DbTransaction transaction = cApp.Application.db.BeginTransaction())
            {
                try
                {
                    SaveData();
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new Exception("Error on add new audio data:", ex);
                }
            }
        }

        /// <summary>
        /// Сохранить файл и информацию о нем в БД
        /// </summary>
        private void SaveData()
        {
            // An existing row is recognised only by an exact match on filename_path; a match
            // reuses its id and turns the save into an update plus a full replacement of its index
            // rows.
            bool exists = false;
            using (DbCommand select_cmd = cApp.Application.db.CreateCommand("SELECT id FROM t_mps WHERE filename_path = @filename_path"))
            {
                DbParameter p = select_cmd.CreateParameter();
                p.ParameterName = "@filename_path";
                p.Value = _data.filename_path;
                select_cmd.Parameters.Add(p);

                using (DbDataReader r = select_cmd.ExecuteReader())
                {
                    if (r.Read())
                    {
                        _Id = r.GetInt32(0);
                        exists = true;
                    }
                    r.Close();
                }
            }

            string sql;
            if (exists)
            {
                sql = " UPDATE t_mps SET "
                    + "filename_path = @filename_path,"
                    + "filename = @filename,"
                    + "crc_id = @crc,"
                    + "title = @title,"
                    + "artist = @artist,"
                    + "album = @album,"
                    + "genre = @genre,"
                    + "year = @year,"
                    + "composer = @composer,"
                    + "trck = @trck,"
                    + "length_s = @length,"
                    + "size_b = @size,"
                    + "codec = @codec,"
                    + "icodec = @icodec,"
                    + "bitrate = @bitrate,"
                    + "bitrate_type = @bitrate_type,"
                    + "channel = @channel,"
                    + "sample_rate = @sample_rate,"
                    + "bps = @bps,"
                    + "quality = @quality,"
                    + "ts_fileo = @ts_fileo,"
                    + "ts_filem = @ts_filem,"
                    + "is_checked = @is_checked,"
                    + "is_sent = @is_sent"
                    + " WHERE id = @id;";
            }
            else
            {
                // The trailing SELECT last_insert_rowid() makes the same command return the id
                // SQLite gave the new row, which is read below with ExecuteReader.
                sql = "INSERT INTO t_mps("
                    + "filename_path,"
                    + "filename,"
                    + "crc_id,"
                    + "title,"
                    + "artist,"
                    + "album,"
                    + "genre,"
                    + "year,"
                    + "composer,"
                    + "trck,"
                    + "length_s,"
                    + "size_b,"
                    + "codec,"
                    + "icodec,"
                    + "bitrate,"
                    + "bitrate_type,"
                    + "channel,"
                    + "sample_rate,"
                    + "bps,"
                    + "quality,"
                    + "ts_fileadd,"
                    + "ts_fileo,"
                    + "ts_filem,"
                    + "is_checked,"
                    + "is_sent)"
                    + "VALUES("
                    + "@filename_path,"
                    + "@filename,"
                    + "@crc,"
                    + "@title,"
                    + "@artist,"
                    + "@album,"
                    + "@genre,"
                    + "@year,"
                    + "@composer,"
                    + "@trck,"
                    + "@length,"
                    + "@size,"
                    + "@codec,"
                    + "@icodec,"
                    + "@bitrate,"
                    + "@bitrate_type,"
                    + "@channel,"
                    + "@sample_rate,"
                    + "@bps,"
                    + "@quality,"
                    + "@ts_fileadd,"
                    + "@ts_fileo,"
                    + "@ts_filem,"
                    + "@is_checked,"
                    + "@is_sent);"
                    + "SELECT last_insert_rowid();";
            }

            // One command serves both statements; @id is added only for the update, and
            // @ts_fileadd is added in both cases but appears only in the INSERT text, so an update
            // keeps the original add time.
            DbCommand cmd = cApp.Application.db.CreateCommand(sql);

            if (exists)
            {
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = "@id";
                p.Value = _Id;
                cmd.Parameters.Add(p);
            }

            DbParameter p1 = cmd.CreateParameter(); p1.ParameterName = "@filename_path"; p1.Value = _data.filename_path; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@filename"; p1.Value = _data.filename; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@crc"; p1.Value = _data.crc_id; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@title"; p1.Value = _data.title; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@artist"; p1.Value = _data.artist; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@album"; p1.Value = _data.album; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@genre"; p1.Value = _data.genre; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@year"; p1.Value = _data.year; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@composer"; p1.Value = _data.composer; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@trck"; p1.Value = _data.trck; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@length"; p1.Value = _data.length; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@size"; p1.Value = _data.size; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@codec"; p1.Value = _data.codec; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@icodec"; p1.Value = _data.icodec; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@bitrate"; p1.Value = _data.bitrate; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@bitrate_type"; p1.Value = _data.bitrate_type; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@channel"; p1.Value = _data.channel; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@sample_rate"; p1.Value = _data.sample_rate; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@bps"; p1.Value = _data.bps; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@quality"; p1.Value = _data.quality; cmd.Parameters.Add(p1);
            // All three timestamps are the time of saving, not file system times; on update
            // ts_fileo and ts_filem are reset to now as well.
            p1 = cmd.CreateParameter(); p1.ParameterName = "@ts_fileadd"; p1.Value = DateTime.Now; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@ts_fileo"; p1.Value = DateTime.Now; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@ts_filem"; p1.Value = DateTime.Now; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@is_checked"; p1.Value = _isChecked; cmd.Parameters.Add(p1);
            p1 = cmd.CreateParameter(); p1.ParameterName = "@is_sent"; p1.Value = _isSent; cmd.Parameters.Add(p1);

            

            // For an insert the new id is read from the result and replaces _Id, so the index rows
            // below point at the new row.
            if (!exists)
            {
                using (DbDataReader r = cmd.ExecuteReader())
                {
                    if (r.Read()) _Id = r.GetInt32(0);
                    else new Exception("DB does not return ID!");
                    r.Close();
                }
            }
            else cmd.ExecuteNonQuery();
            cmd.Dispose();


            //сохраняем индексы si5a
            if (exists)
            {
                // Old index rows for this id are removed first, so the table holds exactly the
                // pairs from the current scan rather than old and new mixed.
                using (cmd = cApp.Application.db.CreateCommand("DELETE FROM t_si5a WHERE id = @id"))
                {
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = "@id";
                    p.Value = _Id;
                    cmd.Parameters.Add(p);
                    cmd.ExecuteNonQuery();
                }
            }
            //
            // Execute the query over and over again
            //


            // create parameters and prepare the statement
            using (cmd = cApp.Application.db.CreateCommand("insert into t_si5a(id, si, pos) values(?, ?, ?)"))
            {
                // The three ? placeholders are positional, so the parameters must be added in the
                // order id, si, pos; only their values change inside the loop.
                DbParameter pId = cmd.CreateParameter();
                pId.Value = _Id; 
                cmd.Parameters.Add(pId);

                DbParameter pSi = cmd.CreateParameter();
                cmd.Parameters.Add(pSi);

                DbParameter pPos = cmd.CreateParameter();
                cmd.Parameters.Add(pPos);

                // The array is walked two elements at a time: element k is the index value and k+1
                // its position. For {7, 120, 9, 240} two rows are inserted, (id, 7, 120) and (id,
                // 9, 240).
                for (int k = 0; k < _si5a.Length; k += 2)
                {
                    // update the parameters, and execute the statement each time around
                    pSi.Value = _si5a[k];
                    pPos.Value = _si5a[k + 1];
                    cmd.ExecuteNonQuery();
                }
            }

            //сохраняем индексы sifa
            if (exists)
            {
                // Same replacement as for t_si5a, applied to the second index table.
                using (cmd = cApp.Application.db.CreateCommand("DELETE FROM t_sifa WHERE id = @id"))
                {
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = "@id";
                    p.Value = _Id;
                    cmd.Parameters.Add(p);
                    cmd.ExecuteNonQuery();
                }
            }

            // Execute the query over and over again
            //
            // create parameters and prepare the statement
            using (cmd = cApp.Application.db.CreateCommand("insert into t_sifa(id, si, pos) values(?, ?, ?)"))
            {
                DbParameter pId = cmd.CreateParameter();
                pId.Value = _Id;
                cmd.Parameters.Add(pId);

                DbParameter pSi = cmd.CreateParameter();
                cmd.Parameters.Add(pSi);

                DbParameter pPos = cmd.CreateParameter();
                cmd.Parameters.Add(pPos);

                // Same pairwise walk as above, over _sifa.
                for (int k = 0; k < _sifa.Length; k += 2)
                {
                     // update the parameters, and execute the statement each time around
                    pSi.Value = _sifa[k];
                    pPos.Value = _sifa[k+1];
                    cmd.ExecuteNonQuery();
                }
            }

        }

        /// <summary>
        /// метод - ЗАГРУЗКИ ДАННЫХ ИЗ БАЗЫ ДАННЫХ
        /// Загрузка данных о файле
        /// </summary>
        /// <param name="id">Id файла в базе данных</param>
        public void Load(int id)
        {
            // Fills the instance from the t_mps row with this id; if no row exists, nothing is
            // changed, including _Id. The index arrays are not loaded here.
            using (SQLiteCommand cmd = cApp.Application.db.CreateCommand("SELECT * FROM t_mps WHERE id = @id"))
            {
                DbParameter param = cmd.CreateParameter();
                param.ParameterName = "@id";
                param.Value = id;
                cmd.Parameters.Add(param);

                using (DbDataReader row = cmd.ExecuteReader())
                {
                    if (row.Read())
                    {
                        _Id = id;
                        // Columns are looked up by name with GetOrdinal, so their order in the
                        // table does not matter, but each must exist and hold the type its getter
                        // expects.
                        _data.filename_path = row.GetString(row.GetOrdinal("filename_path"));
                        _data.filename = row.GetString(row.GetOrdinal("filename"));
                        _data.title = row.GetString(row.GetOrdinal("title"));
                        _data.artist = row.GetString(row.GetOrdinal("artist"));
                        _data.album = row.GetString(row.GetOrdinal("album"));
                        _data.genre = row.GetString(row.GetOrdinal("genre"));
                        _data.year = row.GetInt16(row.GetOrdinal("year"));
                        _data.composer = row.GetString(row.GetOrdinal("composer"));
                        _data.trck = row.GetByte(row.GetOrdinal("trck"));
                        _data.length = row.GetInt32(row.GetOrdinal("length_s"));
                        _data.size = row.GetInt32(row.GetOrdinal("size_b"));
                        _data.codec = row.GetString(row.GetOrdinal("codec"));
                        _data.icodec = row.GetByte(row.GetOrdinal("icodec"));
                        _data.bitrate = row.GetInt16(row.GetOrdinal("bitrate"));
                        _data.bitrate_type = row.GetByte(row.GetOrdinal("bitrate_type"));
                        _data.channel = row.GetByte(row.GetOrdinal("channel"));
                        _data.sample_rate = row.GetInt32(row.GetOrdinal("sample_rate"));
                        _data.bps = row.GetInt32(row.GetOrdinal("bps"));
                        _data.quality = row.GetByte(row.GetOrdinal("quality"));

                        // Only ts_fileadd and ts_filem are read back among the timestamps;
                        // ts_fileo is not, and neither is crc_id.
                        _created = row.GetDateTime(row.GetOrdinal("ts_fileadd"));
                        _changed = row.GetDateTime(row.GetOrdinal("ts_filem"));
                        _isChecked = row.GetBoolean(row.GetOrdinal("is_checked"));
                        _isSent = row.GetBoolean(row.GetOrdinal("is_sent"));
                    }
                }
            }
        }

        /// <summary>
        /// Выборка Full Indexes  для сверяемого трека из БД
        /// </summary>
        /// <param name="id">Id Отпечатка</param>
        private int GetFullIndexArrays(int id, int what)
        {
            int fiCount = 0;
            return fiCount;
        }

        /// <summary>
        /// Сверка отпечатков
        /// </summary>
        /// <param name="curID">Id сверяемой композиции</param>
        /// <param name="newGID">Номер группы полученный при сверке</param>
        public int CheckDupl(int curID, out int newGID, int GID, int SItab)//1
        {
            // Every value except 0 selects t_sifa. The name goes into tname, which CheckFIs and
            // CheckFI also use, so all three steps compare the same table.
            if (SItab == 0) tname = "t_si5a";
            else tname = "t_sifa";

            int si;
            int cntSI;
            int duplId;
            int group_do_not_deleted;
            int cnt = 0;

            string subs = "";

            // Holds, for each distinct index value of the current track, how many rows it has; the
            // sorted keys let CheckFIs look values up with IndexOfKey.
            SortedList lCntSI = new SortedList();
            // The same loop builds subs, a comma-separated list of these values for the IN clause
            // below; its trailing comma is removed afterwards.
            using (SQLiteCommand cmd = cApp.Application.db.CreateCommand("select si, count(si) from " + tname + " where id=" + curID.ToString() + " group by si;"))
            {
                using (DbDataReader row = cmd.ExecuteReader())
                {
                    while (row.Read())
                    {
                        si = row.GetInt32(0);
                        subs = subs + Convert.ToString(si) + ",";
                        lCntSI.Add(si, row.GetInt32(1));
                    }
                }
            }

            // A track with no stored indexes matches nothing; the group number is returned
            // unchanged and the result is 0.
            if (lCntSI.Count == 0)
            {
                newGID = GID;
                return 0;
            }
            subs = subs.Substring(0, subs.Length - 1);
            // The candidate threshold is a share of the distinct indexes of the current track.
            // With 200 distinct si values and gKThresh = 0.6, a candidate must share at least 120
            // of them. Convert.ToInt32 rounds half to even, so 0.6 * 5 = 3.0 gives 3.
            int dThreshold = Convert.ToInt32(gKThresh * lCntSI.Count);

            // For every other track with at least one of these index values the query counts its
            // matching rows, so a value that occurs several times in the candidate counts once per
            // row. Results come in ascending id order.
            using (SQLiteCommand cmd = cApp.Application.db.CreateCommand("select id, count(si) from " + tname + " where id<>" + curID.ToString() + " and si in(" + subs + ") group by id order by id;"))
            {
                using (DbDataReader row = cmd.ExecuteReader())
                {
                    // group_do_not_deleted ends up as the group the current track joins;
                    // flgGroupIsAdded counts candidates already put into the new group GID during
                    // this call.
                    group_do_not_deleted = 0;
                    int flgGroupIsAdded = 0;
                    while (row.Read())
                    {
                        duplId = row.GetInt32(0);			//	read track ID
                        cntSI = row.GetInt32(1);			//	read count of similar index
                        if (cntSI >= dThreshold)							//  threshold
                        {
                            // Passing the row-count threshold only makes a track a candidate; it
                            // counts as a duplicate only when CheckFIs also returns 1.
                            if (CheckFIs(curID, duplId, lCntSI) == 1)        //	check Full Indexes
                            {
                                // m_exists returns 0 for a track in no group, so any nonzero
                                // result is the id of an existing group, which also becomes the
                                // group the current track joins.
                                if ((group_do_not_deleted = m_exists(duplId)) != 0) //	if track already added to other group
                                {
                                    if (flgGroupIsAdded > 0)                    //	if current track added to new group
                                    {
                                        // Candidates placed into GID earlier in this loop are
                                        // moved into the existing group, so the current track and
                                        // all its matches end up in that one group.
                                        using (SQLiteCommand cmd2 = cApp.Application.db.CreateCommand("update t_duplGroupMembers set groupid="
                                                                                               + System.Convert.ToString(group_do_not_deleted)
                                                                                               + " where groupid="
                                                                                               + System.Convert.ToString(GID) + ";"))
                                        { 
                                            cmd2.ExecuteNonQuery(); 
                                        }
                                    }					        //	update group ID
                                    else
                                    {     
                                        // No member was added to GID yet, so nothing needs moving;
                                        // the flag makes the code after the loop add the current
                                        // track to the existing group.
                                        flgGroupIsAdded = 1;     			//	new group, don't create it later
                                    }
                                    // The scan stops at the first already grouped duplicate; later
                                    // candidates are not checked in this call.
                                    break;                                  //	skip correllation check, go to next track
                                }
                                else
                                {                                           //	if track not yet added to group
                                    // A duplicate in no group joins the new group GID, and its
                                    // is_checked flag is set in t_mps.
                                    group_do_not_deleted = GID;
                                    flgGroupIsAdded++;
                                    using (SQLiteCommand cmd2 = cApp.Application.db.CreateCommand("insert into t_duplGroupMembers values("
                                                                        + System.Convert.ToString(group_do_not_deleted)
                                                                        + ","
                                                                        + System.Convert.ToString(duplId)
                                                                        + ");"))
                                    { cmd2.ExecuteNonQuery(); }//	add track in new group

                                    using (SQLiteCommand cmd2 = cApp.Application.db.CreateCommand("update t_mps set is_checked=1 where id=" + System.Convert.ToString(duplId) + ";"))
                                    { cmd2.ExecuteNonQuery(); }
                                }				//	mark as checked
                            }//	if indexes are similar
                        }//	if threshold is reached
                    } //	go to next track in first query			
                    // Worked example: candidate 5, in no group, is added to GID and
                    // flgGroupIsAdded becomes 1; candidate 9 is in group 3, so the members of GID
                    // move to 3 and the loop ends. Here the current track is added to group 3 and
                    // GID stays as it was.
                    if (flgGroupIsAdded > 0)								//	if group was created
                    {									//	create group
                        cnt = 1;
                        using (SQLiteCommand cmd2 = cApp.Application.db.CreateCommand("insert into t_duplGroupMembers values("
                                                            + System.Convert.ToString(group_do_not_deleted)
                                                            + ","
                                                            + System.Convert.ToString(curID)
                                                            + ");"))
                        { cmd2.ExecuteNonQuery(); } //	add current track in group
                        // Only when the current track joined the new group is a t_duplGroup row
                        // inserted and GID advanced, so the caller receives the next number to use
                        // through newGID.
                        if (GID == group_do_not_deleted)                    //  if current track wasn't added to any another group
                        {
                            using (SQLiteCommand cmd2 = cApp.Application.db.CreateCommand("INSERT INTO t_duplGroup(title) VALUES('');"))
                            { cmd2.ExecuteNonQuery(); }
                            GID++;
                        }                           //	for next group
                    }
                }
            }

            // The return value is 1 when the current track was put into a group during this call
            // and 0 otherwise.
            newGID = GID;
            return cnt;
        }

        /// <summary>
        /// Проверка треков на основе FI - определение TRUE-дубликатов
        /// </summary>
        /// <param name="id">Id сверяемой композиции</param>
        /// <param name="idC">Id кандидат на TRUE-дубликат</param>
        /// <returns></returns>
        public int CheckFIs(int id, int idC, SortedList lCntSI)
        {
            // Works through each index value of the candidate; a value counts only if the current
            // track holds it the same number of times and CheckFI accepts the pair of position
            // lists.
            int coincidentFIs = 0;
            //выборка FI массивов  дубликата-кандидата
            _fiSizeC = GetFullIndexArrays(idC, 1);

            // tname must already be set by CheckDupl; this query reads the candidate's distinct
            // index values with their row counts.
            using (SQLiteCommand cmd = cApp.Application.db.CreateCommand("select si,count(si) from " + tname + " where id = " + System.Convert.ToString(idC)
                                            +  " group by si order by si,pos;"))
            {
                using (DbDataReader row = cmd.ExecuteReader())
                {
                    while (row.Read())
                    {
                        int si = row.GetInt32(0);
                        int cnt = row.GetInt32(1);
                        // IndexOfKey returns -1 for a value the current track does not have, and
                        // such values are skipped.
                        int indexOfKeyByLCntSI = lCntSI.IndexOfKey(si);
                        if (indexOfKeyByLCntSI > -1)
                        {
                            int sis_cnt = Convert.ToInt32(lCntSI.GetByIndex(indexOfKeyByLCntSI));
                            // Equal counts are required, which also means both position arrays
                            // built in CheckFI have exactly sis_cnt elements.
                            if (sis_cnt == cnt && CheckFI(id, idC, si, sis_cnt) == 1)
                            {
                                coincidentFIs++;
                                // Reading stops once the count passes gMinNumFIOk; with the
                                // default 10 that is on the eleventh coincident value.
                                if (coincidentFIs > gMinNumFIOk)         //min. number of coincident indexes
                                    break;
                            }
                        }
                    }//track check complete
                }
            }

            // Returns 1 for a duplicate and 0 otherwise; fewer than gMinNumFIOk + 1 coincident
            // values never qualify.
            if (coincidentFIs > gMinNumFIOk)
                return 1;
            return 0;
        }

        /// <summary>
        /// Reads the positions of index value si for both tracks from tname into two arrays of size
        /// cnt, sorted by position, then tries every pair of positions, cnt times cnt, with
        /// CheckCorelation and the length gCheckCorLength. The first pair that returns 1 makes the
        /// result 1; if none does, the result is 0. cnt must equal the number of rows each track
        /// has for si, which CheckFIs ensures before calling.
        /// </summary>
        public byte CheckFI(int id, int idC, int si, int cnt)
        {
            int cntx;
            int i;

            int[] posA = new int[cnt];
            int[] posB = new int[cnt];

            cntx = 0; 			//
            using (SQLiteCommand cmd = cApp.Application.db.CreateCommand("SELECT  pos  from " + tname + " where id=" + System.Convert.ToString(id)
                + " and si=" + System.Convert.ToString(si) + " order by pos"))
            {
                using (DbDataReader row = cmd.ExecuteReader())
                { while (row.Read()) { posA[cntx++] = row.GetInt32(0); } }
            }
            cntx = 0;
            using (SQLiteCommand cmd = cApp.Application.db.CreateCommand("SELECT  pos  from " + tname + " where id=" + System.Convert.ToString(idC)
                + " and si=" + System.Convert.ToString(si) + " order by pos"))
            {
                using (DbDataReader row = cmd.ExecuteReader())
                { while (row.Read()) { posB[cntx++] = row.GetInt32(0); } }
            }
            cntx = 0;//завершили составление массива FI для сравнения

            for (cntx = 0; cntx < cnt; cntx++)  // FI с одинаковым индексом вычислены
            {
                for (i = 0; i < cnt; i++)
                {
                    if (CheckCorelation(posA[cntx], posB[i], gCheckCorLength) == 1)	//	PosA, PosC, length
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// проверка корелляции  по позиции индексов - предварительная
        /// </summary>
        /// <param name="Pos">позиции индексов для исходного трека</param>
        /// <param name="PosC">позиции индексов для сравниваемого трека</param>
        /// <param name="_CheckCorLength">Число позиций для наложения для одинаковых индексов</param>
        /// <returns></returns>
        public byte CheckCorelation(int Pos, int PosC, int _CheckCorLength)
        {
            return 1;
        }

        /// <summary>
        /// проверка треков на принадлежность к уже добавленной группе
        /// </summary>
        /// <param name="myId">Id трека</param>
        /// <returns>Id группы</returns>
        public int m_exists(int myId)
        {
            // Returns the group id of the first membership row found for the track, or 0 when it
            // has none; callers treat 0 as no group, so group ids are expected to be nonzero.
            int group_id = 0;
            using (DbCommand cmd = cApp.Application.db.CreateCommand("SELECT groupid FROM t_duplGroupMembers WHERE mpsid = @id"))
            {
                DbParameter param = cmd.CreateParameter();
                param.ParameterName = "@id";
                param.Value = myId;
                cmd.Parameters.Add(param);
                using (DbDataReader row = cmd.ExecuteReader())
                {
                    if (row.Read()) group_id = row.GetInt32(0);
                }
            }
            return group_id;
        }

        /// <summary>
        /// Удаление файла и данных о нем из базы данных
        /// </summary>
        /// <param name="id">Id файла в базе данных</param>
        public bool Delete(int id)
        {
            // _Id is replaced by the given id. The row must exist with a non-empty path and the
            // user must confirm, otherwise false is returned before anything is deleted; returning
            // inside the using disposes the uncommitted transaction.
            string fileName_path = "";
            _Id = id;

            using (DbTransaction transaction = cApp.Application.db.BeginTransaction())
            {
                try
                {
                    //читаем имя удаляемого файла из базы
                    using (DbCommand cmd = cApp.Application.db.CreateCommand("SELECT filename_path FROM t_mps WHERE id =" + _Id.ToString()))
                    {
                        using (DbDataReader r = cmd.ExecuteReader())
                        {
                            if (r.Read()) fileName_path = r.GetString(0);
                        }
                        cmd.Dispose();
                    }

                    // No row, or an empty stored path, ends here with false.
                    if (fileName_path == "")
                        return false;

                    if (MessageBox.Show("Delete file\n" + fileName_path + "?", "Delete file?", MessageBoxButtons.YesNo) != DialogResult.Yes)
                        return false;

                    //	remove track and indexes from db
                    using (DbCommand cmd = cApp.Application.db.CreateCommand("DELETE FROM t_fi WHERE id =" + _Id.ToString()))
                        cmd.ExecuteNonQuery();

                    using (DbCommand cmd = cApp.Application.db.CreateCommand("DELETE FROM t_si5a WHERE id =" + _Id.ToString()))
                        cmd.ExecuteNonQuery();

                    using (DbCommand cmd = cApp.Application.db.CreateCommand("DELETE FROM t_sifa WHERE id =" + _Id.ToString()))
                        cmd.ExecuteNonQuery();

                    // Group membership is removed before the t_mps row, using its own transaction
                    // in DeleteFromDuplicates.
                    DeleteFromDuplicates(_Id);

                    using (DbCommand cmd = cApp.Application.db.CreateCommand("DELETE FROM t_mps WHERE id =" + _Id.ToString()))
                        cmd.ExecuteNonQuery();

                    // DeleteFile catches its own errors and reports them in a message box, so the
                    // commit below runs even when the file stays on disk.
                    DeleteFile(fileName_path);

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new Exception("Error on delete audio data:", ex);
                }
            }

            return true;
        }

        /// <summary>
        /// Удаление файла с диска
        /// </summary>
        /// <param name="fileName">полное имя файла</param>
        private bool DeleteFile(string fileName)
        {
            // Deletes only an existing file without the read-only attribute; any other case, or an
            // exception, leaves it on disk. The finally block then tells the user to delete it
            // manually, so a missing or read-only file also produces that message.
            bool fileDeleted = false;
            try
            {
                if (File.Exists(fileName))
                    if ((File.GetAttributes(fileName) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                    {
                        System.IO.File.Delete(fileName);
                        fileDeleted = true;
                    }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally 
            {
                if (!fileDeleted)
                    MessageBox.Show("Try to delete file manually!", "", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            return fileDeleted;
   
        }

        /// <summary>
        /// Удалить файл из наборов дубликатов
        /// </summary>
        /// <param name="id">Id трека</param>
        public void DeleteFromDuplicates(int id)
        {
            // Removes the track from its group and then dissolves groups left too small. Worked
            // example: a group of three loses one member and keeps two, so it stays; a group of
            // two loses one and keeps one, so the last membership row and the group row are both
            // removed.
            int groupid = 0;
            int nInGroup = 0;

            using (DbTransaction transaction = cApp.Application.db.BeginTransaction())
            {
                try
                {
                    using (DbCommand cmd = cApp.Application.db.CreateCommand("SELECT groupid FROM t_duplGroupMembers WHERE mpsid = " + id.ToString()))
                    {
                        using (DbDataReader r = cmd.ExecuteReader())
                        {
                            if (r.Read()) groupid = r.GetInt32(0);
                        }
                        cmd.Dispose();
                    }

                    // groupid stays 0 when the track is in no group, and then nothing but the
                    // commit happens.
                    if (groupid > 0)
                    {
                        //	delete from group
                        using (DbCommand cmd = cApp.Application.db.CreateCommand("DELETE FROM t_duplGroupMembers WHERE mpsid = " + id.ToString()))
                            cmd.ExecuteNonQuery();

                        using (DbCommand cmd = cApp.Application.db.CreateCommand("SELECT count(mpsid) FROM t_duplGroupMembers WHERE groupid = " + groupid.ToString()))
                        {
                            using (DbDataReader r = cmd.ExecuteReader())
                            {
                                if (r.Read()) nInGroup = r.GetInt32(0);
                            }
                            cmd.Dispose();
                        }

                        // A group with a single remaining track no longer links duplicates, so
                        // that member row and the group are removed.
                        if (nInGroup == 1)
                        {                    //	count a group members
                            using (DbCommand cmd = cApp.Application.db.CreateCommand("DELETE FROM t_duplGroupMembers WHERE groupid = " + groupid.ToString()))
                                cmd.ExecuteNonQuery();

                            using (DbCommand cmd = cApp.Application.db.CreateCommand("DELETE FROM t_duplGroup WHERE id = " + groupid.ToString()))
                                cmd.ExecuteNonQuery();
                        }
                        else if (nInGroup == 0)
                        {
                            // A group with no members left loses its t_duplGroup row as well.
                            using (DbCommand cmd = cApp.Application.db.CreateCommand("DELETE FROM t_duplGroup WHERE id = " + groupid.ToString()))
                                cmd.ExecuteNonQuery();
                        }
                    }

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new Exception("Error on delete audio data:", ex);
                }
            }
        }

        /// <summary>
        /// Get an array of files for deleting
        /// </summary>
        /// <param name="delIds">files id в виде массива</param>
        public bool DeleteFiles(string[] delIds)
        {
            // Each id string is parsed with Convert.ToInt32, so a non-numeric id throws
            // FormatException before the dialog, and an empty array throws on delIds[0]. Both
            // branches produce the same comma list, e.g. {"4","12"} gives "4,12".
            string multyId;
            if (delIds.Length > 1)
                multyId = String.Join(",", Array.ConvertAll(delIds, s => Convert.ToInt32(s).ToString()));
            else
                multyId = Convert.ToInt32(delIds[0]).ToString();

            // Declining returns false before any database or file work.
            if (MessageBox.Show("Delete " + delIds.Length.ToString()+ " file(s)?", "Delete file(s)?", MessageBoxButtons.YesNo) != DialogResult.Yes)
                return false;
            
            using (DbTransaction transaction = cApp.Application.db.BeginTransaction())
            {
                List<string> files = new List<string>();
                try
                {
                    using (DbCommand cmd = cApp.Application.db.CreateCommand("SELECT filename_path FROM t_mps WHERE id in (" + multyId + ")"))
                    {
                        // The paths are read before any rows are deleted; the files are removed
                        // from disk only once the rows are gone, so a rollback leaves them all.
                        using (DbDataReader r = cmd.ExecuteReader())
                        {
                            while (r.Read()) files.Add(r.GetString(0));
                        }
                        cmd.Dispose();
                    }

                    //	remove track and indexes from db
                    using (DbCommand cmd = cApp.Application.db.CreateCommand("DELETE FROM t_fi WHERE id in (" + multyId + ")"))
                        cmd.ExecuteNonQuery();

                    // Together with t_fi above, the index rows of all listed tracks are removed
                    // before their t_mps rows, all in the one transaction.
                    using (DbCommand cmd = cApp.Application.db.CreateCommand("DELETE FROM t_si5a WHERE id in (" + multyId + ")"))
                        cmd.ExecuteNonQuery();

                    using (DbCommand cmd = cApp.Application.db.CreateCommand("DELETE FROM t_sifa WHERE id in (" + multyId + ")"))
                        cmd.ExecuteNonQuery();

                    using (DbCommand cmd = cApp.Application.db.CreateCommand("DELETE FROM t_mps WHERE id in (" + multyId + ")"))
                        cmd.ExecuteNonQuery();

                    // On failure the exception is rethrown before the steps below, so group rows
                    // and files stay untouched after a rollback.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    throw new Exception("Error on delete audio data:", ex);
                }

                // Group cleanup runs after the commit, with one DeleteFromDuplicates call and
                // transaction per id.
                foreach (string id in delIds)
                    DeleteFromDuplicates(Convert.ToInt32(id));

                // Only paths read from t_mps are deleted, and only those that still exist; ids
                // without a row contribute no path.
                foreach (string fileName in files) if (File.Exists(fileName)) File.Delete(fileName);
            }
            return true;
        }
    }
}
