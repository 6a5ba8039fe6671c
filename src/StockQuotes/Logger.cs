using System;
using System.IO;

namespace StockQuotes
{
    /// <summary>
    /// Appends timed lines to files in the log folder beside the program. Rows write from their
    /// own threads, so writes are serialized.
    /// </summary>
    internal class Logger
    {
        private static readonly object _sync = new object();
        private static readonly string _folder = AppPaths.StartupPath + "log" + Path.DirectorySeparatorChar;

        public void writeLog(string text, string fileName)
        {
            lock (_sync)
            {
                Directory.CreateDirectory(_folder);
                File.AppendAllText(_folder + fileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text + Environment.NewLine);
            }
        }

        public void writeException(Exception ex)
        {
            this.writeException(ex, "");
        }

        /// <summary>
        /// Writes to the day's log file.
        /// </summary>
        public void writeException(Exception ex, string text)
        {
            this.writeLog(text + " " + ex.ToString(), DateTime.Now.ToString("yyyy-MM-dd") + ".log");
        }

        public int GetHour()
        {
            return DateTime.Now.Hour;
        }

        /// <summary>
        /// The market closes at 15:00.
        /// </summary>
        public int GetCloseHour()
        {
            return 15;
        }

        public int GetDay()
        {
            return DateTime.Now.Day;
        }
    }
}
