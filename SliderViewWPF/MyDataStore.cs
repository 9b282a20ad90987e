/*
 * Keeps the widget layout in a single SQLite file under the user's local application-data folder,
 * and reads and writes it for a widget manager. OpenDatabase is called at the start of each
 * database operation. It opens one shared connection held in m_connection, creates the schema on
 * first use or upgrades an older file step by step, and returns the same connection to later calls
 * until CloseDatabase clears it. Widget rows live in TWidget and form a tree through their Parent
 * column, while images, text entries and per-desktop scroll offsets sit in side tables keyed by
 * widget ID. Errors are stored in m_ErrorMessage and shown in a modal message box, and the methods
 * report failure by returning false, null or -1 instead of throwing.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Data.SQLite;
using System.IO.IsolatedStorage;
using System.Windows;

namespace SliderViewWPF
{
    /// <summary>
    /// Each instance owns its own connection field, so two instances open the file separately.
    /// </summary>
    public class MyDataStore
    {
        /// <summary>
        /// Holds the text of the last error passed to SetErrorMessage; it is never cleared, so a
        /// later success leaves an older message in place.
        /// </summary>
        public string m_ErrorMessage = "";
        /// <summary>
        /// File name only; getDatabasePath appends it to the folder path it builds and creates.
        /// </summary>
        string DatabaseName = "SliderViewWPF.dat";
        private const string insertField = " null , @ZORDER, @PARENT , @BITMAP , @DISPLAYNAME , @DLL , @XPOS , @YPOS ,"
                                         + " @ANGLE , @ALPHA , @WIDTH, @HEIGHT,@SHORTCUT, @SHORTCUTPARAM, @SHORTCUTDIR ,@BACKGROUNDCOLOR1, @BACKGROUNDCOLOR2, @ICON , @XMLSETTINGS ";
        private const string selectField = "";
        /// <summary>
        /// The single shared connection; null means closed or failed to open, and most methods
        /// check it right after calling OpenDatabase.
        /// </summary>
        private SQLiteConnection m_connection;
        /// <summary>
        /// Set only by CreateDatabase and never reset, so once this instance has created a fresh
        /// schema it stays true, even across CloseDatabase.
        /// </summary>
        private bool m_NewDatabase=false;


        /// <summary>
        /// Stores the text first so it can be read later through m_ErrorMessage, then shows a modal
        /// box, so the calling thread waits here until the user dismisses it.
        /// </summary>
        public void SetErrorMessage(string error)
        {
            m_ErrorMessage = error;

            System.Windows.Forms.MessageBox.Show(error, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);

        }
        /// <summary>
        /// Builds the current schema in one batch. auto_vacuum is set before any table exists
        /// because SQLite only applies it to a file with no tables yet. TVersion is seeded with 3,
        /// so UpdateDatabase finds nothing to upgrade on later opens.
        /// </summary>
        private bool CreateDatabase()
        {
            String request = "PRAGMA auto_vacuum = 1;CREATE TABLE [TWidget] ([ID] INTEGER  PRIMARY KEY AUTOINCREMENT NOT null,[ZOrder] INTEGER  NOT null,[Parent] INTEGER  NOT null,[Bitmap] BLOB  null,[DisplayName] VARCHAR(500)  null,[DLL] VARCHAR(300)  null,[Xpos] DOUBLE  null,[Ypos] DOUBLE  null,[Angle] DOUBLE  null,[Alpha] DOUBLE null,[Width] DOUBLE null,[Height] DOUBLE null,[Shortcut] VARCHAR(300)  null,[ShortcutParam] VARCHAR(300)  null,[ShortcutDir] VARCHAR(300)  null,[Backgroundcolor1] VARCHAR(15)  null,[Backgroundcolor2] VARCHAR(15)  null, [Icon] BLOB  null,[XMLSettings] VARCHAR(32000)  null);CREATE TABLE [TBitmap] ([IDBitmap] INTEGER  PRIMARY KEY AUTOINCREMENT NOT null,[IDWidget] INTEGER NOT null,[KeyName] VARCHAR(100) not null,[Bitmap] BLOB  null);CREATE TABLE [TOffset] ([IDDesktop] INTEGER  NOT NULL PRIMARY KEY,[Offset] DOUBLE  NULL);CREATE TABLE TOptions (Name VARCHAR(50)  UNIQUE NOT null PRIMARY KEY,IntValue INTEGER  null, StringValue  VARCHAR(300)  null);CREATE TABLE [TTextData] ([IDTextData] INTEGER  PRIMARY KEY AUTOINCREMENT NOT null,[IDWidget] INTEGER NOT null,[KeyName] VARCHAR(300) not null,[idx] INTEGER NOT null,[Text] VARCHAR(30000)  null);CREATE TABLE TVersion (VERSION INTEGER  PRIMARY KEY NOT null);insert into tversion values (3);CREATE UNIQUE INDEX [IDX_TWIDGET_] ON [TWidget]([ID]  DESC);PRAGMA synchronous=0; PRAGMA journal_mode=OFF; ";

            SQLiteCommand command = m_connection.CreateCommand();
            command.CommandText = request;
            // An SQL error here throws out of this method and is not caught here; the true result
            // is only reached after the whole batch ran.
            command.ExecuteNonQuery();
            command.Dispose();
            m_NewDatabase = true;
            return true;
        }
        /// <summary>
        /// Brings an existing file up to schema version 3 one step at a time. Each block tests the
        /// local version, does its work, writes the new number to TVersion and raises the local
        /// variable, so a version 0 file passes through all three blocks in a single call. A
        /// failing step shows the error and returns false, and OpenDatabase then closes the
        /// connection.
        /// </summary>
        private bool UpdateDatabase()
        {
            if (m_connection== null) return false;
            int version = 0 ;
            SQLiteCommand command = new SQLiteCommand("SELECT VERSION" 
                + " FROM TVersion;"
                , m_connection);
            // ExecuteScalar returns null when TVersion has no row, which is treated as an
            // unreadable version.
            object result = command.ExecuteScalar();

            if (result != null)
            {
                // SQLite integers come back as Int64, so the value is unboxed as long before being
                // narrowed to int.
                version = (int)(long)result;
            }
            else
            {
                SetErrorMessage("Error reading database version");
                return false;
            }
            command.Dispose();
            if (version == 0) // need to up grade 
            {
                try
                {
                    SQLiteCommand update = m_connection.CreateCommand();
                    // Only the column is added; existing rows get NULL there, which
                    // getValueFromReader later turns into a null settings string.
                    update.CommandText = "alter table TWidget add XMLSettings VARCHAR(32000);";
                    update.ExecuteNonQuery();
                    update = m_connection.CreateCommand();
                    update.CommandText = "update tversion set version=1";
                    update.ExecuteNonQuery();
                    version = 1;

                }
                catch (Exception e)
                {
                    SetErrorMessage("Error updating database from vesion :" + version + " -->" + e.Message);
                    return false;
                }
            }
            if (version == 1) // need to up grade 
            {
                try
                {
                    // create storageBitmaps 
                    SQLiteCommand update = m_connection.CreateCommand();
                    // Images move out of TWidget into this keyed table, one row per widget and key
                    // name.
                    update.CommandText = "CREATE TABLE [TBitmap] ([IDBitmap] INTEGER  PRIMARY KEY AUTOINCREMENT NOT null,[IDWidget] INTEGER NOT null,[KeyName] VARCHAR(100) not null,[Bitmap] BLOB  null);";
                    update.ExecuteNonQuery();
                    update.Dispose();
                    // copy bitmap to the new table 
                    command = new SQLiteCommand("SELECT ID,BITMAP,ICON" 
                                                          + " FROM TWidget;"
                                                          , m_connection);
                    // The reader stays open while the inserts below run on the same connection,
                    // adding one pair of TBitmap rows per widget.
                    SQLiteDataReader dataReader = command.ExecuteReader();
                    while (dataReader.Read())
                    {
                        long ID = (long)getValueFromReader(dataReader, "ID");
                        byte[] bitmap = (byte[])getValueFromReader(dataReader, "BITMAP");
                        // getValueFromReader turns NULL cells into null, so a widget without an
                        // image still gets a row with a NULL blob.
                        byte[] icon = (byte[])getValueFromReader(dataReader, "ICON");
                        // insert bitmap
                        SQLiteCommand insert = new SQLiteCommand("INSERT INTO TBitmap VALUES( null, @IDWIDGET, @KEYNAME, @BITMAP );",m_connection);
                        insert.Parameters.AddWithValue("@IDWIDGET", ID);
                        insert.Parameters.AddWithValue("@BITMAP", bitmap);
                        // The key names "bitmap" and "icon" match the ones insertWidget uses, so
                        // getStorageBitmap finds migrated rows the same way as new ones.
                        insert.Parameters.AddWithValue("@KEYNAME", "bitmap");
                        insert.ExecuteNonQuery();
                        insert.Dispose();
                        // insert icon 
                        insert = new SQLiteCommand("INSERT INTO TBitmap VALUES( null, @IDWIDGET, @KEYNAME, @BITMAP );", m_connection);
                        insert.Parameters.AddWithValue("@IDWIDGET", ID);
                        insert.Parameters.AddWithValue("@BITMAP", icon);
                        insert.Parameters.AddWithValue("@KEYNAME", "icon");
                        insert.ExecuteNonQuery();
                        insert.Dispose();
                    }
                    dataReader.Close();
                    dataReader.Dispose();
                    // clear bitmap and icon fields in TWidget
                    update = m_connection.CreateCommand();
                    // The old columns are kept but emptied; from here on the copies in TBitmap are
                    // the ones read through getStorageBitmap.
                    update.CommandText = "update TWidget set bitmap=null;";
                    update.ExecuteNonQuery();
                    update.Dispose();

                    update = m_connection.CreateCommand();
                    update.CommandText = "update TWidget set icon=null;";
                    update.ExecuteNonQuery();
                    update.Dispose();

                    update = m_connection.CreateCommand();
                    update.CommandText = "update tversion set version=2";
                    update.ExecuteNonQuery();
                    version = 2;

                }
                catch (Exception e)
                {
                    SetErrorMessage("Error updating database from vesion :" + version + " -->" + e.Message);
                    return false;
                }
            }
            if (version == 2) // need to up grade 
            {
                try
                {
                    // create text storage 
                    SQLiteCommand update = m_connection.CreateCommand();
                    // Same definition as in CreateDatabase, so upgraded and freshly created files
                    // end up with the same TTextData table.
                    update.CommandText = "CREATE TABLE [TTextData] ([IDTextData] INTEGER  PRIMARY KEY AUTOINCREMENT NOT null,[IDWidget] INTEGER NOT null,[KeyName] VARCHAR(300) not null,[idx] INTEGER NOT null,[Text] VARCHAR(30000)  null);";
                    update.ExecuteNonQuery();
                    update.Dispose();
                    // update version 
                    update = m_connection.CreateCommand();
                    update.CommandText = "update tversion set version=3";
                    update.ExecuteNonQuery();
                    version = 3;
                }
                catch (Exception e)
                {
                    SetErrorMessage("Error updating database from vesion :" + version + " -->" + e.Message);
                    return false;
                }
            }


            return true;
        }
       /// <summary>
       /// Decides whether the schema exists by looking for the TWidget table in sqlite_master. When
       /// OpenDatabase calls this method, m_connection is already assigned, so the OpenDatabase
       /// call at the start of this method returns at once and does not recurse.
       /// </summary>
       private bool IsDatabaseExist()
        {
            // test if database exist or not 
            OpenDatabase();
            if (m_connection == null) return false; 

            SQLiteCommand command = m_connection.CreateCommand();
            command.CommandText = "SELECT name FROM sqlite_master WHERE  type='table'  and name='TWidget';";
            SQLiteDataReader reader = command.ExecuteReader();
            // Any matching row means the table is present; the reader is closed on both paths
            // before returning.
            if (reader.Read())
            {
                reader.Close();
                return true;
            }
            else
            {
                reader.Close(); 
                return false;
            }

        }
        /// <summary>
        /// Builds the path to the database file inside two nested folders below the local
        /// application-data folder, creating each folder when it is missing. If a folder cannot be
        /// created, it shows an error and returns null.
        /// </summary>
        public string getDatabasePath()
        {
            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            path = path + "\\Pellavio";
            try
            {
                if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
            }
            catch (Exception)
            {
                SetErrorMessage("Error creating directory Pellavio in " + path);
                return null;
            }
            path = path + "\\SliderView";
            try
            {
                if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
            }
            catch (Exception)
            {
                SetErrorMessage("Error creating directory SliderView in " + path);
                return null;
            }
            path = path + "\\" + DatabaseName;

            return path;
        }
        public bool isNewDatabase()
        { return m_NewDatabase;  }
        /// <summary>
        /// Returns the shared connection, opening it on first use. A file without TWidget gets the
        /// full schema, and an existing one goes through UpdateDatabase. When either fails, the
        /// connection is closed and reset, so the next call starts again from scratch. Most callers
        /// ignore the returned value and test m_connection instead.
        /// </summary>
        public SQLiteConnection OpenDatabase()
        {
            // Later calls reuse the open connection, so the schema checks below run only on the
            // call that opens it.
            if (m_connection != null) return m_connection;

            string path = getDatabasePath();

            // create database

            string connectionString = "Data Source=" + path;

            try
            {
                // A failure in the constructor or in Open leaves m_connection null, which every
                // caller treats as having no database.
                m_connection = new SQLiteConnection(connectionString);
                m_connection.Open();

            }
            catch (Exception e)
            {
                m_connection = null;
                SetErrorMessage(e.Message);
                return null;

            }
            if (!IsDatabaseExist())
            {
                if (!CreateDatabase())
                {
                    m_connection.Close();
                    m_connection = null;
                    return null;
                }
            }
            else
            {
                if (!UpdateDatabase())
                {
                    m_connection.Close();
                    m_connection = null;
                    return null;
                }
            }


            // synchronous=0 and journal_mode=OFF are connection settings, so they are applied on
            // every open, not only when the file is created. Writes then skip waiting for the disk
            // and keep no rollback journal.
            SQLiteCommand command = m_connection.CreateCommand();
            command.CommandText = "PRAGMA synchronous=0";
            command.ExecuteNonQuery();
            command.CommandText = "PRAGMA journal_mode=OFF";
            command.ExecuteNonQuery();
            return m_connection;


        }
        /// <summary>
        /// Resetting m_connection makes the next operation reopen the file and run the schema
        /// checks again.
        /// </summary>
        public void CloseDatabase()
        {
            if (m_connection != null)
            {
                m_connection.Close();
                m_connection = null;

            }

        }
        /// <summary>
        /// Converts a WPF colour to a lowercase #AARRGGBB string through System.Drawing's packed
        /// ARGB integer. For example A=255, R=16, G=32, B=48 packs to 0xFF102030 and formats as
        /// "#ff102030". Because x8 always gives eight digits, A=0, R=0, G=0, B=255 keeps its
        /// leading zeros as "#000000ff".
        /// </summary>
        public string GetHexColor(System.Windows.Media.Color mcolor)
        {
            System.Drawing.Color color = System.Drawing.Color.FromArgb(mcolor.A, mcolor.R, mcolor.G, mcolor.B);

            string scolor = color.ToArgb().ToString("x8");
            scolor = "#" + scolor;
            return scolor;
        }
        
        /// <summary>
        /// Loads the rows whose Parent equals the manager's current parent, in ascending ZOrder,
        /// and adds each widget built from them to the manager. Returns the number added, or -1
        /// when the database cannot be opened or the query fails. With clearWidgetManager true, the
        /// manager is emptied before the database is even opened, so it is left empty on a -1
        /// result.
        /// </summary>
        public int loadWidget(CMyWidgetManager widgetmanager,bool clearWidgetManager=true,bool loadBitmap=true,bool loadWidgetDLL=true)
        {
            // Load widget from the current Parent location 
            if (clearWidgetManager) widgetmanager.clearWidget();
            OpenDatabase();
            
            if (m_connection == null) return -1; // no open database 

            int NbWidgetLoaded = 0;
            try
            {


                string SelectString = "SELECT * FROM TWidget where Parent=@PARENT order by ZOrder;";
                SQLiteCommand command = new SQLiteCommand(SelectString, m_connection);
                command.Parameters.AddWithValue("@PARENT", widgetmanager.getCurrentParent());
                SQLiteDataReader dataReader = command.ExecuteReader();

                while (dataReader.Read())
                {
                    // A row whose widget cannot be built is logged and skipped, so one bad row
                    // does not stop the others. A row for which CreateWidgetFromReader returns
                    // null is skipped without a log entry and is not counted.
                    try {
                    CMyWidget widget = CreateWidgetFromReader(widgetmanager, dataReader, loadBitmap, loadWidgetDLL);
                    if (widget != null)
                    {
                        widgetmanager.addWidget(widget);
                        NbWidgetLoaded++;
                    }

                    }
                    catch(Exception e)
                    {
                        CMyLog.write(CMyLog.LogLevel.ERROR, e.Message);
                    }
                }
                dataReader.Close();
                dataReader.Dispose();

                command.Dispose();
            }
            catch (Exception e)
            {
                SetErrorMessage("loadWidget : " + e.Message);
                CMyLog.write(CMyLog.LogLevel.ERROR,e.Message);
                return -1;
            }
            return NbWidgetLoaded;
        }
        /// <summary>
        /// Maps SQL NULL, which the reader returns as DBNull, to a plain null so that casts to
        /// reference types such as string and byte[] succeed.
        /// </summary>
        private object getValueFromReader(SQLiteDataReader reader, string column)
        {
            object value = reader[column];
            if (value is System.DBNull) return null; 
            return value; 
        }
        /// <summary>
        /// Builds a widget object from the reader's current row. Integer columns arrive as Int64
        /// and are narrowed to int, and the direct casts of DISPLAYNAME, DLL, XPOS, ANGLE and ALPHA
        /// throw when the cell is NULL. YPOS falls back to 0, and WIDTH and HEIGHT fall back to the
        /// main window's grid column width and row height. When loadWidgetDLL is true and the
        /// widget's DLL fails to load, null is returned instead of the widget.
        /// </summary>
        private CMyWidget CreateWidgetFromReader(CMyWidgetManager widgetmanager, SQLiteDataReader reader, bool loadBitmap = true,bool loadWidgetDLL=true)
        {
            
            int WidgetID = (int)(long)reader["ID"];
            int ZORDER = (int)(long)reader["ZORDER"];
            int PARENT = (int)(long)reader["PARENT"];
            string DISPLAYNAME = (string)reader["DISPLAYNAME"];
            string DLL = (string)reader["DLL"];
            double XPOS = (double)reader["XPOS"];

            double YPOS = 0;
             try
            {
            YPOS = (double)reader["YPOS"];
            } catch (Exception){YPOS = 0;}

            double ANGLE = (double)reader["ANGLE"];
            double ALPHA = (double)reader["ALPHA"];
            double WIDTH = 0;
            try
            {
                WIDTH = (double)reader["WIDTH"];
            }
            catch (Exception) { WIDTH = widgetmanager.getMainWindow().getGridWidthColomn(); }
            double HEIGHT = 0;
            try
            {
                HEIGHT = (double)reader["HEIGHT"];
            }
            catch (Exception) { HEIGHT = widgetmanager.getMainWindow().getGridHeightRow(); ; }
            // Read through getValueFromReader, so a NULL cell gives a null string rather than an
            // exception.
            string xmlSettings = (string)getValueFromReader(reader, "XMLSettings");
            CMyWidget widget = new CMyWidget(widgetmanager.getMainWindow(), PARENT, XPOS, YPOS, WIDTH, HEIGHT, CMyWidget.WidgetType.DEFAULT_WIDGET);
            widget.setID(WidgetID);
            widget.setTitle(DISPLAYNAME);
            widget.setZOrder(ZORDER);
            // The same settings string is stored on the widget and also handed to LoadWidgetDll
            // below.
            widget.SetXMLSettings(xmlSettings);
            widget.setDll(DLL);
            
            
            if (loadWidgetDLL)
            {
                // Load widget dll 
                if (!widget.LoadWidgetDll(xmlSettings))
                {
                    return null;
                }
                
            }
            return widget;
        }
        /// <summary>
        /// Loads every widget whose DisplayName contains the trimmed title, ordered by ID; the
        /// query filters on DisplayName only, not on Parent. For example " clock " becomes the
        /// pattern %clock%. SQLite's LIKE ignores ASCII case by default, and any % or _ inside the
        /// title acts as a wildcard. Unlike loadWidget, an exception while building one row ends
        /// the whole load with -1.
        /// </summary>
        public int loadWidgetByTitle(CMyWidgetManager widgetmanager,string title,bool clearWidgetManager=true,bool loadWidgetDLL=true)
        {
            // Load widget from the current Parent location which match the title 
            if (clearWidgetManager) widgetmanager.clearWidget();
            OpenDatabase();

            if (m_connection == null) return -1;  // no open dabase 

            int NbWidgetLoaded = 0;
            try
            {

                title = title.Trim();

                string SelectString = "SELECT * FROM TWidget where DisplayName like @DISPLAYNAME order by id;";
                SQLiteCommand command = new SQLiteCommand(SelectString, m_connection);
                command.Parameters.AddWithValue("@DISPLAYNAME", "%" + title + "%");
                SQLiteDataReader dataReader = command.ExecuteReader();

                while (dataReader.Read())
                {
                     CMyWidget widget = CreateWidgetFromReader(widgetmanager, dataReader,true,loadWidgetDLL);
                     if (widget != null)
                     {
                         widgetmanager.addWidget(widget);
                         NbWidgetLoaded++;
                     }
                }
                dataReader.Close();
                dataReader.Dispose();
                command.Dispose();
            }
            catch (Exception e)
            {
                SetErrorMessage("loadWidgetByTitle : " + e.Message);
                return -1;
            }
            return NbWidgetLoaded;
        }
        /// <summary>
        /// Returns the stored scroll offset for a desktop ID. It returns -1 when no row exists, the
        /// database is closed or the query fails, so -1 also serves as the not-found value.
        /// </summary>
        public double getScrollOffset(int IDDesktop)
        {
            OpenDatabase();
            if (m_connection == null) return -1;  // no open database 

            try
            {

                SQLiteCommand command = new SQLiteCommand("SELECT Offset" +
                                    " FROM TOffset where IDDesktop=@IDDESKTOP;"
                                    , m_connection);
                command.Parameters.AddWithValue("@IDDESKTOP", IDDesktop);
                var result = command.ExecuteScalar();
                if (result != null)
                {
                    // Offsets are bound as doubles, so the stored REAL unboxes directly as double.
                    double offset = (double)result;
                    command.Dispose();

                    return offset;
                }
                command.Dispose();

                return -1;


            }
            catch (Exception e)
            {
                SetErrorMessage("getSCrollOffset : " + e.Message);
                return -1;
            }

        }
        /// <summary>
        /// Chooses between update and insert by probing with getScrollOffset, where any result
        /// other than -1 counts as an existing row.
        /// </summary>
        public void saveScrollOffset(int IDDesktop, double offset)
        {
            if (getScrollOffset(IDDesktop) != -1) updateSCrollOffset(IDDesktop, offset);
            else insertScrollOffset(IDDesktop, offset);
        }
        /// <summary>
        /// IDDesktop is the primary key of TOffset, so inserting an ID that already has a row
        /// throws; that is reported and gives false.
        /// </summary>
        public bool insertScrollOffset(int IDDesktop, double offset)
        {
            OpenDatabase();
            if (m_connection == null) return false;
            try
            {
                string InsertString = "INSERT INTO TOffset VALUES(@IDDESKTOP, @OFFSET);";
                SQLiteCommand command = new SQLiteCommand(InsertString, m_connection);
                command.Parameters.AddWithValue("@IDDESKTOP", IDDesktop);
                command.Parameters.AddWithValue("@OFFSET", offset);                
                command.ExecuteNonQuery();
                command.Dispose();

            }
            catch (Exception e)
            {
                SetErrorMessage("insertScrollOffset : " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Updating an ID that has no row changes nothing and still returns true.
        /// </summary>
        public bool updateSCrollOffset(int IDDesktop, double offset)
        {
            OpenDatabase();
            if (m_connection == null) return false;
            try
            {

                SQLiteCommand command = new SQLiteCommand("UPDATE TOffset set OFFSET=@OFFSET where IDDESKTOP=@IDDESKTOP;"
                                    , m_connection);
                command.Parameters.AddWithValue("@IDDESKTOP", IDDesktop);
                command.Parameters.AddWithValue("@OFFSET", offset);   
                command.ExecuteNonQuery();
                command.Dispose();

            }
            catch (Exception e)
            {
                SetErrorMessage("UpdateSCrollOffset : " + e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Deleting an ID that has no row is not an error and returns true.
        /// </summary>
        public bool deleteSCrollOffset(int IDDesktop)
        {
            OpenDatabase();
            if (m_connection == null) return false;
            try
            {
                SQLiteCommand command = new SQLiteCommand("DELETE from TOffset where IDDESKTOP=@IDDESKTOP;", m_connection);
                command.Parameters.AddWithValue("@IDDESKTOP", IDDesktop);
                command.ExecuteNonQuery();
                command.Dispose();

            }
            catch (Exception e)
            {
                SetErrorMessage("deleteSCrollOffset : " + e.Message);
                return false;
            }


            return true;
        }
        /// <summary>
        /// Removes the offset of the parent itself and of its direct children in TWidget, one level
        /// only, so grandchildren keep their rows. Widget IDs serve as desktop IDs here, as they do
        /// in deleteWidget.
        /// </summary>
        public bool deleteSCrollOffsetAllFromParent(int IDParent)
        {
            OpenDatabase();
            if (m_connection == null) return false;
            try
            {
                SQLiteCommand command = new SQLiteCommand("DELETE from TOffset where IDDESKTOP=@IDPARENT or (IDDESKTOP in (select ID from TWidget where Parent=@IDPARENT));", m_connection);
                command.Parameters.AddWithValue("@IDPARENT", IDParent);
                command.ExecuteNonQuery();
                command.Dispose();

            }
            catch (Exception e)
            {
                SetErrorMessage("deleteSCrollOffsetAllFromParent : " + e.Message);
                return false;
            }


            return true;
        }

        /// <summary>
        /// Saves the manager's widgets one by one, skipping GOBACK widgets and widgets with no
        /// loaded interface. It stops at the first failure, and the widgets before it stay written.
        /// </summary>
        public bool saveWidget(CMyWidgetManager widgetmanager,  bool saveBitmap = false)
        {
            // save all widgets from the widgetmanager to database
            foreach (CMyWidget widget in widgetmanager.getWidgets(false))
            {
                if (widget.getType() != CMyWidget.WidgetType.GOBACK_WIDGET )
                {
                    if (widget.getWidgetInterface() != null)
                    {
                        if (!saveWidget(widget))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// An ID of 0 marks a widget with no row yet. insertWidget gives it the new row ID, so a
        /// second save of the same object updates instead of inserting again.
        /// </summary>
        public bool saveWidget(CMyWidget widget,  bool saveBitmap = false)
        {
            // save widget 
            if (widget.getID() == 0) return insertWidget(widget);
            else
                return updateWidget(widget, saveBitmap);
        }
        /// <summary>
        /// Binds every named parameter used by insertWidget and updateWidget from the widget's
        /// current state. ANGLE and ALPHA are always 0, and the shortcut and colour fields are
        /// empty strings. BITMAP and ICON are null because images are stored in TBitmap through the
        /// storage-bitmap methods.
        /// </summary>
        private void fillParameters(SQLiteParameterCollection parameter, CMyWidget widget, bool addBitmap = true)
        {
            parameter.AddWithValue("@id", widget.getID());
            parameter.AddWithValue("@ZORDER", widget.getZOrder());
            parameter.AddWithValue("@PARENT", widget.getParent());
            parameter.AddWithValue("@BITMAP",null);

            parameter.AddWithValue("@DISPLAYNAME", widget.getTitle());
            parameter.AddWithValue("@DLL", widget.getDLL());
            parameter.AddWithValue("@XPOS", widget.getPosition().X);
            parameter.AddWithValue("@YPOS", widget.getPosition().Y);
            parameter.AddWithValue("@ANGLE", 0);
            parameter.AddWithValue("@ALPHA", 0);
            parameter.AddWithValue("@WIDTH", widget.getWidth());
            parameter.AddWithValue("@HEIGHT", widget.getHeight());
            parameter.AddWithValue("@SHORTCUT", "");
            parameter.AddWithValue("@SHORTCUTPARAM", "");
            parameter.AddWithValue("@SHORTCUTDIR", "");
            parameter.AddWithValue("@BACKGROUNDCOLOR1", "");
            parameter.AddWithValue("@BACKGROUNDCOLOR2", "");
            parameter.AddWithValue("@ICON", null);
            // The settings string is read once, set back on the widget and bound, so the object
            // and the row carry the same string.
            string xmlsettings = widget.getXMLSettings();
            widget.SetXMLSettings(xmlsettings);
            parameter.AddWithValue("@XMLSETTINGS",xmlsettings);

        }
        /// <summary>
        /// Adds a blob row for the widget's current ID under the given key without checking for an
        /// existing row; saveStorageBitmap makes that check first.
        /// </summary>
        public bool insertStorageBitmap(CMyWidget widget,string keyname,byte[] bitmapdata)
        {
            OpenDatabase();
            if (m_connection == null) return false;

            try
            {

                SQLiteCommand command = new SQLiteCommand("INSERT INTO TBitmap VALUES( null, @IDWIDGET, @KEYNAME, @BITMAP );", m_connection);
                command.Parameters.AddWithValue("@IDWIDGET", widget.getID());
                command.Parameters.AddWithValue("@BITMAP", bitmapdata);
                command.Parameters.AddWithValue("@KEYNAME", keyname);
                command.ExecuteNonQuery();
                command.Dispose();
            }
            catch (Exception e)
            {
                SetErrorMessage("insertWidgetBitmap : " + e.Message);
                return false;
            }
            return true;

        }
        /// <summary>
        /// Looks up the blob for a widget ID and key and reads only the first matching row. Null
        /// means no row, a NULL blob, a closed database or an error.
        /// </summary>
        public  byte[] getStorageBitmap(CMyWidget widget, string keyname)
        {
            // return a memory storage bitmap or null if not found
            OpenDatabase();
            if (m_connection == null) return null;

            try
            {

                SQLiteCommand command = new SQLiteCommand("SELECT BITMAP" +
                                     " FROM TBitmap WHERE IDWIDGET=@IDWIDGET AND KEYNAME=@KEYNAME;"
                                   , m_connection);
                command.Parameters.AddWithValue("@IDWIDGET", widget.getID());
                command.Parameters.AddWithValue("@KEYNAME", keyname);
                SQLiteDataReader dataReader =  command.ExecuteReader();
                byte[] bitmap = null;
                if (dataReader.Read())
                {
                    bitmap =  (byte[])getValueFromReader(dataReader, "BITMAP");
                }
                dataReader.Close();
                dataReader.Dispose();
                command.Dispose();
                return bitmap;
            }
            catch (Exception e)
            {
                SetErrorMessage("getWidgetBitmap : " + e.Message);
                return null;
            }

        }

        /// <summary>
        /// Counts the rows for the widget and key, then updates when at least one exists and
        /// inserts otherwise. Errors inside the chosen call are reported by that call.
        /// </summary>
        public bool saveStorageBitmap(CMyWidget widget,string keyname, byte[] bitmapdata)
        {
            
            OpenDatabase();
            if (m_connection == null) return false;
            try
            {
                SQLiteCommand command = new SQLiteCommand("select count(*) from TBitmap where IDWIDGET=@IDWIDGET and KEYNAME=@KEYNAME;", m_connection);
                command.Parameters.AddWithValue("@IDWIDGET", widget.getID());
                command.Parameters.AddWithValue("@KEYNAME", keyname);
                // count(*) comes back as an Int64 boxed in an object.
                long count = (long)command.ExecuteScalar();
                if (count > 0) return updateStorageBitmap(widget,keyname,bitmapdata);
                else return insertStorageBitmap(widget,keyname, bitmapdata);
            }
            catch (Exception e)
            {
                SetErrorMessage("updateWidgetBitmap: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Replaces the blob of every row for the widget and key; with no matching row nothing
        /// changes and true is still returned.
        /// </summary>
        public bool updateStorageBitmap(CMyWidget widget, string keyname, byte[] bitmapdata)
        {
          
            OpenDatabase();
            if (m_connection == null) return false;

            try
            {

                SQLiteCommand command = new SQLiteCommand("UPDATE TBitmap SET BITMAP=@BITMAP WHERE IDWIDGET=@IDWIDGET AND KEYNAME=@KEYNAME;", m_connection);
                command.Parameters.AddWithValue("@IDWIDGET", widget.getID());
                command.Parameters.AddWithValue("@BITMAP", bitmapdata);
                command.Parameters.AddWithValue("@KEYNAME", keyname);
                command.ExecuteNonQuery();
                command.Dispose();
            }
            catch (Exception e)
            {
                SetErrorMessage("updateWidgetBitmap: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes every blob row stored for the widget under this key.
        /// </summary>
        public bool deleteStorageBitmap(CMyWidget widget, string keyname)
        {
            OpenDatabase();
            if (m_connection == null) return false;

            try
            {
                SQLiteCommand command = new SQLiteCommand("DELETE from TBitmap WHERE IDWIDGET=@IDWIDGET AND KEYNAME=@KEYNAME;", m_connection);
                command.Parameters.AddWithValue("@IDWIDGET", widget.getID());
                command.Parameters.AddWithValue("@KEYNAME", keyname);
                command.ExecuteNonQuery();
                command.Dispose();
            }
            catch (Exception e)
            {
                SetErrorMessage("deleteWidgetBitmap : " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes a new TWidget row with a null ID so SQLite assigns the next AUTOINCREMENT value.
        /// It then stores the widget's image and icon as TBitmap rows under the keys "bitmap" and
        /// "icon".
        /// </summary>
        public bool insertWidget(CMyWidget widget)
        {
            OpenDatabase();
            if (m_connection == null) return false;
            try
            {

                string insertString = "INSERT INTO TWidget VALUES( null , @ZORDER, @PARENT , @BITMAP , @DISPLAYNAME , @DLL , @XPOS , @YPOS , @ANGLE , @ALPHA , @WIDTH, @HEIGHT,@SHORTCUT, @SHORTCUTPARAM, @SHORTCUTDIR ,@BACKGROUNDCOLOR1, @BACKGROUNDCOLOR2, @ICON , @XMLSETTINGS );";


                SQLiteCommand command = new SQLiteCommand(insertString, m_connection);
                fillParameters(command.Parameters, widget);
                command.ExecuteNonQuery();

                // last_insert_rowid is read on the same connection right after the insert. The ID
                // must be set on the widget before the TBitmap inserts below, since they key their
                // rows on widget.getID().
                SQLiteCommand command2 = new SQLiteCommand("Select last_insert_rowid();", m_connection);
                long newid = (long)command2.ExecuteScalar();
                widget.setID((int)newid);

                command.Dispose();
                command2.Dispose();

                // The results of these two inserts do not change the true that this method
                // returns.
                insertStorageBitmap(widget,"bitmap",widget.getBitmapData());
                insertStorageBitmap(widget, "icon", widget.getIconData());

            }
            catch (Exception e)
            {
                SetErrorMessage("insertWidget : " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rewrites the stored fields of an existing row, matched by ID. XPOS and YPOS are written
        /// only when IsSavable returns true; otherwise the stored position stays as it was. BITMAP
        /// and ICON are not in the column list, so those TWidget columns are untouched. An ID with
        /// no row updates nothing and still returns true.
        /// </summary>
        public bool updateWidget(CMyWidget widget, bool saveBitmap = false)
        {
            OpenDatabase();
            if (m_connection == null) return false;

            string field = " ZORDER=@ZORDER, PARENT=@PARENT , DISPLAYNAME=@DISPLAYNAME , DLL=@DLL , ANGLE=@ANGLE , ALPHA=@ALPHA , WIDTH=@WIDTH, HEIGHT=@HEIGHT, SHORTCUT=@SHORTCUT, SHORTCUTPARAM=@SHORTCUTPARAM, SHORTCUTDIR=@SHORTCUTDIR, BACKGROUNDCOLOR1=@BACKGROUNDCOLOR1, BACKGROUNDCOLOR2=@BACKGROUNDCOLOR2, XMLSETTINGS=@XMLSETTINGS";

            if (widget.IsSavable())
                field = field + ", XPOS=@XPOS , YPOS=@YPOS ";
            try
            {


                // Only the column list is built in code; all values go through bound parameters.
                SQLiteCommand command = new SQLiteCommand("UPDATE TWidget set " + field + " WHERE ID=@id;", m_connection);
                fillParameters(command.Parameters, widget,saveBitmap);
                command.ExecuteNonQuery();
                command.Dispose();

}
            catch (Exception e)
            {
                SetErrorMessage("updateWidget : " + e.Message);
                return false;
            }

            return true;


        }
        public bool deleteWidget(CMyWidget widget)
        {
            return deleteWidget(widget.getID());
        }
        /// <summary>
        /// Deletes a widget together with its whole subtree. For each direct child it removes the
        /// row, its TBitmap and TTextData rows and its scroll offset, then recurses to handle that
        /// child's own children. Last it removes this widget's offset, row, images and texts. For
        /// example, deleting 5 with child 8, which has child 12, removes 8's data, recurses into 8
        /// to remove 12, and then removes 5.
        /// </summary>
        public bool deleteWidget(int widgetID)
        {
            OpenDatabase();
            if (m_connection == null) return false;
            // delete widget and child 
            try
            {
                // delete child 
                SQLiteCommand command = new SQLiteCommand("SELECT ID FROM TWidget where Parent=@PARENT;",m_connection);
                command.Parameters.AddWithValue("@PARENT", widgetID);
                SQLiteDataReader dataReader = command.ExecuteReader();
                // The reader over the children stays open while rows are deleted on the same
                // connection, and each recursive call opens its own reader.
                while (dataReader.Read())
                {
                    long id = (long)dataReader["ID"];
                    // delete the widget 
                    SQLiteCommand command2 = new SQLiteCommand("delete from TWidget WHERE ID=@ID;", m_connection);
                    command2.Parameters.AddWithValue("@ID", id);
                    command2.ExecuteNonQuery();
                    command2.Dispose();

                    // delete his bitmap storage 
                    command2 = new SQLiteCommand("delete from TBitmap WHERE IDWidget=@IDWIDGET;", m_connection);
                    command2.Parameters.AddWithValue("@IDWIDGET", id);
                    command2.ExecuteNonQuery();
                    command2.Dispose();

                    // delete his text storage 
                    command2 = new SQLiteCommand("delete from TTextData WHERE IDWidget=@IDWIDGET;", m_connection);
                    command2.Parameters.AddWithValue("@IDWIDGET", id);
                    command2.ExecuteNonQuery();
                    command2.Dispose();

                    // delete his scroll offset 
                    deleteSCrollOffset((int)id);

                    // recursive call to delete child of child 
                    deleteWidget((int)id);
                }
                dataReader.Close();
                dataReader.Dispose();
                command.Dispose();

                // delete the offset 
                deleteSCrollOffset(widgetID);

                // delete the widget 
                SQLiteCommand command3 = new SQLiteCommand("delete from TWidget WHERE ID=@ID;", m_connection);
                command3.Parameters.AddWithValue("@ID", widgetID);
                command3.ExecuteNonQuery();
                command3.Dispose();

                // delete his bitmap storage 
                command3 = new SQLiteCommand("delete from TBitmap WHERE IDWidget=@IDWIDGET;", m_connection);
                command3.Parameters.AddWithValue("@IDWIDGET", widgetID);
                command3.ExecuteNonQuery();
                command3.Dispose();

                // delete his text storage 
                command3 = new SQLiteCommand("delete from TTextData WHERE IDWidget=@IDWIDGET;", m_connection);
                command3.Parameters.AddWithValue("@IDWIDGET", widgetID);
                command3.ExecuteNonQuery();
                command3.Dispose();


            }
            catch (Exception e)
            {
                SetErrorMessage("deleteWidget : " + e.Message);
                return false;
            }


            return true;
        }
        /// <summary>
        /// Moves a widget under another parent by changing only its Parent column; the widget
        /// object itself is not modified here.
        /// </summary>
        public bool setWidgetParent(CMyWidget widget,int newParent)
        {
            OpenDatabase();
            if (m_connection == null) return false;
            try
            {


                SQLiteCommand command = new SQLiteCommand("UPDATE TWidget set PARENT=@PARENT WHERE ID=@id;", m_connection);
                command.Parameters.AddWithValue("@id", widget.getID());
                command.Parameters.AddWithValue("@PARENT", newParent);
                command.ExecuteNonQuery();
                command.Dispose();

            }
            catch (Exception e)
            {
                SetErrorMessage("setWidgetParent : " + e.Message);
                return false;
            }
            return true;

        }

        /// <summary>
        /// Text is stored as numbered entries per widget and key, with idx giving the position.
        /// This insert adds a row without checking whether one already exists.
        /// </summary>
        public bool insertStorageText(CMyWidget widget, string keyname, int index, string text)
        {
            OpenDatabase();
            if (m_connection == null) return false;

            try
            {

                SQLiteCommand command = new SQLiteCommand("INSERT INTO TTextData VALUES( null, @IDWIDGET, @KEYNAME,@IDX,  @TEXT );", m_connection);
                command.Parameters.AddWithValue("@IDWIDGET", widget.getID());
                command.Parameters.AddWithValue("@TEXT", text);
                command.Parameters.AddWithValue("@IDX", index);
                command.Parameters.AddWithValue("@KEYNAME", keyname);
                command.ExecuteNonQuery();
                command.Dispose();
            }
            catch (Exception e)
            {
                SetErrorMessage("insertStorageText : " + e.Message);
                return false;
            }
            return true;

        }
        /// <summary>
        /// Returns the text at one index for a widget and key. Null means no row, a NULL text, a
        /// closed database or an error.
        /// </summary>
        public string getStorageText(CMyWidget widget, string keyname, int index)
        {
            // return a memory storage text or null if not found
            OpenDatabase();
            if (m_connection == null) return null;

            try
            {

                SQLiteCommand command = new SQLiteCommand("SELECT TEXT" +
                                     " FROM TTextData WHERE IDWIDGET=@IDWIDGET AND KEYNAME=@KEYNAME AND IDX=@IDX;"
                                   , m_connection);
                command.Parameters.AddWithValue("@IDWIDGET", widget.getID());
                command.Parameters.AddWithValue("@KEYNAME", keyname);
                command.Parameters.AddWithValue("@IDX", index);
                SQLiteDataReader dataReader = command.ExecuteReader();
                string text = null;
                if (dataReader.Read())
                {
                    text = (string)getValueFromReader(dataReader, "TEXT");
                }
                dataReader.Close();
                dataReader.Dispose();
                command.Dispose();
                return text;
            }
            catch (Exception e)
            {
                SetErrorMessage("getStorageText : " + e.Message);
                return null;
            }

        }
        /// <summary>
        /// Uses the same count-then-update-or-insert scheme as saveStorageBitmap, keyed on widget,
        /// key and index.
        /// </summary>
        public bool saveStorageText(CMyWidget widget, string keyname, int index, string text)
        {

            OpenDatabase();
            if (m_connection == null) return false;
            try
            {
                SQLiteCommand command = new SQLiteCommand("select count(*) from TTextData where IDWIDGET=@IDWIDGET and KEYNAME=@KEYNAME and IDX=@IDX;", m_connection);
                command.Parameters.AddWithValue("@IDWIDGET", widget.getID());
                command.Parameters.AddWithValue("@KEYNAME", keyname);
                command.Parameters.AddWithValue("@IDX", index);
                long count = (long)command.ExecuteScalar();
                if (count > 0) return updateStorageText(widget, keyname, index, text);
                else return insertStorageText(widget, keyname, index, text);
            }
            catch (Exception e)
            {
                SetErrorMessage("saveStorageText: " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Counts the entries stored for a widget and key, or returns -1 on failure. It counts
        /// rows, not the highest index, so gaps left by deleteStorageString lower the count.
        /// </summary>
        public long getStorageNbText(CMyWidget widget, string keyname)
        {

            OpenDatabase();
            if (m_connection == null) return -1;
            try
            {
                SQLiteCommand command = new SQLiteCommand("select count(*) from TTextData where IDWIDGET=@IDWIDGET and KEYNAME=@KEYNAME;", m_connection);
                command.Parameters.AddWithValue("@IDWIDGET", widget.getID());
                command.Parameters.AddWithValue("@KEYNAME", keyname);

                return (long)command.ExecuteScalar();
            }
            catch (Exception e)
            {
                SetErrorMessage("getStorageNbText: " + e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Changes the text of the matching entry; with no match nothing changes and true is still
        /// returned.
        /// </summary>
        public bool updateStorageText(CMyWidget widget, string keyname, int index, string text)
        {

            OpenDatabase();
            if (m_connection == null) return false;

            try
            {

                SQLiteCommand command = new SQLiteCommand("UPDATE TTextData SET TEXT=@TEXT WHERE IDWIDGET=@IDWIDGET AND KEYNAME=@KEYNAME AND IDX=@IDX;", m_connection);
                command.Parameters.AddWithValue("@IDWIDGET", widget.getID());
                command.Parameters.AddWithValue("@TEXT", text);
                command.Parameters.AddWithValue("@IDX", index);
                command.Parameters.AddWithValue("@KEYNAME", keyname);
                command.ExecuteNonQuery();
                command.Dispose();
            }
            catch (Exception e)
            {
                SetErrorMessage("updateStorageText: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// An index of -1 deletes every entry for the widget and key; any other value deletes only
        /// the entry at that index.
        /// </summary>
        public bool deleteStorageString(CMyWidget widget, string keyname,int index)
        {
            OpenDatabase();
            if (m_connection == null) return false;

            try
            {
                if (index == -1)
                {
                    SQLiteCommand command = new SQLiteCommand("DELETE from TTextData WHERE IDWIDGET=@IDWIDGET AND KEYNAME=@KEYNAME;", m_connection);
                    command.Parameters.AddWithValue("@IDWIDGET", widget.getID());
                    command.Parameters.AddWithValue("@KEYNAME", keyname);

                    command.ExecuteNonQuery();
                    command.Dispose();
                }
                else
                {
                    SQLiteCommand command = new SQLiteCommand("DELETE from TTextData WHERE IDWIDGET=@IDWIDGET AND KEYNAME=@KEYNAME AND IDX=@IDX;", m_connection);
                    command.Parameters.AddWithValue("@IDWIDGET", widget.getID());
                    command.Parameters.AddWithValue("@IDX", index);
                    command.Parameters.AddWithValue("@KEYNAME", keyname);

                    command.ExecuteNonQuery();
                    command.Dispose();
                }
            }
            catch (Exception e)
            {
                SetErrorMessage("deleteStorageString : " + e.Message);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Counts direct children only, by matching Parent to the widget's ID, and returns -1 on
        /// failure.
        /// </summary>
        public long getNbChild(CMyWidget widget)
        {
            // return -1 if error  
            OpenDatabase();
            if (m_connection == null) return -1; 

            try
            {
                SQLiteCommand command = new SQLiteCommand("select count(*) FROM TWidget where Parent=@PARENT;", m_connection);
                command.Parameters.AddWithValue("@PARENT", widget.getID());
                return (long)command.ExecuteScalar();
            }
            catch (Exception e)
            {
                SetErrorMessage("getNbChild: " + e.Message);
                return -1;
            }
        }
           }
}
