/*
 * Each call writes one line with the local time as yyyy-MM-dd HH:mm:ss and the current
 * ToolsPropertyVO.ErrorInfo, so callers must set ErrorInfo before calling WebErrEvent.
 */
using System;
using System.IO;

namespace NorneLio
{
    /// <summary>
    /// 错误日志：把 ToolsPropertyVO.ErrorInfo 追加到站点目录下的 WebErr.log
    /// </summary>
    public class LogWirter
    {
        public static void WebErrEvent()
        {
            NorneLio.CreateFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebErr.log"),
                string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}\r\n", DateTime.Now, ToolsPropertyVO.ErrorInfo), true);
        }
    }
}
