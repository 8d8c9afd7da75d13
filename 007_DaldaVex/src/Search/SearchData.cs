/*
 * Fills the wh_context search table from documents in tab_advice and books in tab_book, using an
 * open connection that the caller supplies. A document's text is its stripped body followed by
 * every tab_advice row whose guid equals its id. A book's text is its stripped foreword followed
 * by each indexed document's title and text, in sortid order. SaveDocumentSearch inserts type 2
 * rows and SaveBookSearch inserts or updates type 3 rows; both store the first 100 characters as a
 * preview. The public methods return false on null-reference and SQL errors.
 */
using System;
using System.Data.SqlClient;
using DaldaVex.Common;
namespace DaldaVex.Search
{
	public class SearchData
	{
		public enum enumFullContext
		{
			enumWiki = 1,
			enumDocument,
			enumPublish
		}
		private static bool GetDocumentContext(int nDataId , SqlConnection conn , out string strTitle , out string strContext)
		{
			strTitle = "";
			strContext = "";
			bool result;
			try
			{
				string cmdText = string.Format("select title,context from tab_advice where id={0}" , nDataId);
				SqlCommand sqlCommand = new SqlCommand(cmdText , conn);
				SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
				// The first query must yield a row; otherwise the method returns false with empty
				// outputs.
				if (!sqlDataReader.HasRows || !sqlDataReader.Read())
				{
					sqlDataReader.Close();
					return false;
				}
				strTitle = sqlDataReader["title"].ToString();
				strContext = TextBase.DelHtmlTag(sqlDataReader["context"].ToString());
				// A SqlConnection without multiple active result sets allows only one open reader,
				// so each reader is closed before the command runs again.
				sqlDataReader.Close();
				cmdText = string.Format("select title,context from tab_advice where guid={0}" , nDataId);
				sqlCommand.CommandText = cmdText;
				sqlDataReader = sqlCommand.ExecuteReader();
				if (sqlDataReader.HasRows)
				{
					while (sqlDataReader.Read())
					{
						// Unlike the main title, each attached row's title is stripped of HTML
						// too.
						strContext += "\r\n" + TextBase.DelHtmlTag(sqlDataReader["title"].ToString()) + "\r\n" + TextBase.DelHtmlTag(sqlDataReader["context"].ToString());
					}
				}
				sqlDataReader.Close();
				result = true;
			}
			catch (NullReferenceException)
			{
				// On failure the outputs keep whatever had been read before the error.
				result = false;
			}
			catch (SqlException)
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Ids come back in sortid order, are joined with commas and then split, so rows 5 and 9
		/// give {"5", "9"}. No rows or an error gives null.
		/// </summary>
		private static string[] GetBookIndex(int nBookId , SqlConnection conn)
		{
			string[] result;
			try
			{
				string cmdText = string.Format("select advid from tab_bookidx where bookid={0} order by sortid" , nBookId);
				SqlCommand sqlCommand = new SqlCommand(cmdText , conn);
				SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
				string strIds = "";
				if (sqlDataReader.HasRows)
				{
					while (sqlDataReader.Read())
					{
						if (strIds.Length > 0)
						{
							strIds += ",";
						}
						strIds += sqlDataReader["advid"].ToString();
					}
				}
				sqlDataReader.Close();
				if (strIds.Length == 0)
				{
					result = null;
				}
				else
				{
					result = strIds.Split(',');
				}
			}
			catch (NullReferenceException)
			{
				result = null;
			}
			catch (SqlException)
			{
				result = null;
			}
			return result;
		}
		private static bool GetBookContext(int nBookId , SqlConnection conn , out string strTitle , out string strContext)
		{
			strTitle = "";
			strContext = "";
			// There is no handler here: SQL errors reach SaveBookSearch, which catches them.
			string cmdText = string.Format("select * from tab_book where id={0}" , nBookId);
			SqlCommand sqlCommand = new SqlCommand(cmdText , conn);
			SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
			if (!sqlDataReader.HasRows || !sqlDataReader.Read())
			{
				sqlDataReader.Close();
				return false;
			}
			strTitle = sqlDataReader["title"].ToString();
			strContext = TextBase.DelHtmlTag(sqlDataReader["foreword"].ToString());
			sqlDataReader.Close();
			string[] bookIndex = GetBookIndex(nBookId , conn);
			if (bookIndex != null)
			{
				for (int i = 0; i < bookIndex.Length; i++)
				{
					string strDocTitle;
					string strDocContext;
					// Index entries whose document is missing are skipped, and the book still
					// succeeds with just its foreword.
					if (GetDocumentContext(int.Parse(bookIndex[i]) , conn , out strDocTitle , out strDocContext))
					{
						strContext += "\r\n" + strDocTitle + "\r\n" + strDocContext;
					}
				}
			}
			return true;
		}
		public static bool SaveDocumentSearch(int nDataId , SqlConnection conn)
		{
			bool result;
			try
			{
				string strTitle;
				string strContext;
				if (GetDocumentContext(nDataId , conn , out strTitle , out strContext))
				{
					string strSQL = SQLBuilder.MakeInsertSQL_Beg("wh_context");
					SQLBuilder.AppendInsertSQL(ref strSQL , "type" , 2);
					SQLBuilder.AppendInsertSQL(ref strSQL , "title" , strTitle);
					SQLBuilder.AppendInsertSQL(ref strSQL , "URL" , nDataId.ToString());
					SQLBuilder.AppendInsertSQL(ref strSQL , "recid" , nDataId);
					SQLBuilder.AppendInsertSQL(ref strSQL , "context" , strContext);
					// The preview is the first 100 characters when the text is longer; for
					// example, a 250-character text keeps characters 0 to 99. Otherwise the whole
					// text is used.
					if (strContext.Length > 100)
					{
						SQLBuilder.AppendInsertSQL(ref strSQL , "preview" , strContext.Substring(0 , 100));
					}
					else
					{
						SQLBuilder.AppendInsertSQL(ref strSQL , "preview" , strContext);
					}
					// Nothing is executed when the builder rejects the statement, and the method
					// then returns false.
					if (SQLBuilder.MakeInsertSQL_End(ref strSQL))
					{
						SqlCommand sqlCommand = new SqlCommand(strSQL , conn);
						sqlCommand.ExecuteNonQuery();
						return true;
					}
				}
				result = false;
			}
			catch (NullReferenceException)
			{
				result = false;
			}
			catch (SqlException)
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Returns false when the book row is missing, when the builder rejects the statement or
		/// when an error is caught; returns true once the statement has run.
		/// </summary>
		public static bool SaveBookSearch(int nBookId , SqlConnection conn , bool bUpdate)
		{
			bool result;
			try
			{
				string strTitle;
				string strContext;
				if (GetBookContext(nBookId , conn , out strTitle , out strContext))
				{
					string strSQL;
					// The update path writes title, context and preview, adds recid and type
					// through the overload with a trailing false, and sets no URL.
					if (bUpdate)
					{
						strSQL = SQLBuilder.MakeUpdateSQL_Beg("wh_context");
						SQLBuilder.AppendUpdateSQL(ref strSQL , "title" , strTitle);
						SQLBuilder.AppendUpdateSQL(ref strSQL , "context" , strContext);
						if (strContext.Length > 100)
						{
							SQLBuilder.AppendUpdateSQL(ref strSQL , "preview" , strContext.Substring(0 , 100));
						}
						else
						{
							SQLBuilder.AppendUpdateSQL(ref strSQL , "preview" , strContext);
						}
						SQLBuilder.AppendUpdateSQL(ref strSQL , "recid" , nBookId , false);
						SQLBuilder.AppendUpdateSQL(ref strSQL , "type" , 3 , false);
						if (!SQLBuilder.MakeUpdateSQL_End(ref strSQL))
						{
							return false;
						}
					}
					else
					{
						strSQL = SQLBuilder.MakeInsertSQL_Beg("wh_context");
						SQLBuilder.AppendInsertSQL(ref strSQL , "type" , 3);
						SQLBuilder.AppendInsertSQL(ref strSQL , "title" , strTitle);
						SQLBuilder.AppendInsertSQL(ref strSQL , "URL" , nBookId.ToString());
						SQLBuilder.AppendInsertSQL(ref strSQL , "recid" , nBookId);
						SQLBuilder.AppendInsertSQL(ref strSQL , "context" , strContext);
						if (strContext.Length > 100)
						{
							SQLBuilder.AppendInsertSQL(ref strSQL , "preview" , strContext.Substring(0 , 100));
						}
						else
						{
							SQLBuilder.AppendInsertSQL(ref strSQL , "preview" , strContext);
						}
						if (!SQLBuilder.MakeInsertSQL_End(ref strSQL))
						{
							return false;
						}
					}
					SqlCommand sqlCommand = new SqlCommand(strSQL , conn);
					sqlCommand.ExecuteNonQuery();
					return true;
				}
				result = false;
			}
			catch (NullReferenceException)
			{
				result = false;
			}
			catch (SqlException)
			{
				result = false;
			}
			return result;
		}
	}
}
