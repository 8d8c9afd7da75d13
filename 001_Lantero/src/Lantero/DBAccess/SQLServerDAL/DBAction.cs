/*
 * Implements IDataBase for SQL Server: paged reads through the GetRecordFromPage stored procedure,
 * plain selects, inserts, deletes, updates and a generic stored-procedure call, each driven by an
 * SQLProfile or DataActionProfile passed by ref. Every method takes its own connection from
 * DataBase.ReturnConn. Methods that return a reader use CommandBehavior.CloseConnection, so the
 * caller's Close releases the connection; the write methods dispose it themselves. Table names,
 * column lists and where fragments are concatenated into SQL text, and only insert and update
 * values and procedure arguments travel as parameters. On a caught exception each method stores
 * its text in ToolsPropertyVO.ErrorInfo and rethrows; all but QueryData and UpDataProc also call
 * LogWirter.WebErrEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Lantero.DBAccess.IDAL;
using Lantero.Common.DBAccess.DB;
using Lantero.Common.Model;
using NorneLio;
using Lantero.Common.FilterString;
using NorneLio.Model;

namespace Lantero.DBAccess.SQLServerDAL
{
    /// <summary>
    /// 数据访问动作类
    /// </summary>
   public class DBAction:IDataBase
    {
        public DBAction()
        {

        }
        /// <summary>
        /// 执行SQL数据库操作(sql语句)(仅返回DataReader查询结果以便其他模块使用)
        /// </summary>
        /// <param name="sProfile"></param>
        /// <returns>返回SQL语句执行后的结果集</returns>
        public SqlDataReader QueryData(ref SQLProfile sProfile)
        {
            // The connection from ReturnConn goes to ExecuteReader with no Open call here, so it
            // must come back already open.
            try
            {
                DataBase objDb = new DataBase();
                SqlCommand cmd = new SqlCommand();
                SqlConnection conn = objDb.ReturnConn();
                cmd.Connection = conn;
                cmd.CommandText = "GetRecordFromPage";
                cmd.CommandType = CommandType.StoredProcedure;
                long recordCount = 0;
                long pageCount = 0;
                //获取总记录数
                SqlDataReader sdrt = objDb.RunProcGetReader("Select count(" + sProfile.PRIMARY_KEY_COLUMN + ") as allinfo from " +
                                                            sProfile.TABLE_NAME + " where 1=1 " + sProfile.SQL_WHERE_FILTER);
                // recordCount stays zero if the count returns no row. The filter follows 1=1, so
                // it must be empty or begin with a connective such as and.
                while (sdrt.Read())
                {
                    recordCount = long.Parse(sdrt[0].ToString());
                }
                // The page count rounds up: 45 rows at 10 per page give 4 full pages plus 5 left
                // over, so 5 pages.
                pageCount = recordCount / sProfile.PAGE_LIST_DATA_SIZE;
                if ((recordCount % sProfile.PAGE_LIST_DATA_SIZE) > 0)
                    pageCount++;
                sdrt.Close();
                // A page that starts past the last row resets to the first: with 45 rows at 10 per
                // page, page 6 starts at offset 50 and becomes 1, while page 5 at offset 40 is
                // kept.
                if ((sProfile.CURRENT_PAGE_NUMBER - 1) * sProfile.PAGE_LIST_DATA_SIZE > recordCount)
                    sProfile.CURRENT_PAGE_NUMBER = 1;

                cmd.Parameters.AddWithValue("@tblName", sProfile.TABLE_NAME);
                // An empty sort column falls back to the primary key column.
                if (sProfile.SORT_ORDER_COLUMN == "")
                {
                    cmd.Parameters.AddWithValue("@fldName", sProfile.PRIMARY_KEY_COLUMN);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@fldName", sProfile.SORT_ORDER_COLUMN);
                }
                cmd.Parameters.AddWithValue("@PageSize", sProfile.PAGE_LIST_DATA_SIZE);
                cmd.Parameters.AddWithValue("@PageIndex", sProfile.CURRENT_PAGE_NUMBER);
                cmd.Parameters.AddWithValue("@OrderType", sProfile.SORT_BY_DESC_OR_ASC);
                cmd.Parameters.AddWithValue("@strWhere", " 1=1 " + sProfile.SQL_WHERE_FILTER);
                StringBuilder sb = new StringBuilder();
                int i = 0;
                // Columns are joined with commas and no trailing comma, so id, title, date becomes
                // id,title,date.
                foreach (string strChColumn in sProfile.LIST_ALL_COLUMNS)
                {
                    string isEnd = "";
                    if (i < sProfile.LIST_ALL_COLUMNS.Count-1)
                        isEnd = ",";
                    sb.Append(strChColumn+isEnd);
                    i++;
                }
                cmd.Parameters.AddWithValue("@rowName", sb.ToString());
                
                // CloseConnection ties the connection to the reader, so the caller must close the
                // returned reader to release it.
                SqlDataReader rd = cmd.ExecuteReader(CommandBehavior.CloseConnection);//执行SQL查询
                return rd;

            }
            catch (SqlException e)
            {

                // Only SqlException is caught here, and it is recorded without logging before the
                // rethrow.
                ToolsPropertyVO.ErrorInfo = e.ToString();
                throw;
            }
           
        }

        /// <summary>
        /// 从数据库获取一般数据
        /// </summary>
        /// <param name="daProfile">数据库操作类属性VO</param>
        /// <returns>返回DataReader结果</returns>
        public SqlDataReader GetData(ref DataActionProfile daProfile)
        {
            DataBase objDb = new DataBase();
            SqlCommand dcmd = new SqlCommand();
            SqlConnection DbConn = objDb.ReturnConn();
            SqlDataReader dr;
            try
            {
                dcmd.Connection = DbConn;
                StringBuilder strSelectColumns = new StringBuilder();
                for (int i = 0; i < daProfile.LIST_COLUMNS.Count; i++)
                {
                    string isEnd = "";
                    if (i < daProfile.LIST_COLUMNS.Count-1)
                        isEnd = ",";
                    strSelectColumns.Append(daProfile.LIST_COLUMNS[i].ToString().Trim()+isEnd);
                }
                // With columns id and title, table news, where info " and id>3", order column
                // title and order flag 1, the text becomes Select id,title from news where 1=1
                // and id>3 order by title Desc.
                dcmd.CommandText = "Select " + strSelectColumns.ToString() + " from " + daProfile.TABLE_NAME
                                   + " where 1=1 " + daProfile.LIST_DATA_WHERE_INFO;
                if (daProfile.ORDER_BY_COLUMN != "")
                {
                    dcmd.CommandText = dcmd.CommandText + " order by " + daProfile.ORDER_BY_COLUMN;
                    // Only the value 1 adds Desc; any other value leaves the default ascending
                    // order.
                    if (daProfile.DATA_ORDER_BY_DESC_OR_ASC == 1)
                        dcmd.CommandText = dcmd.CommandText +" Desc";
                }
                dr = dcmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (SqlException e)
            {
                ToolsPropertyVO.ErrorInfo = e.ToString();
                LogWirter.WebErrEvent();
                // No reader owns the connection when execution fails, so it is disposed here
                // before the rethrow.
                objDb.Dispose(DbConn);
                throw;
            }
            return dr;
        }

        /// <summary>
        /// 执行SQL数据库操作(sql语句)(仅返回DataReader查询结果以便其他模块使用)
        /// </summary>
        /// <param name="spProfile">数据库操作类属性VO</param>
        /// <returns>返回SQL语句执行后的结果集</returns>
        public SqlDataReader QueryDataAndBinding(ref DataActionProfile spProfile)
        {
            SqlDataReader sdr;
            DataBase objDb = new DataBase();
            SqlConnection conn = objDb.ReturnConn();
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = "GetRecordFromPage";//存储过程

                cmd.CommandType = CommandType.StoredProcedure;
                // A page size from the URL replaces the configured one only when the size selector
                // is visible and the URL value is above -1.
                spProfile.PAGE_LIST_DATA_SIZE = spProfile.CHANGE_PAGE_LIST_SIZE_VISIBLE && spProfile.PAGE_LIST_URL_DATA > -1 ? spProfile.PAGE_LIST_URL_DATA : spProfile.PAGE_LIST_DATA_SIZE;
                //获取总记录数
                SqlDataReader sdrt = objDb.RunProcGetReader("Select count(*) as allinfo from " +
                                                            spProfile.TABLE_NAME + " where 1=1 " + spProfile.LIST_DATA_WHERE_INFO);
                while (sdrt.Read())
                {
                    spProfile.TOTAL_DATA_SIZE = long.Parse(sdrt[0].ToString());
                }
                // Total rows and total pages are written back into the profile, so the caller can
                // build its pager from them.
                spProfile.TOTAL_PAGE_SIZE = spProfile.TOTAL_DATA_SIZE / spProfile.PAGE_LIST_DATA_SIZE;
                if ((spProfile.TOTAL_DATA_SIZE % spProfile.PAGE_LIST_DATA_SIZE) > 0)
                    spProfile.TOTAL_PAGE_SIZE++;
                sdrt.Close();
                // Three clamps keep the page between 1 and the page total. At 45 rows and 10 per
                // page (5 pages), page 9 starts at 80 and resets to 1, and page 0 is lifted to 1.
                // With an empty table any page ends at 1: the page total of 0 first lowers it to
                // 0, and the last check lifts it back to 1.
                if ((spProfile.CURRENT_PAGE_NUMBER - 1) * spProfile.PAGE_LIST_DATA_SIZE > spProfile.TOTAL_DATA_SIZE)
                    spProfile.CURRENT_PAGE_NUMBER = 1;

                spProfile.CURRENT_PAGE_NUMBER = spProfile.CURRENT_PAGE_NUMBER > spProfile.TOTAL_PAGE_SIZE ? spProfile.TOTAL_PAGE_SIZE : spProfile.CURRENT_PAGE_NUMBER;
                spProfile.CURRENT_PAGE_NUMBER = spProfile.CURRENT_PAGE_NUMBER < 1 ? 1 : spProfile.CURRENT_PAGE_NUMBER;

                cmd.Parameters.AddWithValue("@tblName", spProfile.TABLE_NAME);
                if (spProfile.ORDER_BY_COLUMN == "")
                {
                    cmd.Parameters.AddWithValue("@fldName", spProfile.PRIMARY_KEY_NAME);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@fldName", spProfile.ORDER_BY_COLUMN);
                }
                cmd.Parameters.AddWithValue("@PageSize", spProfile.PAGE_LIST_DATA_SIZE);
                cmd.Parameters.AddWithValue("@PageIndex", spProfile.CURRENT_PAGE_NUMBER);
                // Sort direction follows the same rule as page size: a URL value above -1 wins
                // only when the order selector is visible.
                cmd.Parameters.AddWithValue("@OrderType", spProfile.ORDER_BY_VISIBLE && spProfile.ORDER_BY_URL_DATA > -1 ? spProfile.ORDER_BY_URL_DATA : spProfile.DATA_ORDER_BY_DESC_OR_ASC);
                cmd.Parameters.AddWithValue("@strWhere", " 1=1 " + spProfile.LIST_DATA_WHERE_INFO);
                StringBuilder sb = new StringBuilder();
                int i = 0;
                foreach (string strChColumn in spProfile.LIST_COLUMNS)
                {
                    string isEnd = "";
                    if (i < spProfile.LIST_COLUMNS.Count - 1)
                        isEnd = ",";
                    sb.Append(strChColumn + isEnd);
                    i++;
                }
                cmd.Parameters.AddWithValue("@rowName", sb.ToString());

                sdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);//执行SQL查询
                return sdr;

            }
            catch (Exception e)
            {
                ToolsPropertyVO.ErrorInfo = e.ToString();
                LogWirter.WebErrEvent();
                objDb.Dispose(conn);
                throw;
            }


        }


        /// <summary>
        /// 向数据库插入数据
        /// </summary>
        /// <param name="sProfile"></param>
        public void InsertData(ref SQLProfile sProfile)
        {
            StringBuilder strColumn = new StringBuilder();
            StringBuilder strValue = new StringBuilder();

            DataBase objDb = new DataBase();
            SqlConnection conn = objDb.ReturnConn();
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;

                int i = 0;
                // Each key serves as both column name and parameter name, so keys title and hits
                // give Insert into T(title,hits) values(@title,@hits), with each value sent as a
                // string parameter.
                foreach (KeyValuePair<string, string> item in sProfile.COLUMNS_AND_VALUE)
                {
                    string isEnd = "";
                    if (i < sProfile.COLUMNS_AND_VALUE.Count-1)
                        isEnd = ",";
                    strColumn.Append(item.Key + isEnd);
                    strValue.Append("@" + item.Key + isEnd);
                    cmd.Parameters.AddWithValue("@" + item.Key, item.Value);
                    i++;
                }
                cmd.CommandText = "Insert into " + sProfile.TABLE_NAME + "(" + strColumn + ") values(" + strValue + ")";

                cmd.ExecuteNonQuery();
                // The connection is disposed here on success and in the catch on failure.
                objDb.Dispose(conn);
            }
            catch (Exception e)
            {
                ToolsPropertyVO.ErrorInfo = e.ToString();
                LogWirter.WebErrEvent();
                objDb.Dispose(conn);
                throw;
            }
        }

        /// <summary>
        /// 删除数据库记录
        /// </summary>
        /// <param name="sProfile"></param>
        public void DelData(ref SQLProfile sProfile)
        {
            DataBase objDb = new DataBase();
            SqlConnection conn = objDb.ReturnConn();
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                // The filter forms the whole condition after where, with no 1=1 prefix, so it must
                // be a complete condition such as id=5.
                cmd.CommandText = "Delete " + sProfile.TABLE_NAME + " where " + sProfile.SQL_WHERE_FILTER;

                cmd.ExecuteNonQuery();
                objDb.Dispose(conn);
            }
            catch (SqlException e)
            {
                ToolsPropertyVO.ErrorInfo = e.ToString();
                LogWirter.WebErrEvent();
                objDb.Dispose(conn);
                throw;
            }
        }

        /// <summary>
        /// 数据库更新操作
        /// </summary>
        /// <param name="sProfile"></param>
        public void UpData(ref SQLProfile sProfile)
        {
            StringBuilder setValue = new StringBuilder();

            DataBase objDb = new DataBase();
            SqlConnection conn = objDb.ReturnConn();
            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                int i = 0;
                foreach (KeyValuePair<string, string> item in sProfile.COLUMNS_AND_VALUE)
                {
                    string isEnd = "";
                    if (i < sProfile.COLUMNS_AND_VALUE.Count - 1)
                        isEnd = ",";
                    // For keys title and hits with filter id=5 the text becomes update T set
                    // title=@title,hits=@hits where id=5.
                    setValue.Append(item.Key + "=@" + item.Key + isEnd);
                    cmd.Parameters.AddWithValue("@" + item.Key, item.Value);
                    i++;
                }
                setValue.Append(" where " + sProfile.SQL_WHERE_FILTER);


                cmd.CommandText = "update " + sProfile.TABLE_NAME + " set " + setValue;

                cmd.ExecuteNonQuery();
                objDb.Dispose(conn);
            }
            catch (SqlException e)
            {
                ToolsPropertyVO.ErrorInfo = e.ToString();
                LogWirter.WebErrEvent();
                objDb.Dispose(conn);
                throw;
            }
        }

        public string UpDataProc(ref SQLProfile sProfile)
        {

            try
            {
                DataBase objDb = new DataBase();
                SqlCommand cmd = new SqlCommand();
                SqlConnection conn = objDb.ReturnConn();
                cmd.Connection = conn;
                cmd.CommandText = sProfile.TABLE_NAME;
                cmd.CommandType = CommandType.StoredProcedure;
                // A null dictionary runs the procedure with no arguments.
                if (sProfile.COLUMNS_AND_VALUE != null)
                foreach (KeyValuePair<string, string> item in sProfile.COLUMNS_AND_VALUE)
                {
                    cmd.Parameters.AddWithValue("@" + item.Key, item.Value);
                }
                cmd.ExecuteNonQuery();
                objDb.Dispose(conn);
            }
            catch (SqlException e)
            {
                ToolsPropertyVO.ErrorInfo = e.ToString();
                throw;
            }
            return "<center>数据更新成功!</center>";
        } 
    }
}
