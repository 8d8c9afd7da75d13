/*
 * Appends text to log files, with the default file named from the current local date as yyyy-MM-dd
 * followed by .log, found relative to the current directory. Each call opens the file for
 * appending, writes, and closes it. Any exception in that block is caught and dropped, so a failed
 * write is silent to the caller.
 */
using System;
using System.IO;
namespace DaldaVex.Parallel
{
    public class Logging
    {
        public Logging()
        {
        }
        public static void Write(string strLog)
        {
            string strFileName = string.Format("{0}.log",
                System.DateTime.Now.ToString("yyyy-MM-dd"));
            // Write adds no line break, so repeated calls run together on one line.
            Write(strLog, strFileName);
        }
        public static void Write(string strLog, string strFileName)
        {
            try
            {
                System.IO.StreamWriter writer = new System.IO.StreamWriter(strFileName, true);
                writer.Write(string.Format("{0} : {1}", DateTime.Now.ToLongTimeString(), strLog));
                writer.Close();
            }
            catch
            {
            }
        }
        /// <summary>
        /// The format uses only argument {1}, so only strLog is written, without the time prefix or
        /// a line break.
        /// </summary>
        public static void WriteTrack(string strLog, string strFileName)
        {
            try
            {
                System.IO.StreamWriter writer = new System.IO.StreamWriter(strFileName, true);
                writer.Write(string.Format("{1}", DateTime.Now.ToLongTimeString(), strLog));
                writer.Close();
            }
            catch
            {
            }
        }
        public static void WriteLine(string strLog)
        {
            string strFileName = string.Format("{0}.log",
                System.DateTime.Now.ToString("yyyy-MM-dd"));
            WriteLine(strLog, strFileName);
        }
        public static void WriteLine(string strLog, string strFileName)
        {
            try
            {
                System.IO.StreamWriter writer = new System.IO.StreamWriter(strFileName, true);
                // Each entry is prefixed with the local long time string and ends with a line
                // break.
                writer.WriteLine(string.Format("{0} : {1}", DateTime.Now.ToLongTimeString(), strLog));
                writer.Close();
            }
            catch
            {
            }
        }
    }
}
