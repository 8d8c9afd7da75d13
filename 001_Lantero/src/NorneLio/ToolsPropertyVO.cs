/*
 * Holds one shared static error text; LogWirter.WebErrEvent reads it when it writes the log.
 */
namespace NorneLio
{
    /// <summary>
    /// 工具属性：最近一次的错误信息
    /// </summary>
    public class ToolsPropertyVO
    {
        public static string ErrorInfo = "";
    }
}
