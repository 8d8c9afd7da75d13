// Stand-in for SQL Server's client: rewrites the T-SQL that the project's SQL uses and MariaDB
// (in sql_mode MSSQL) refuses. Nothing else is touched.
using System.Text.RegularExpressions;

namespace System.Data.SqlClient
{
    internal static class TSql
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        internal static string Rewrite(string sql)
        {
            // exec P a,b  ->  CALL P(a,b)
            Match exec = Regex.Match(sql, @"^\s*exec(?:ute)?\s+([\w.\[\]]+)\s*(.*?)\s*;?\s*$", Options);
            if (exec.Success) return "CALL " + exec.Groups[1].Value + "(" + exec.Groups[2].Value + ")";
            // select top N …  ->  select … LIMIT N
            Match top = Regex.Match(sql, @"^(\s*select\s+(?:distinct\s+)?)top\s*\(?\s*(\d+)\s*\)?\s+(.*?)\s*;?\s*$", Options);
            if (top.Success) sql = top.Groups[1].Value + top.Groups[3].Value + " LIMIT " + top.Groups[2].Value;
            // delete T where …  ->  delete from T where …
            sql = Regex.Replace(sql, @"^(\s*delete\s+)(?!from\b)", "$1from ", Options);
            // cast(a as varchar)+cast(b as varchar): '+' joining strings  ->  '||' (PIPES_AS_CONCAT)
            sql = Regex.Replace(sql, @"(cast\([^()]*\bas\s+n?varchar(?:\(\d+\))?\))\s*\+\s*(?=cast\()", "$1||", Options);
            // cast(x as varchar[(n)])  ->  cast(x as char[(n)])
            sql = Regex.Replace(sql, @"\bas\s+n?varchar\b", "as char", Options);
            sql = Regex.Replace(sql, @"\bnewid\s*\(\s*\)", "UUID()", Options);
            return sql;
        }
    }
}
