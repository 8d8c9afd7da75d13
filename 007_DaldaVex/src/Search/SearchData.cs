using System;
using System.Data.SqlClient;
using DaldaVex.Common;
namespace DaldaVex.Search
{
	/// <summary>
	/// Builds full-text search rows in wh_context for documents (type 2) and books (type 3).
	/// </summary>
	public class SearchData
	{
		public enum enumFullContext
		{
			enumWiki = 1,
			enumDocument,
			enumPublish
		}
		/// <summary>
		/// Gathers a document's title and its text with HTML tags removed, then appends the title
		/// and text of every row whose guid equals the id. Returns false when the id does not
		/// exist.
		/// </summary>
		private static bool GetDocumentContext(int nDataId , System.Data.SqlClient.SqlConnection conn , out string strTitle , out string strContext)
		{
			strTitle = "";
			strContext = "";
			bool result;
			try
			{
				string cmdText = string.Format("select title,context from tab_advice where id={0}" , nDataId);
				System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(cmdText , conn);
				System.Data.SqlClient.SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
				if (!sqlDataReader.HasRows || !sqlDataReader.Read())
				{
					sqlDataReader.Close();
					result = false;
					return result;
				}
				strTitle = sqlDataReader["title"].ToString();
				strContext = DaldaVex.Common.TextBase.DelHtmlTag(sqlDataReader["context"].ToString());
				sqlDataReader.Close();
				// Child rows are matched by guid against the numeric id, so their text is joined
				// under the parent.
				cmdText = string.Format("select title,context from tab_advice where guid={0}" , nDataId);
				sqlCommand.CommandText = cmdText;
				sqlDataReader = sqlCommand.ExecuteReader();
				if (sqlDataReader.HasRows)
				{
					while (sqlDataReader.Read())
					{
						string text = strContext;
						strContext = string.Concat(new string[]
						{
							text , "\r\n" , DaldaVex.Common.TextBase.DelHtmlTag(sqlDataReader["title"].ToString()) , "\r\n" , DaldaVex.Common.TextBase.DelHtmlTag(sqlDataReader["context"].ToString())
						});
					}
				}
				sqlDataReader.Close();
				result = true;
			}
			catch (System.NullReferenceException)
			{
				result = false;
			}
			catch (System.Data.SqlClient.SqlException)
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Returns the book's document ids in sortid order, or null when the book has none or the
		/// query fails.
		/// </summary>
		private static string[] GetBookIndex(int nBookId , System.Data.SqlClient.SqlConnection conn)
		{
			string[] result;
			try
			{
				string cmdText = string.Format("select advid from tab_bookidx where bookid={0} order by sortid" , nBookId);
				System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(cmdText , conn);
				System.Data.SqlClient.SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
				string text = "";
				if (sqlDataReader.HasRows)
				{
					while (sqlDataReader.Read())
					{
						if (text.Length > 0)
						{
							text += ",";
						}
						text += sqlDataReader["advid"].ToString();
					}
				}
				sqlDataReader.Close();
				if (text.Length == 0)
				{
					result = null;
				}
				else
				{
					result = text.Split(new char[]
					{
						','
					});
				}
			}
			catch (System.NullReferenceException)
			{
				result = null;
			}
			catch (System.Data.SqlClient.SqlException)
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Starts with the book's foreword and then adds each indexed document in order. Documents
		/// that cannot be read are skipped without failing the book. This method has no catch of
		/// its own, so errors reach the caller's try block.
		/// </summary>
		private static bool GetBookContext(int nBookId , System.Data.SqlClient.SqlConnection conn , out string strTitle , out string strContext)
		{
			strTitle = "";
			strContext = "";
			string cmdText = string.Format("select * from tab_book where id={0}" , nBookId);
			System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(cmdText , conn);
			System.Data.SqlClient.SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
			if (!sqlDataReader.HasRows || !sqlDataReader.Read())
			{
				sqlDataReader.Close();
				return false;
			}
			strTitle = sqlDataReader["title"].ToString();
			strContext = DaldaVex.Common.TextBase.DelHtmlTag(sqlDataReader["foreword"].ToString());
			sqlDataReader.Close();
			string[] bookIndex = DaldaVex.Search.SearchData.GetBookIndex(nBookId , conn);
			if (bookIndex != null)
			{
				string[] array = bookIndex;
				for (int i = 0; i < array.Length; i++)
				{
					string text;
					string text2;
					// Each id must parse as an integer; a value that does not parse throws
					// FormatException, which none of the callers catch.
					if (DaldaVex.Search.SearchData.GetDocumentContext(int.Parse(array[i]) , conn , out text , out text2))
					{
						string text3 = strContext;
						strContext = string.Concat(new string[]
						{
							text3 , "\r\n" , text , "\r\n" , text2
						});
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Inserts one search row for a document; false means the document was missing, the SQL
		/// could not be built, or the database failed.
		/// </summary>
		public static bool SaveDocumentSearch(int nDataId , System.Data.SqlClient.SqlConnection conn)
		{
			bool result;
			try
			{
				string text;
				string text2;
				if (DaldaVex.Search.SearchData.GetDocumentContext(nDataId , conn , out text , out text2))
				{
					string text3 = DaldaVex.Common.SQLBuilder.MakeInsertSQL_Beg("wh_context");
					DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "type" , 2);
					DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "title" , text);
					DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "URL" , nDataId.ToString());
					DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "recid" , nDataId);
					DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "context" , text2);
					// The preview holds the first 100 characters of the cleaned text.
					if (text2.Length > 100)
					{
						DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "preview" , text2.Substring(0 , 100));
					}
					else
					{
						DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "preview" , text2);
					}
					if (DaldaVex.Common.SQLBuilder.MakeInsertSQL_End(ref text3))
					{
						System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(text3 , conn);
						sqlCommand.ExecuteNonQuery();
						result = true;
						return result;
					}
				}
				result = false;
			}
			catch (System.NullReferenceException)
			{
				result = false;
			}
			catch (System.Data.SqlClient.SqlException)
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// When bUpdate is set, the existing row matched by recid and type 3 is rewritten.
		/// Otherwise a new row is inserted, so calling twice without bUpdate adds a duplicate.
		/// </summary>
		public static bool SaveBookSearch(int nBookId , System.Data.SqlClient.SqlConnection conn , bool bUpdate)
		{
			bool result;
			try
			{
				string text;
				string text2;
				if (DaldaVex.Search.SearchData.GetBookContext(nBookId , conn , out text , out text2))
				{
					string text3;
					if (bUpdate)
					{
						text3 = DaldaVex.Common.SQLBuilder.MakeUpdateSQL_Beg("wh_context");
						DaldaVex.Common.SQLBuilder.AppendUpdateSQL(ref text3 , "title" , text);
						DaldaVex.Common.SQLBuilder.AppendUpdateSQL(ref text3 , "context" , text2);
						if (text2.Length > 100)
						{
							DaldaVex.Common.SQLBuilder.AppendUpdateSQL(ref text3 , "preview" , text2.Substring(0 , 100));
						}
						else
						{
							DaldaVex.Common.SQLBuilder.AppendUpdateSQL(ref text3 , "preview" , text2);
						}
						// The false argument marks recid and type as match conditions rather than
						// values to set, since they identify the row.
						DaldaVex.Common.SQLBuilder.AppendUpdateSQL(ref text3 , "recid" , nBookId , false);
						DaldaVex.Common.SQLBuilder.AppendUpdateSQL(ref text3 , "type" , 3 , false);
						if (!DaldaVex.Common.SQLBuilder.MakeUpdateSQL_End(ref text3))
						{
							result = false;
							return result;
						}
					}
					else
					{
						text3 = DaldaVex.Common.SQLBuilder.MakeInsertSQL_Beg("wh_context");
						DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "type" , 3);
						DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "title" , text);
						DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "URL" , nBookId.ToString());
						DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "recid" , nBookId);
						DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "context" , text2);
						if (text2.Length > 100)
						{
							DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "preview" , text2.Substring(0 , 100));
						}
						else
						{
							DaldaVex.Common.SQLBuilder.AppendInsertSQL(ref text3 , "preview" , text2);
						}
						if (!DaldaVex.Common.SQLBuilder.MakeInsertSQL_End(ref text3))
						{
							result = false;
							return result;
						}
					}
					System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(text3 , conn);
					sqlCommand.ExecuteNonQuery();
					result = true;
					return result;
				}
				result = false;
			}
			catch (System.NullReferenceException)
			{
				result = false;
			}
			catch (System.Data.SqlClient.SqlException)
			{
				result = false;
			}
			return result;
		}
	}
}
