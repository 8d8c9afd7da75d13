/*
 * Takes one snapshot, at construction, of the subfolders of a root whose names are exactly eight
 * digits, sorted as text. Names of equal length in digits sort the same way as their numeric
 * values, so MinPath and MaxPath are the first and last entries. Folders created later are not
 * seen, by Exist either.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace MvcCom
{
    /// <summary>
    /// 更新根目录下以日期 (yyyyMMdd) 命名的目录
    /// </summary>
    public class DatePathCollection
    {
        private readonly string[] dates;

        public DatePathCollection(string strRoot)
        {
            dates = Directory.GetDirectories(strRoot).Select(Path.GetFileName)
                .Where(s => Regex.IsMatch(s, @"^\d{8}$")).OrderBy(s => s).ToArray();
        }

        /// <summary>最新的日期目录名, 没有时为 ""</summary>
        public string MaxPath
        {
            get { return dates.Length > 0 ? dates[dates.Length - 1] : ""; }
        }

        /// <summary>最早的日期目录名, 没有时为 ""</summary>
        public string MinPath
        {
            get { return dates.Length > 0 ? dates[0] : ""; }
        }

        public bool Exist(string strDate)
        {
            return dates.Contains(strDate);
        }
    }
}
