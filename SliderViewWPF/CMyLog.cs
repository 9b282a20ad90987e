/*
 * Writes timestamped lines to one append-only log file whose path joins LogFileDir and
 * LogFileNameWithoutExtension, keeping only messages that pass the static Level threshold. All
 * state is static, so the directory, name and level must be set before write is called, and an
 * empty directory turns logging off. A static lock drops a message when another write is still
 * running after 100 ms. A rolling buffer of the last 20 messages can be shown in a message box at
 * the debug levels, and deleteLogFile removes the file and resets that buffer.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace SliderViewWPF
{
    public class CMyLog
    {
        /// <summary>
        /// Higher values are more verbose: a message passes when its level is not above Level, so
        /// NONE (-1) blocks everything, and a DEBUG (4) message is dropped when Level is
        /// DEBUG_AND_MSGBOX (3).
        /// </summary>
        public enum LogLevel { NONE = -1, ERROR = 0, INFO = 2, DEBUG_AND_MSGBOX = 3, DEBUG = 4}
        private static string Last20Log { get; set; }
        private static int nbLineLast = 0;
        public static string LogFileDir { get; set; }
        public static string LogFileNameWithoutExtension { get; set; }
        public static LogLevel Level { get; set; }
        private static readonly object logFileLock = new object();

        /// <summary>
        /// Delete log file
        /// </summary>
        public static void deleteLogFile()
        {
            Monitor.Enter(logFileLock);
            try
            {
                if (LogFileDir.Length == 0)
                    return;

                nbLineLast = 0;
                Last20Log = "";
                string logPath = LogFileDir + "\\" + LogFileNameWithoutExtension + ".log";
                File.Delete(logPath);
            }
            catch (Exception) { }
            Monitor.Exit(logFileLock);
        }

        /// <summary>
        /// return true if write log is posssible (else false)
        /// </summary>
        /// <param name="_level">log level of message</param>
        public static bool canWriteLog(LogLevel _level)
        {
            //set level_max (ne pas ecrire dans le log si le niveau du message est inferieur au level max actuel)
            if (_level > Level)
                return false;

            if (LogFileDir.Length == 0)
                return false;

            return true;
        }

        /// <summary>
        /// write message to log file
        /// </summary>
        /// <param name="_level">log level of message</param>
        /// <param name="message">message to write</param>
        public static void write(LogLevel _level, string message)
        {
            //si le fichier de log est vérouillé on attend 100ms 
            // A writer that finds the lock taken waits once for 100 ms and then drops its
            // message instead of blocking.
            if (!Monitor.TryEnter(logFileLock, 100))
                return; //on aborde la journalisation

            try
            {
                //set level_max (ne pas ecrire dans le log si le niveau du message est inferieur au level max actuel)
                if (_level > Level)
                    return;

                if (LogFileDir.Length == 0)
                    return;
                //date time
                string logLine = DateTime.Now.ToShortDateString().ToString() + " " + DateTime.Now.ToLongTimeString().ToString();
                //level
                switch (_level)
                {
                    case LogLevel.DEBUG:
                        logLine += " -- DEBUG --";
                        break;
                    case LogLevel.INFO:
                        logLine += " -- INFO  --";
                        break;
                    case LogLevel.ERROR:
                        logLine += " -- ERROR --";
                        break;
                }
                try
                {
                    logLine += "  [";
                    // GetCallingAssembly names the assembly whose code called write, which tags
                    // each line with its source module.
                    logLine += Assembly.GetCallingAssembly().FullName;
                    logLine += "  ]";
                }
                catch (Exception) { }

                logLine += " ===> ";

                string logPath = LogFileDir + "\\" + LogFileNameWithoutExtension + ".log";

                //20 dernieres lignes du log
                // Once 20 messages are held, each new one drops the oldest.
                Last20Log += message + "\n";
                if (nbLineLast < 20)
                    nbLineLast++;
                else
                    Last20Log = Last20Log.Substring(Last20Log.IndexOf('\n') + 1);

                // Pops up the recent messages when Level is DEBUG_AND_MSGBOX, or when a
                // DEBUG_AND_MSGBOX message arrives while Level is DEBUG; such messages get no
                // level tag from the switch above.
                if ((_level == LogLevel.DEBUG_AND_MSGBOX && Level == LogLevel.DEBUG) || Level == LogLevel.DEBUG_AND_MSGBOX)
                {
                    // The lock is let go while the modal box is open, so other writes go on.
                    Monitor.Exit(logFileLock);
                    try { MessageBox.Show(Last20Log, "DEBUG : Log sliderview", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); }
                    finally { Monitor.Enter(logFileLock); }
                }
                //write log file
                try
                {
                    using (StreamWriter sw = new StreamWriter(logPath, true))
                    {
                        sw.WriteLine(logLine + message);
                        sw.Flush();
                        sw.Close();
                    }
                }
                catch (Exception) { }
            }
            catch (Exception) { }
            finally { Monitor.Exit(logFileLock); }
        }
    }
}
