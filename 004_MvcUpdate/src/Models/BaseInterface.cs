/*
 * Runs SQL Server stored procedures and ad-hoc queries for the models. Connect opens a connection
 * from the connection string whose name is held in appSetting DB. Each of the three procedure
 * helpers opens its own connection through Connect, adds the caller's parameters, runs the
 * procedure and closes the connection. When no connection opens, ExecuteWithReturn gives -1 and
 * the Execute overloads give false. Exceptions raised by the procedure itself are not caught here
 * and reach the caller. ExecuteSQL_Accdb instead runs plain SQL text on the connection string
 * named WebTrade_ACCDB.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace MvcUpdate.Models
{
    /// <summary>
    /// 数据库操作的基类: 存储过程 (appSetting "DB" 指定的连接串) 与拼音库 (连接串 WebTrade_ACCDB)
    /// </summary>
    public class BaseInterface
    {
        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="paramList">参数数组(带返回参数)</param>
        /// <param name="strProcedure">存储过程名称</param>
        /// <returns>执行结果</returns>
        public static int ExecuteWithReturn(string strProcedure, SqlParameter[] paramList)
        {

            SqlConnection conn;
            if (Connect(out conn))
            {
                SqlCommand cmd = new SqlCommand(strProcedure, conn);
                cmd.CommandType = CommandType.StoredProcedure;
                // A null array runs the procedure with no arguments. The same SqlParameter objects
                // cannot be passed to a second call, because ADO.NET rejects a parameter that
                // already belongs to another command's collection.
                if (paramList != null)
                {
                    foreach (SqlParameter parm in paramList)
                    {
                        cmd.Parameters.Add(parm);
                    }
                }
                // The ReturnValue direction makes this parameter receive the procedure's RETURN
                // status after ExecuteNonQuery, so it is added last and read only after execution.
                SqlParameter paramReturn = new SqlParameter("RETURN", SqlDbType.Int);
                paramReturn.Direction = ParameterDirection.ReturnValue;                
                cmd.Parameters.Add(paramReturn);
                cmd.ExecuteNonQuery();
                // A procedure with no explicit RETURN gives SQL Server's default status of 0.
                int nRet = (int)paramReturn.Value;
                conn.Close();
                return nRet;
            }
            else
            {
                return -1;
            }
        }

        

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="paramList">参数数组(不带返回参数)</param>
        /// <param name="strProcedure">存储过程名称</param>
        /// <returns>执行结果</returns>
        public static bool Execute(string strProcedure, SqlParameter[] paramList)
        {

            SqlConnection conn;
            if (Connect(out conn))
            {
                SqlCommand cmd = new SqlCommand(strProcedure, conn);
                cmd.CommandType = CommandType.StoredProcedure;
                if (paramList != null)
                {
                    foreach (SqlParameter parm in paramList)
                    {
                        cmd.Parameters.Add(parm);
                    }
                }
                // The affected-row count is discarded, so true only means that the call finished
                // without an exception.
                cmd.ExecuteNonQuery();                
                conn.Close();
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="strProcedure">存储过程名称</param>
        /// <param name="ds">返回数据集</param>
        /// <param name="paramList">参数数组</param>
        /// <returns></returns>
        public static bool Execute(string strProcedure, out DataSet ds, SqlParameter[] paramList)
        {

            SqlConnection conn;
            if (Connect(out conn))
            {
                ds = new DataSet();
                SqlCommand cmd = new SqlCommand(strProcedure, conn);
                cmd.CommandType = CommandType.StoredProcedure;
                if (paramList != null)
                {
                    foreach (SqlParameter parm in paramList)
                    {
                        cmd.Parameters.Add(parm);
                    }
                }
                // Fill puts each result set of the procedure into its own table of ds, named
                // Table, Table1 and so on. The connection is already open, so it stays open until
                // the Close below.
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(ds);
                conn.Close();
                return true;
            }
            else
            {
                // On failure ds is null, so callers must check the return value before using it.
                ds = null;
                return false;
            }
        }

        public static string GetConnectionString()
        {
            try
            {
                // AppSetting DB holds the name of a connectionStrings entry rather than the string
                // itself. For example, DB="Main" reads ConnectionStrings["Main"]. An unknown name
                // makes the indexer return null, and the exception that follows is caught as an
                // empty string.
                if (ConfigurationManager.AppSettings["DB"] != null)
                {
                    string strConn = ConfigurationManager.AppSettings["DB"];
                    return System.Configuration.ConfigurationManager.ConnectionStrings[strConn].ConnectionString;
                }
                else
                    return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// An unknown name or a missing entry also yields an empty string rather than an exception.
        /// </summary>
        public static string GetConnectionString(string strDB)
        {
            try
            {
                return System.Configuration.ConfigurationManager.ConnectionStrings[strDB].ConnectionString;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 连接数据库
        /// </summary>
        /// <param name="conn">返回数据库对像 </param>
        /// <returns>连接结果</returns>
        public static bool Connect(out SqlConnection conn)
        {
            try
            {
                string strConn = GetConnectionString();
                // An empty string means the configuration is missing, so no connection is
                // attempted.
                if (strConn.Length > 0)
                {
                    conn = new SqlConnection(strConn);
                    // Open throws when the server cannot be reached. The catch below turns that
                    // into false with conn set to null.
                    conn.Open();
                    return conn.State == ConnectionState.Open;
                }
                else
                {
                    conn = null;
                    return false;
                }
            }
            catch
            {
                conn = null;
                return false;
            }
        }

        /// <summary>
        /// 在拼音库上执行查询. 该库原为 Access (OleDb), 这里与其它库一样经 SQL Server 的客户端访问.
        /// </summary>
        public static bool ExecuteSQL_Accdb(string strSQL, out DataSet ds)
        {
            // An empty string means the WebTrade_ACCDB entry is missing, so the method returns
            // false with ds still null.
            string strConn = GetConnectionString("WebTrade_ACCDB");
            ds = null;
            if (strConn.Length == 0)
                return false;
            try
            {
                using (SqlConnection conn = new SqlConnection(strConn))
                {
                    ds = new DataSet();
                    // The connection is left closed, so Fill opens it and closes it again, and the
                    // using block disposes it.
                    new SqlDataAdapter(strSQL, conn).Fill(ds);
                    return true;
                }
            }
            catch (SqlException)
            {
                // Only SqlException is caught here, and ds is reset so that a partly filled
                // DataSet is never returned. Other exceptions reach the caller.
                ds = null;
                return false;
            }
        }
    }
}
