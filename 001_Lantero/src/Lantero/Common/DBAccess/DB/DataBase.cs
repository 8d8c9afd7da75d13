/*
 * Wraps SQL Server access around a connection string read from appSettings, decoding it with
 * SetStr.GetEndStr when configured to. Most methods open their own SqlConnection, run text SQL or
 * a stored procedure, and close the connection through Dispose before returning a string, bool or
 * filled DataSet. Methods that hand back a reader, command or adapter leave the connection open. A
 * reader opened with CommandBehavior.CloseConnection closes it when the reader is closed;
 * otherwise the caller must close the command's or adapter's connection. Several methods rethrow
 * errors wrapped in an Exception whose message is the SQL text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Security.Cryptography;
using System.Data.OleDb;
using System.Configuration.Assemblies;
using Lantero.Common.FilterString;

namespace Lantero.Common.DBAccess.DB
{
    public class DataBase
    {
        /// <summary>
        /// Connection string used by every method; set only in a constructor and not changed
        /// afterwards.
        /// </summary>
        private string ConnStr;
        /// <summary>
        /// Used here only to decode a stored connection string.
        /// </summary>
        private SetStr GetStr = new SetStr();

        public DataBase()
        {
            // A value of exactly "1" after trimming means the stored ConnectionString is encoded
            // and goes through GetEndStr; any other value is used verbatim. If either setting is
            // absent, the indexer returns null and ToString throws NullReferenceException.
            if (ConfigurationManager.AppSettings["ConnectionStringType"].ToString().Trim().Equals("1"))
            {
                ConnStr = GetStr.GetEndStr(ConfigurationManager.AppSettings["ConnectionString"].ToString());
            }
            else
            {
                ConnStr = ConfigurationManager.AppSettings["ConnectionString"].ToString();
            }
        }

        /// <summary>
        /// 传入参数指定连接字符串的配置名
        /// </summary>
        /// <param name="Str"></param>
        public DataBase(string Str)
        {
            try
            {
                // Unlike the parameterless constructor, this always decodes the named setting, so
                // it must hold a SetStr-encoded string.
                ConnStr = GetStr.GetEndStr(ConfigurationManager.AppSettings[Str].ToString());
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        //------获得连接-------
        public SqlConnection ReturnConn()
        {
            // Returns an already opened connection that the caller owns and must release, for
            // example with Dispose(Conn).
            SqlConnection Conn = new SqlConnection(ConnStr);
            Conn.Open();
            return Conn;
        }

        //------解除连接-------
        public void Dispose(SqlConnection Conn)
        {

            // A null connection is skipped, but GC.Collect still runs on every call.
            if (Conn != null)
            {
                Conn.Close();
                Conn.Dispose();
            }
            GC.Collect();
        }

        //====执行存储过程,不返回====
        public void RunProc(string SQL)
        {
            SqlConnection Conn = new SqlConnection(ConnStr);
            Conn.Open();
            SqlCommand Cmd = CreateCmd(SQL, Conn);
            try
            {
                // The command keeps the default CommandType.Text, so SQL is sent as a text batch.
                Cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Dispose(Conn);
                // The connection is closed before rethrowing; the new exception's message is the
                // SQL text and the provider error is its InnerException.
                throw new Exception(SQL, e);
            }
            Dispose(Conn);
        }

        //====查询存储过程,不返回连接====
        public SqlDataReader RunProcGetReader(string SQL)
        {
            SqlConnection Conn = new SqlConnection(ConnStr);
            Conn.Open();
            SqlCommand Cmd = CreateCmd(SQL, Conn);
            try
            {
                // CloseConnection ties the connection to the reader: the caller must close the
                // reader, which also closes the connection.
                return Cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (Exception e)
            {
                Dispose(Conn);
                throw new Exception(SQL, e);
            }
        }

        //====创建Cmd SQL语句====
        public SqlCommand CreateCmd(string SQL, SqlConnection Conn)
        {
            // Binds to the caller's connection, which stays the caller's to open and close.
            SqlCommand Cmd = new SqlCommand(SQL, Conn);
            return Cmd;
        }

        //====创建Cmd SQL语句====
        public SqlCommand CreateCmd(string SQL)
        {
            // Opens a fresh connection that only the returned command references; the caller must
            // close Cmd.Connection.
            SqlConnection Conn = new SqlConnection(ConnStr);
            Conn.Open();
            SqlCommand Cmd = new SqlCommand(SQL, Conn);
            return Cmd;
        }



        //====创建da SQL语句====
        public SqlDataAdapter CreateDa(string SQL)
        {
            // Fill does not close a connection it finds already open, so this one stays open after
            // filling until the caller closes Da.SelectCommand.Connection.
            SqlConnection Conn = new SqlConnection(ConnStr);
            Conn.Open();
            SqlDataAdapter Da = new SqlDataAdapter(SQL, Conn);
            return Da;
        }

        // ====执行存储过程,返回DataSet====
        public DataSet RunProc(string SQL, DataSet Ds)
        {
            SqlConnection Conn = new SqlConnection(ConnStr);
            Conn.Open();
            SqlDataAdapter da = new SqlDataAdapter(SQL, Conn);
            try
            {
                // With no table name, Fill names the first result table "Table" and further result
                // sets "Table1", "Table2" and so on.
                da.Fill(Ds);
            }
            catch (Exception e)
            {
                throw e;
            }
            Dispose(Conn);
            return Ds;
        }

        // ====按指定表名执行存储过程,返回DataSet====

        public DataSet RunProc(string SQL, DataSet Ds, string tablename)
        {
            SqlConnection Conn = new SqlConnection(ConnStr);
            Conn.Open();
            SqlDataAdapter da = new SqlDataAdapter(SQL, Conn);
            try
            {
                // Rows go into the table named tablename, which Fill creates if the DataSet lacks
                // it and adds to if it exists.
                da.Fill(Ds, tablename);
            }
            catch (Exception e)
            {
                throw e;
            }
            Dispose(Conn);
            return Ds;
        }

        // ====按指定命名执行存储过程,返回DataSet====

        public DataSet RunProc(string SQL, DataSet Ds, int StartIndex, int PageSize, string tablename)
        {
            SqlConnection Conn = new SqlConnection(ConnStr);
            Conn.Open();
            SqlDataAdapter da = new SqlDataAdapter(SQL, Conn);
            try
            {
                // StartIndex is a zero-based record offset and PageSize the most rows kept:
                // StartIndex 20 with PageSize 10 keeps records 20 to 29. The skipped rows are
                // still read from the server.
                da.Fill(Ds, StartIndex, PageSize, tablename);
            }
            catch (Exception e)
            {
                throw e;
            }
            Dispose(Conn);
            return Ds;
        }

        //====检查数据是否存在====
        public bool ExistDate(string SQL)
        {
            SqlConnection Conn = new SqlConnection(ConnStr);
            Conn.Open();
            SqlCommand Cmd = CreateCmd(SQL, Conn);
            SqlDataReader Dr;
            Dr = Cmd.ExecuteReader();
            // Only the presence of a first row is checked, so a query returning one row of NULL
            // still yields true.
            if (Dr.Read())
            {
                Dispose(Conn);
                return true;
            }
            Dispose(Conn);
            return false;
        }

        #region 返回存储过程执行后第一行第一列的值
        /// <summary>
        /// 返回存储过程执行后第一行第一列的值
        /// </summary>
        /// <param name="SQL"></param>
        /// <returns></returns>
        public string ReturnValue(string SQL)
        {
            SqlConnection Conn = new SqlConnection(ConnStr);
            Conn.Open();
            SqlCommand Cmd = CreateCmd(SQL, Conn);
            string result;
            try
            {
                SqlDataReader Dr = Cmd.ExecuteReader();
                if (Dr.Read())
                {
                    // DBNull.ToString() is "", so a NULL value and an empty result both return "".
                    result = Dr[0].ToString();
                    Dr.Close();
                }
                else
                {
                    result = "";
                    Dr.Close();
                }
            }
            catch (Exception e)
            {
                Dispose(Conn);
                throw new Exception(SQL, e);
            }
            Dispose(Conn);
            return result;
        }
        #endregion

        #region 返回存储过程执行后第一行第defult列的值
        /// <summary>
        /// 返回存储过程执行后第一行第defult列的值
        /// </summary>
        /// <param name="SQL"></param>
        /// <returns></returns>
        public string ReturnValue(string SQL, int ColumnI)
        {
            SqlConnection Conn = new SqlConnection(ConnStr);
            Conn.Open();
            SqlCommand Cmd = CreateCmd(SQL, Conn);
            string result;
            SqlDataReader Dr;
            try
            {
                Dr = Cmd.ExecuteReader();
            }
            catch (Exception e)
            {
                Dispose(Conn);
                throw new Exception(SQL, e);
            }
            if (Dr.Read())
            {
                // ColumnI is a zero-based ordinal; a value outside the row's columns throws
                // IndexOutOfRangeException here, and unlike ExecuteReader failures it is not
                // wrapped with the SQL text.
                result = Dr[ColumnI].ToString();
            }
            else
            {
                result = "";
            }
            Dr.Close();
            Dispose(Conn);
            return result;
        }
        #endregion

        /// <summary>
        /// 创建Cmd procedures 
        /// </summary>
        /// <param name="procName"></param>
        /// <param name="prams"></param>
        /// <returns></returns>
        public SqlCommand CreateCmd(string procName, SqlParameter[] prams)
        {
            // Opens its own connection for a stored-procedure command; the caller must close
            // Cmd.Connection. Null array entries are skipped. An SqlParameter can belong to only
            // one command, so reusing the same array for a second command throws
            // ArgumentException.
            SqlConnection Conn = new SqlConnection(ConnStr);
            Conn.Open();
            SqlCommand Cmd = new SqlCommand(procName, Conn);
            Cmd.CommandType = CommandType.StoredProcedure;
            if (prams != null)
            {
                foreach (SqlParameter parameter in prams)
                {
                    if (parameter != null)
                        Cmd.Parameters.Add(parameter);
                }
            }
            return Cmd;
        }

        /// <summary>
        /// 创建Cmd  procedures
        /// </summary>
        /// <param name="procName"></param>
        /// <param name="prams"></param>
        /// <param name="Dr"></param>
        /// <returns></returns>
        private SqlCommand CreateCmd(string procName, SqlParameter[] prams, SqlDataReader Dr)
        {
            // Besides the caller's parameters, appends an int parameter named ReturnValue with
            // ReturnValue direction; the provider fills its value only after the reader on the
            // command is closed.
            SqlConnection Conn = new SqlConnection(ConnStr);
            Conn.Open();
            SqlCommand Cmd = new SqlCommand(procName, Conn);
            Cmd.CommandType = CommandType.StoredProcedure;
            if (prams != null)
            {
                foreach (SqlParameter parameter in prams)
                {
                    Cmd.Parameters.Add(parameter);
                }
            }

            // 创建一个返回值参数名为 ReturnValue,类型为int,长度为4,方向为返回值
            Cmd.Parameters.Add(new SqlParameter("ReturnValue", SqlDbType.Int, 4, ParameterDirection.ReturnValue, false, 0, 0, string.Empty, DataRowVersion.Default, null));

            return Cmd;
        }

        /// <summary>
        /// 执行存储过程，但没有返回值
        /// </summary>
        /// <param name="procName">存储过程名称</param>
        /// <param name="prams">这个存储过程的参数</param>
        public void RunProc(string procName, SqlParameter[] prams, ref SqlDataReader Dr)
        {
            SqlCommand Cmd = CreateCmd(procName, prams, Dr);
            // The reader comes back through Dr; closing it also closes the connection opened by
            // CreateCmd.
            Dr = Cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        /// <summary>
        /// 执行存储过程并返回一个值
        /// </summary>
        /// <param name="procName">存储过程名称</param>
        /// <param name="prams">这个存储过程的参数</param>
        /// <returns>返回第一行第一列的值</returns>
        public string RunProc(string procName, SqlParameter[] prams)
        {
            SqlDataReader Dr;
            SqlCommand Cmd = CreateCmd(procName, prams);
            // Closing the reader also closes the command's connection; "" covers both no rows and
            // a NULL first value.
            Dr = Cmd.ExecuteReader(CommandBehavior.CloseConnection);
            if (Dr.Read())
            {
                string result = Dr.GetValue(0).ToString();
                Dr.Close();
                return result;
            }
            else
            {
                Dr.Close();
                return "";
            }
        }

        #region 存储过程操作

        /// <summary>
        /// 执行存储过程,返回DataSet
        /// </summary>
        /// <param name="procName">存储过程名称</param>
        /// <param name="prams">这个存储过程的参数</param>
        /// <returns>返回数据集</returns>
        public DataSet RunProc(string procName, SqlParameter[] prams, DataSet Ds)
        {
            SqlCommand Cmd = CreateCmd(procName, prams);
            SqlDataAdapter da = new SqlDataAdapter(Cmd);
            try
            {
                da.Fill(Ds);
            }
            catch (Exception e)
            {
                throw e;
            }
            // The adapter finds CreateCmd's connection already open, so Fill leaves it open and it
            // is closed here through Cmd.Connection.
            Dispose(Cmd.Connection);
            return Ds;
        }

        #endregion
    }
}
