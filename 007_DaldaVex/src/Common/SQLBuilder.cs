namespace DaldaVex.Common
{
	/// <summary>
	/// 拼 INSERT 与 UPDATE 语句. 值写成字面量: 整数照写, 文本写成 N'…' 并把单引号双写.
	/// 拼接中的语句用 '\0' 把两部分分开 (INSERT: 列 与 值; UPDATE: SET 与 WHERE), 由 _End 合成.
	/// </summary>
	public class SQLBuilder
	{
		private const char Split = '\0';

		public static string MakeInsertSQL_Beg(string strTable)
		{
			return "insert into " + strTable + Split;
		}

		public static void AppendInsertSQL(ref string strSQL, string strColumn, int nValue)
		{
			AppendInsert(ref strSQL, strColumn, nValue.ToString());
		}

		public static void AppendInsertSQL(ref string strSQL, string strColumn, string strValue)
		{
			AppendInsert(ref strSQL, strColumn, Quote(strValue));
		}

		/// <summary>
		/// 合成 "insert into T(列,…) values(值,…)"; 没有列时返回 false
		/// </summary>
		public static bool MakeInsertSQL_End(ref string strSQL)
		{
			string[] parts = strSQL.Split(Split);
			int nPos = parts[0].IndexOf('(');
			if (nPos < 0) return false;
			strSQL = parts[0] + ") values(" + parts[1] + ")";
			return true;
		}

		public static string MakeUpdateSQL_Beg(string strTable)
		{
			return "update " + strTable + " set " + Split;
		}

		/// <summary>SET 列表中的一项</summary>
		public static void AppendUpdateSQL(ref string strSQL, string strColumn, int nValue)
		{
			AppendUpdateSQL(ref strSQL, strColumn, nValue, true);
		}

		public static void AppendUpdateSQL(ref string strSQL, string strColumn, string strValue)
		{
			AppendUpdateSQL(ref strSQL, strColumn, strValue, true);
		}

		/// <summary>bSet 为 false 时是 WHERE 条件 (以 and 相连)</summary>
		public static void AppendUpdateSQL(ref string strSQL, string strColumn, int nValue, bool bSet)
		{
			AppendUpdate(ref strSQL, strColumn, nValue.ToString(), bSet);
		}

		public static void AppendUpdateSQL(ref string strSQL, string strColumn, string strValue, bool bSet)
		{
			AppendUpdate(ref strSQL, strColumn, Quote(strValue), bSet);
		}

		/// <summary>
		/// 合成 "update T set 列=值,… where 列=值 and …"; SET 列表为空时返回 false
		/// </summary>
		public static bool MakeUpdateSQL_End(ref string strSQL)
		{
			string[] parts = strSQL.Split(Split);
			if (parts[0].EndsWith(" set ")) return false;
			strSQL = parts[0] + (parts[1].Length > 0 ? " where " + parts[1] : "");
			return true;
		}

		private static string Quote(string strValue)
		{
			return strValue == null ? "null" : "N'" + strValue.Replace("'", "''") + "'";
		}

		private static void AppendInsert(ref string strSQL, string strColumn, string strLiteral)
		{
			string[] parts = strSQL.Split(Split);
			strSQL = parts[0] + (parts[0].IndexOf('(') < 0 ? "(" : ",") + strColumn + Split
				+ parts[1] + (parts[1].Length > 0 ? "," : "") + strLiteral;
		}

		private static void AppendUpdate(ref string strSQL, string strColumn, string strLiteral, bool bSet)
		{
			string[] parts = strSQL.Split(Split);
			if (bSet)
				strSQL = parts[0] + (parts[0].EndsWith(" set ") ? "" : ",") + strColumn + "=" + strLiteral + Split + parts[1];
			else
				strSQL = parts[0] + Split + parts[1] + (parts[1].Length > 0 ? " and " : "") + strColumn + "=" + strLiteral;
		}
	}
}
