/*
 * Tests for the host's SQLite store MyDataStore and for the CMyLog logger. Each store test first
 * points the data-folder environment variables at a fresh temporary folder and only then
 * constructs MyDataStore, so that every test gets its own database file. The tests check four
 * things: a new database gets version 3 and its tables; a version 0 database is upgraded with its
 * Bitmap and Icon blobs moved into TBitmap; scroll offsets are saved, read back with -1 for none,
 * and deleted; and deleting a tile also deletes its sub-tiles and their rows. The log test sets
 * CMyLog's static folder, file name and level, and these settings stay in force for the rest of
 * the process.
 */
using System;
using System.Data.SQLite;
using System.IO;
using SliderViewWPF;
using Xunit;

namespace SliderView.Tests
{
    /// <summary>
    /// Each test gives the store a folder of its own by pointing the local application data
    /// folder (XDG_DATA_HOME under Mono) at a new temporary one.
    /// </summary>
    public class MyDataStoreTests
    {
        /// <summary>
        /// Both variables are set so that the store finds the temporary folder through either one.
        /// They are process-wide and stay set after the test ends.
        /// </summary>
        private static MyDataStore newStore()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sliderview-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
            Environment.SetEnvironmentVariable("LOCALAPPDATA", dir);
            return new MyDataStore();
        }

        /// <summary>
        /// ExecuteScalar gives the first column of the first row. SQLite integers come back as
        /// long, which is why the asserts compare with 3L, 1L and 0L.
        /// </summary>
        private static object scalar(SQLiteConnection connection, string sql)
        {
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                return command.ExecuteScalar();
        }

        /// <summary>
        /// System.Data.SQLite runs every semicolon-separated statement in the text, and the setup
        /// scripts below depend on that.
        /// </summary>
        private static void execute(SQLiteConnection connection, string sql)
        {
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                command.ExecuteNonQuery();
        }

        [Fact]
        public void NewDatabaseHasVersion3AndItsTables()
        {
            MyDataStore store = newStore();
            SQLiteConnection connection = store.OpenDatabase();

            // The file did not exist before OpenDatabase, so the store reports it as new.
            Assert.True(store.isNewDatabase());
            Assert.Equal(3L, scalar(connection, "SELECT VERSION FROM TVersion;"));
            foreach (string table in new[] { "TWidget", "TBitmap", "TOffset", "TOptions", "TTextData" })
                Assert.Equal(1L, scalar(connection, "SELECT count(*) FROM sqlite_master WHERE type='table' AND name='" + table + "';"));
            store.CloseDatabase();
        }

        [Fact]
        public void Version0DatabaseIsUpgradedWithItsPicturesMovedToTBitmap()
        {
            MyDataStore store = newStore();
            // The version 0 schema is written straight into the file at the store's database path,
            // before the store opens it. The using closes this connection so the store can open
            // the file itself during the upgrade.
            using (SQLiteConnection old = new SQLiteConnection("Data Source=" + store.getDatabasePath()))
            {
                old.Open();
                execute(old, "CREATE TABLE [TWidget] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT NOT null,[ZOrder] INTEGER NOT null,[Parent] INTEGER NOT null,[Bitmap] BLOB null,[DisplayName] VARCHAR(500) null,[DLL] VARCHAR(300) null,[Xpos] DOUBLE null,[Ypos] DOUBLE null,[Angle] DOUBLE null,[Alpha] DOUBLE null,[Width] DOUBLE null,[Height] DOUBLE null,[Shortcut] VARCHAR(300) null,[ShortcutParam] VARCHAR(300) null,[ShortcutDir] VARCHAR(300) null,[Backgroundcolor1] VARCHAR(15) null,[Backgroundcolor2] VARCHAR(15) null,[Icon] BLOB null);"
                    + "CREATE TABLE [TOffset] ([IDDesktop] INTEGER NOT NULL PRIMARY KEY,[Offset] DOUBLE NULL);"
                    + "CREATE TABLE TOptions (Name VARCHAR(50) UNIQUE NOT null PRIMARY KEY,IntValue INTEGER null, StringValue VARCHAR(300) null);"
                    + "CREATE TABLE TVersion (VERSION INTEGER PRIMARY KEY NOT null);insert into tversion values (0);"
                    + "INSERT INTO TWidget (ID, ZOrder, Parent, Bitmap, DisplayName, Icon) VALUES (7, 0, 0, X'0102', 'old', X'0304');");
            }

            SQLiteConnection connection = store.OpenDatabase();

            // The file already existed, so it does not count as new even though it was upgraded.
            Assert.False(store.isNewDatabase());
            Assert.Equal(3L, scalar(connection, "SELECT VERSION FROM TVersion;"));
            // Tile 7's Bitmap blob (01 02) and Icon blob (03 04) must move to TBitmap under the
            // keys 'bitmap' and 'icon'.
            Assert.Equal(new byte[] { 1, 2 }, scalar(connection, "SELECT Bitmap FROM TBitmap WHERE IDWidget=7 AND KeyName='bitmap';"));
            Assert.Equal(new byte[] { 3, 4 }, scalar(connection, "SELECT Bitmap FROM TBitmap WHERE IDWidget=7 AND KeyName='icon';"));
            // After the move, the old columns are null. The XMLSettings column, which version 0
            // lacked, must now exist and be null.
            Assert.Equal(DBNull.Value, scalar(connection, "SELECT Bitmap FROM TWidget WHERE ID=7;"));
            Assert.Equal(DBNull.Value, scalar(connection, "SELECT Icon FROM TWidget WHERE ID=7;"));
            Assert.Equal(DBNull.Value, scalar(connection, "SELECT XMLSettings FROM TWidget WHERE ID=7;"));
            Assert.Equal(0L, scalar(connection, "SELECT count(*) FROM TTextData;"));
            store.CloseDatabase();
        }

        [Fact]
        public void ScrollOffsetsAreInsertedUpdatedReadAndDeleted()
        {
            MyDataStore store = newStore();

            // -1 means that no offset is stored for this desktop.
            Assert.Equal(-1, store.getScrollOffset(4));
            store.saveScrollOffset(4, 120.5);
            Assert.Equal(120.5, store.getScrollOffset(4));
            store.saveScrollOffset(4, 30);
            Assert.Equal(30, store.getScrollOffset(4));
            // The second save replaced the first row instead of adding a new one.
            Assert.Equal(1L, scalar(store.OpenDatabase(), "SELECT count(*) FROM TOffset;"));
            store.deleteSCrollOffset(4);
            Assert.Equal(-1, store.getScrollOffset(4));
            store.CloseDatabase();
        }

        [Fact]
        public void DeletingATileRemovesItsSubTilesAndTheirData()
        {
            MyDataStore store = newStore();
            SQLiteConnection connection = store.OpenDatabase();
            // Tile 1 holds tile 2, which holds tile 3; tile 4 stands beside them.
            foreach (int[] tile in new[] { new[] { 1, 0 }, new[] { 2, 1 }, new[] { 3, 2 }, new[] { 4, 0 } })
            {
                execute(connection, "INSERT INTO TWidget (ID, ZOrder, Parent, DisplayName) VALUES (" + tile[0] + ", 0, " + tile[1] + ", 't');"
                    + "INSERT INTO TBitmap VALUES (null, " + tile[0] + ", 'bitmap', X'01');"
                    + "INSERT INTO TTextData VALUES (null, " + tile[0] + ", 'TODOLIST_TEXT', 0, 'x');");
                // The offset is stored under the tile's ID in TOffset.IDDesktop, so deleting the
                // tile has to remove it too.
                store.saveScrollOffset(tile[0], 10);
            }

            Assert.True(store.deleteWidget(1));

            foreach (string table in new[] { "TWidget WHERE ID", "TBitmap WHERE IDWidget", "TTextData WHERE IDWidget", "TOffset WHERE IDDesktop" })
            {
                // Each string completes a query. For example, "TWidget WHERE ID" becomes "SELECT
                // count(*) FROM TWidget WHERE ID IN (1, 2, 3);" and must count 0, while the same
                // prefix with "= 4" must count 1.
                Assert.Equal(0L, scalar(connection, "SELECT count(*) FROM " + table + " IN (1, 2, 3);"));
                Assert.Equal(1L, scalar(connection, "SELECT count(*) FROM " + table + " = 4;"));
            }
            store.CloseDatabase();
        }
    }

    public class CMyLogTests
    {
        [Fact]
        public void MessagesAtTheLevelAreWrittenWithTheirTagAndOthersDropped()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sliderview-log-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            CMyLog.LogFileDir = dir;
            CMyLog.LogFileNameWithoutExtension = "SliderView";
            // At level INFO, ERROR and INFO messages are written and DEBUG messages are dropped.
            CMyLog.Level = CMyLog.LogLevel.INFO;
            // The same path CMyLog builds
            string logPath = dir + "\\" + "SliderView" + ".log";

            CMyLog.write(CMyLog.LogLevel.ERROR, "an error");
            CMyLog.write(CMyLog.LogLevel.INFO, "some info");
            CMyLog.write(CMyLog.LogLevel.DEBUG, "a detail");

            string[] lines = File.ReadAllLines(logPath);
            // Only two lines are expected because the DEBUG message was dropped.
            Assert.Equal(2, lines.Length);
            Assert.Contains("-- ERROR --", lines[0]);
            Assert.EndsWith("an error", lines[0]);
            // "INFO" is padded with a space so that its tag is as wide as the ERROR tag.
            Assert.Contains("-- INFO  --", lines[1]);
            Assert.EndsWith("some info", lines[1]);

            // With an empty folder nothing can be written, so canWriteLog answers false even for
            // ERROR, and the file keeps its two lines.
            CMyLog.LogFileDir = "";
            CMyLog.write(CMyLog.LogLevel.ERROR, "nowhere");
            Assert.False(CMyLog.canWriteLog(CMyLog.LogLevel.ERROR));
            Assert.Equal(2, File.ReadAllLines(logPath).Length);
            CMyLog.deleteLogFile();
        }
    }
}
