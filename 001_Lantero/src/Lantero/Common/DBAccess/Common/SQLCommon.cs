/*
 * Runs SQL Server commands described by an SQLVO. It covers paged listing through the
 * GetRecordFromPage stored procedure bound to a Repeater, a plain select returned as an open
 * reader, and insert, update, delete and procedure calls built from ListItem name/value pairs.
 * Each method takes a connection from DataBase.ReturnConn and builds a SqlCommand on it; every
 * method except GetData hands the connection back through obj.Dispose after the command runs.
 * Table names, column lists and SQLWhere are spliced into the SQL text, while ListItem values
 * travel as parameters. The Ajax query, insert, delete, update and procedure methods write a
 * centered failure notice to the response before rethrowing.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Collections;
using System.Web;
using Lantero.Common.DBAccess.DB;
using Lantero.Common.DBAccess.VO;
using System.Text;


namespace Lantero.Common.DBAccess.Common
{
    public class SQLCommon
    {
        public SQLCommon()
        {

        }

        /// <summary>
        /// 返回总记录数和记录页数
        /// </summary>
        /// <param name="rtp">Repeater对象</param>
        /// <param name="svo">SQLVO 对象</param>
        /// <returns>ArrayList</returns>
        public ArrayList QueryData(Repeater rtp,SQLVO svo)
        {
            // Returns [totalCount, pageCount] as boxed longs; filling the repeater is a side
            // effect.
            ArrayList al=new ArrayList();
            try
            {
                DataBase obj=new DataBase();
                SqlCommand command=new SqlCommand();
                SqlConnection objConn=obj.ReturnConn();
                
                command.Connection=objConn;
                command.CommandText="GetRecordFromPage";
                command.CommandType=System.Data.CommandType.StoredProcedure;
                long totalCount=0;
                long pageCount=0;
                long PageSize = svo.PageSize;//每页个数
                // Counts rows matching the same filter as the page query. SQLWhere follows "where
                // 1=1 ", so it should be empty or begin with a connective such as " and status=1".
                SqlDataReader _reader=obj.RunProcGetReader("Select count("+svo.ROWID +") as allinfo from " + svo.TableName +" where 1=1 "+svo.SQLWhere);
                while(_reader.Read())
                {
                    totalCount=long.Parse(_reader[0].ToString());
                }

                // Ceiling division: 45 rows at PageSize 20 gives 45/20 = 2, and the remainder of 5
                // raises it to 3. PageSize must be nonzero, because zero throws
                // DivideByZeroException here.
                pageCount= totalCount/PageSize;
                
                
                if((totalCount%PageSize)>0)
                {
                    pageCount++;
                }

                _reader.Close();

                al.Add(totalCount);//总记录数
                al.Add(pageCount);//记录页数
                

                //判断当前是否是页最小值.
                if((svo.PageIndex - 1) * PageSize > totalCount)
                {
                    // A page starting beyond the row count falls back to page 1, and the change is
                    // written into the caller's svo. With 45 rows and PageSize 20, page 4 starts
                    // at offset 60 > 45 and is reset, while page 3 (offset 40) is kept.
                    svo.PageIndex=1;
                }

                command.Parameters.AddWithValue("@tblName",svo.TableName);
                // An empty OrderColname sorts by ROWID; any other value, including null, is passed
                // on unchanged.
                if(svo.OrderColname=="")
                {
                    command.Parameters.AddWithValue("@fldName",svo.ROWID);
                }
                else
                {
                    command.Parameters.AddWithValue("@fldName",svo.OrderColname);
                }
                command.Parameters.AddWithValue("@PageSize",PageSize);
                command.Parameters.AddWithValue("@PageIndex",svo.PageIndex);
                command.Parameters.AddWithValue("@OrderType",svo.OrderBy);//0 is Asc;else is desc
                // The procedure gets the same "1=1" plus SQLWhere condition as the count query, so
                // the count and the pages describe the same rows.
                command.Parameters.AddWithValue("@strWhere"," 1=1 " + svo.SQLWhere);

                StringBuilder _sb=new StringBuilder();
                // Joins the trimmed column names with commas and no trailing comma, so ["id ", "
                // name"] becomes "id,name".
                for(int i=0;i<svo.Colname.Count;i++)
                {
                    string Joinstr="";
                    if(i<svo.Colname.Count-1)
                    {
                        Joinstr=",";
                    }
                    _sb.Append(svo.Colname[i].ToString().Trim()+Joinstr);
                }
                command.Parameters.AddWithValue("@rowName",_sb.ToString());

                SqlDataReader _sdr=command.ExecuteReader();
                // DataBind consumes the reader at once, which is why the reader can be closed and
                // the connection released right afterwards.
                rtp.DataSource=_sdr;
                rtp.DataBind();
                _sdr.Close();
                obj.Dispose(objConn);
            }
            catch(Exception)
            {
                throw;
            }
            return al;
        }


        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="svo">SQLVO 对象</param>
        /// <returns>SqlDataReader</returns>
        public SqlDataReader GetData(SQLVO svo)
        {
            SqlDataReader _sdr;
            try
            {
                DataBase obj=new DataBase();
                SqlCommand command=new SqlCommand();
                SqlConnection objConn=obj.ReturnConn();
                
                command.Connection=objConn;
                
                StringBuilder _sb=new StringBuilder();
                for(int i=0;i<svo.Colname.Count;i++)
                {
                    string Joinstr="";
                    if(i<svo.Colname.Count-1)
                    {
                        Joinstr=",";
                    }
                    _sb.Append(svo.Colname[i].ToString().Trim()+Joinstr);
                }

                // Columns are joined as in QueryData. SQLWhere follows "where 1=1 ", so it should
                // be empty or begin with a connective.
                command.CommandText="Select "+_sb.ToString() + " from " + svo.TableName +" where 1=1 "+svo.SQLWhere;

                // A null OrderColname adds no ORDER BY clause, while an empty one orders by ROWID.
                if(svo.OrderColname!=null)
                {
                    command.CommandText=command.CommandText+ " order by " + (svo.OrderColname=="" ? svo.ROWID : svo.OrderColname);
                }
                // Only an OrderBy of exactly 1 appends Desc; 0 or any other value keeps the
                // default ascending order.
                if(svo.OrderBy==1)
                {
                    command.CommandText=command.CommandText+" Desc";
                }
                // CloseConnection ties the connection to the returned reader. The caller must
                // close the reader to release the connection, since this method does not hand it
                // back.
                _sdr=command.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
            }
            catch(Exception)
            {
                throw;
            }
            return _sdr;
        }


        /// <summary>
        /// AJAX 查询
        /// </summary>
        /// <param name="rtp">Repeater对象</param>
        /// <param name="svo">SQLVO 对象</param>
        /// <returns>ArraList对象</returns>
        public ArrayList QueryDataAjax(Repeater rtp,SQLVO svo)
        {
            // Performs the same count, page reset and procedure call as QueryData and returns
            // [totalCount, pageCount]. It differs in adding parameters with Parameters.Add and in
            // catching only SqlException, for which it writes a failure notice before rethrowing.
            ArrayList al=new ArrayList();
            try
            {
                DataBase obj=new DataBase();
                SqlCommand command=new SqlCommand();
                SqlConnection objConn=obj.ReturnConn();
                
                command.Connection=objConn;
                command.CommandText="GetRecordFromPage";
                command.CommandType=System.Data.CommandType.StoredProcedure;
                long totalCount=0;
                long pageCount=0;
                long PageSize = svo.PageSize;//每页个数
                SqlDataReader _reader=obj.RunProcGetReader("Select count("+svo.ROWID +") as allinfo from " + svo.TableName +" where 1=1 "+svo.SQLWhere);
                while(_reader.Read())
                {
                    totalCount=long.Parse(_reader[0].ToString());
                }

                pageCount= totalCount/PageSize;
                
                
                if((totalCount%PageSize)>0)
                {
                    pageCount++;
                }

                _reader.Close();

                al.Add(totalCount);//总记录数
                al.Add(pageCount);//记录页数
                

                //判断当前是否是页最小值.
                if((svo.PageIndex - 1) * PageSize > totalCount)
                {
                    svo.PageIndex=1;
                }

                command.Parameters.Add("@tblName",svo.TableName);
                if(svo.OrderColname=="")
                {
                    command.Parameters.Add("@fldName",svo.ROWID);
                }
                else
                {
                    command.Parameters.Add("@fldName",svo.OrderColname);
                }
                command.Parameters.Add("@PageSize",PageSize);
                command.Parameters.Add("@PageIndex",svo.PageIndex);
                command.Parameters.Add("@OrderType",svo.OrderBy);//0 is Asc;else is desc
                command.Parameters.Add("@strWhere"," 1=1 " + svo.SQLWhere);

                StringBuilder _sb=new StringBuilder();
                for(int i=0;i<svo.Colname.Count;i++)
                {
                    string Joinstr="";
                    if(i<svo.Colname.Count-1)
                    {
                        Joinstr=",";
                    }
                    _sb.Append(svo.Colname[i].ToString().Trim()+Joinstr);
                }
                command.Parameters.Add("@rowName",_sb.ToString());

                SqlDataReader _sdr=command.ExecuteReader();
                rtp.DataSource=_sdr;
                rtp.DataBind();
                _sdr.Close();
                obj.Dispose(objConn);
            }
            catch(SqlException)
            {
                HttpContext.Current.Response.Write("<center>数据查询失败!</center>");
                throw;
            }
            return al;
        }


        /// <summary>
        /// 插入记录
        /// </summary>
        /// <param name="al">ArrayList对象</param>
        /// <param name="TableName">表名</param>
        public void InsertData(ArrayList al,string TableName)
        {
            StringBuilder _sbColumn=new StringBuilder();
            StringBuilder _sbValue=new StringBuilder();
            try
            {
                DataBase obj=new DataBase();
                SqlCommand command=new SqlCommand();
                SqlConnection objConn=obj.ReturnConn();
                command.Connection=objConn;
                // Each ListItem supplies a column name in Text and its value in Value. The items
                // (name, "Tom") and (age, "3") give "insert into T(name,age) values(@name,@age)",
                // with the values passed as parameters.
                for(int i=0;i<al.Count;i++)
                {
                    string Joinstr="";
                    if(i<al.Count-1)
                    {
                        Joinstr=",";
                    }
                    ListItem _litem=(ListItem)al[i];
                    _sbColumn.Append(_litem.Text+Joinstr);
                    _sbValue.Append("@"+_litem.Text+Joinstr);
                    command.Parameters.Add(_litem.Text,_litem.Value);
                }
                command.CommandText="insert into "+TableName+"("+_sbColumn.ToString()+") values("+_sbValue.ToString()+")";
                command.ExecuteNonQuery();
                obj.Dispose(objConn);
                // The success notice is written only after the insert has run and the connection
                // has been handed back; an exception writes the failure notice and rethrows
                // instead.
                HttpContext.Current.Response.Write("<center>数据添加成功!</center>");
            }
            catch(Exception)
            {
                HttpContext.Current.Response.Write("<center>数据添加失败!</center>");
                throw;
            }

        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="svo">SQLVO对象</param>
        public void DelDate(SQLVO svo)
        {
            try
            {
                DataBase obj=new DataBase();
                SqlCommand command=new SqlCommand();
                SqlConnection objConn=obj.ReturnConn();
                command.Connection=objConn;
                // Here SQLWhere is the whole condition, with no "1=1" prefix. It must be non-empty
                // and must not start with a connective: "id=5" gives "Delete T where id=5".
                command.CommandText="Delete "+svo.TableName+" where "+ svo.SQLWhere;
                command.ExecuteNonQuery();
                obj.Dispose(objConn);
            }
            catch(Exception)
            {
                HttpContext.Current.Response.Write("<center>数据删除失败!</center>");
                throw;
            }
        }
        /// <summary>
        /// 更新记录
        /// </summary>
        /// <param name="svo">SQLVO对象</param>
        /// <returns>string </returns>
        public string UpData(SQLVO svo)
        {
            StringBuilder _sbColumn=new StringBuilder();
            try
            {
                DataBase obj=new DataBase();
                SqlCommand command=new SqlCommand();
                SqlConnection objConn=obj.ReturnConn();
                command.Connection=objConn;
                // In this method Colname holds ListItem pairs rather than the plain column names
                // the select methods read. Each pair becomes "col=@col", so (name, "Tom") gives
                // "name=@name".
                for(int i=0;i<svo.Colname.Count;i++)
                {
                    string Joinstr="";
                    if(i<svo.Colname.Count-1)
                    {
                        Joinstr=",";
                    }
                    ListItem _litem=(ListItem)svo.Colname[i];
                    _sbColumn.Append(_litem.Text+"=@"+_litem.Text+Joinstr);
                    command.Parameters.Add(_litem.Text,_litem.Value);
                }
                // The row is located by ROWID, with ROWIDValue passed as a parameter. SQLWhere is
                // appended after that condition, so it should be empty or begin with a connective,
                // as in "update T set name=@name where id=@id and shop=2".
                _sbColumn.Append(" where "+svo.ROWID+"=@"+svo.ROWID);
                command.Parameters.Add(svo.ROWID,svo.ROWIDValue);
                command.CommandText="update "+svo.TableName+" set "+_sbColumn.ToString()+svo.SQLWhere;
                command.ExecuteNonQuery();
                obj.Dispose(objConn);
            }
            catch(Exception)
            {
                HttpContext.Current.Response.Write("<center>数据更新失败!</center>");
                throw;
            }
            // Success is returned to the caller as HTML text, while a failure writes its notice to
            // the response directly.
            return "<center>数据更新成功!</center>";
        }
        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="svo">SQLVO对象</param>
        /// <returns>string </returns>
        public string UpDataProc(SQLVO svo)
        {
            try
            {
                DataBase obj=new DataBase();
                SqlCommand command=new SqlCommand();
                SqlConnection objConn=obj.ReturnConn();
                command.Connection=objConn;
                // TableName carries the stored procedure name here. Each ListItem in Colname
                // becomes a parameter named "@" plus its Text, and a null Colname runs the
                // procedure with no parameters.
                command.CommandText=svo.TableName;
                command.CommandType=System.Data.CommandType.StoredProcedure;
                if(svo.Colname!=null)
                {
                    for(int i=0;i<svo.Colname.Count;i++)
                    {
                        ListItem _litem=(ListItem)svo.Colname[i];
                        command.Parameters.Add("@"+_litem.Text,_litem.Value);
                    }
                }
                command.ExecuteNonQuery();
                obj.Dispose(objConn);
            }
            catch(Exception)
            {
                HttpContext.Current.Response.Write("<center>数据更新失败!</center>");
                throw;
            }
             return "<center>数据更新成功!</center>";
        }

    }
}
