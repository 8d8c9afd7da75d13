/*
 * Writes timestamped text lines to one log file through a StreamWriter opened in the constructor.
 * The writer appends to an existing file or creates a new one, and Close releases it.
 */
using System;
using System.Web;
using System.IO;

namespace MvcUpdate.Models
{
    public class WebLogging
    {
        string strFile = string.Empty;
        StreamWriter write = null;

        public WebLogging(string strLogFile)
        {
            strFile = strLogFile;
            bool bAppend = File.Exists(strLogFile);
            write = new StreamWriter(strFile,bAppend);
        }

        public void WriteLine(string strLine)
        {
            if (write!=null)
            {
                // Each line starts with the current local time in yyyy-MM-dd HH:mm:ss form.
                write.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, strLine));
            }
        }

        public void WriteLine(string strMethod, string strLine)
        {
            if (write != null)
            {
                // Puts the method name in brackets ahead of the timestamp, with no space between
                // them.
                write.WriteLine(string.Format("[{1}]{0:yyyy-MM-dd HH:mm:ss} {2}",DateTime.Now, strMethod, strLine));
            }
        }

        public void Close()
        {
            write.Close();
        }
    }
}
