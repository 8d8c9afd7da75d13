/*
 * Runs an ASMX web service that passes update packages and database metadata between servers.
 * Update archives live under the site root. MakePacket and UploadPacket write a zip named after
 * the current day, UnPacket extracts it and RemovePacket deletes it, so these calls find the same
 * file only when they run on the same day. CreateLastDiffPair zips the changes between two dated
 * folders under the root. Most other methods wrap stored procedures through the imported Execute
 * and Connect helpers and turn the outcome into a bool and out parameters.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Configuration;
using static MvcUpdate.Models.BaseInterface;

namespace MvcUpdate
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class UpdateService : System.Web.Services.WebService
    {
        /// <summary>
        /// These numbers are sent as the ID of SYS_PARAMETER_GET. Members count up from enumZero =
        /// 0 to enumCodePath = 7, then enumDayStart is pinned to 9, so 8 has no member and
        /// enumIsCheckPhoneNum becomes 10.
        /// </summary>
        public enum enumSystemParameter
        {
            enumZero,
            enumProgramVersion,
            enumDataVersion,
            enumAttentionVersion,
            enumFunctionVersion,
            enumDataBaseVersion,
            enumTortoiseSVNCommand,
            enumCodePath,
            enumDayStart = 9,
            enumIsCheckPhoneNum
        }


        [WebMethod]
        public bool RegistryServer(string strServer)
        {
            try
            {
                // Any exception is turned into false, so the caller gets the same answer for a
                // database error as for a refused registration.
                return Execute("SYS_SERVER_ADD",
                       new SqlParameter[]
                        {
                            new SqlParameter("NAME", strServer)
                        });
            }
            catch
            {
                return false;
            }
        }

        public bool GetServerList(out DataSet ds)
        {
            try
            {
                // An empty NAME is passed. On any exception ds is set to null, so callers must
                // check the result before reading ds.
                return Execute("SYS_SERVER_GET", out ds,
                       new SqlParameter[]
                        {
                            new SqlParameter("NAME", "")
                        });
            }
            catch
            {
                ds = null;
                return false;
            }
        }

        /// <summary>
        /// Returns 0 with a zip file name on success, -1 when the diff had nothing to pack, -2 when
        /// no newer version exists, and -99 on an exception. strDiffZipFileName holds a file name
        /// or a message, depending on that code.
        /// </summary>
        [WebMethod]
        public int CreateLastDiffPair(DateTime dtClientMaxDate,out string strDiffZipFileName)
        {
            try
            {
                // Resolves the site root on disk and drops one trailing forward slash, so the zip
                // path below is joined with a single '/'.
                string strRoot = Server.MapPath("/");
                strRoot = strRoot.EndsWith("/") ? strRoot.Substring(0, strRoot.Length - 1) : strRoot;

                // Dated folders are compared as eight-digit yyyyMMdd strings. Because the width is
                // fixed, their string order matches date order, which the CompareTo test below
                // depends on.
                string strClientMaxDate = dtClientMaxDate.ToString("yyyyMMdd");

                MvcCom.DatePathCollection dpc = new MvcCom.DatePathCollection(strRoot);
                string strServerMaxDate = dpc.MaxPath;

                // When the client's date has no matching folder, the oldest folder is used
                // instead, so a client that is behind the collection gets a diff from the earliest
                // known version.
                if (!dpc.Exist(strClientMaxDate))
                    strClientMaxDate = dpc.MinPath;

                // A diff is built only when both names are non-empty and the newest server folder
                // is strictly later than the client's. An equal or older server folder leads to
                // -2.
                if ((strClientMaxDate.Length > 0) && (strServerMaxDate.Length > 0) && (strServerMaxDate.CompareTo(strClientMaxDate) > 0)
                    && dpc.Exist(strClientMaxDate))
                {
                    // The archive name is the start folder followed by the end folder. A repeat
                    // request for the same pair maps to the same file and reuses it below.
                    string strZipFileName = string.Format("{0}{1}.zip", strClientMaxDate, strServerMaxDate);

                    string strZipFilePath = string.Format("{0}/{1}", strRoot, strZipFileName);
                    System.IO.FileInfo fi = new System.IO.FileInfo(strZipFilePath);
                    // An archive already built for this pair is returned with 0 and is not
                    // rebuilt.
                    if (fi.Exists)
                    {
                        strDiffZipFileName = strZipFileName;
                        return 0;
                    }

                   

                    MvcCom.Backup b = new MvcCom.Backup(strRoot);
                    // The count from ZipFolderDiff decides the outcome. Above zero, the archive is
                    // reported with 0. Zero or less gives -1, after removing any file the attempt
                    // left behind.
                    int nRet = b.ZipFolderDiff(strZipFileName, strClientMaxDate, strServerMaxDate);
                    if (nRet > 0)
                    {
                        strDiffZipFileName = strZipFileName;
                        return 0;
                    }
                    else
                    {
                        // Refresh is needed because FileInfo still holds the state it read before
                        // the zip was attempted, when the file did not exist.
                        fi.Refresh();
                        if (fi.Exists)
                        {
                            fi.Delete();
                        }

                        strDiffZipFileName = "没有可用的增量文件！";
                        return -1;
                    }
                }
                else
                {
                    strDiffZipFileName = "没有可用于升级的版本！";
                    return -2;
                }
            }
            catch (Exception ex)
            {
                // The exception message goes into the out parameter, so callers must check for -99
                // before treating the string as a file name.
                strDiffZipFileName = ex.Message;
                return -99;
            }
        }

        [WebMethod]
        public bool GetLastUpdateDate(out DateTime dtUpdate,out string strFileName)
        {
            try
            {
                // Both values come back as stored procedure output parameters and are read only
                // after Execute returns true.
                SqlParameter parm1 = new SqlParameter("UPDATEDATE", SqlDbType.DateTime);
                parm1.Direction = ParameterDirection.Output;
                SqlParameter parm2 = new SqlParameter("FILENAME", SqlDbType.VarChar, 50);
                parm2.Direction = ParameterDirection.Output;
                if (Execute("SYS_DATE_GET2",
                        new SqlParameter[]
                        {
                            parm1,  //strDate                             
                            parm2   //strFileName
                        }))
                {
                    // If the procedure leaves either output as DBNull, these casts throw. The
                    // catch below then reports false with DateTime.MinValue and an empty name.
                    dtUpdate = (DateTime)parm1.Value;
                    strFileName = (string)parm2.Value;
                    return true;
                }
                else
                {
                    dtUpdate = DateTime.MinValue;
                    strFileName = string.Empty;
                    return false;
                }
            }
            catch
            {
                dtUpdate = DateTime.MinValue;
                strFileName = string.Empty;
                return false;
            }
        }

        public void UpdateLastUpdateDate(DateTime dtUpdate)
        {
            try
            {
                // Returns nothing: both the bool from Execute and any exception are dropped here,
                // as in UpdateLastUpdateFile below.
                Execute("SYS_DATE_SET",
                        new SqlParameter[]
                        {
                            new SqlParameter("UPDATEDATE",dtUpdate)
                        });
            }
            catch
            {

            }
        }

        public void UpdateLastUpdateFile(string strFileName)
        {
            try
            {
                Execute("SYS_DATE_SETFILENAME",
                        new SqlParameter[]
                        {
                            new SqlParameter("FILENAME",strFileName)
                        });
            }
            catch
            {

            }
        }

        [WebMethod]
        public void DownloadSQLFile(out string strData)
        {
            // Reads the whole script with the system's default ANSI code page, not UTF-8. A
            // missing file yields an empty string rather than an error.
            System.IO.FileInfo fi = new System.IO.FileInfo(Context.Server.MapPath("/Update/Update.sql"));
            if (fi.Exists)
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(fi.FullName, System.Text.Encoding.Default);
                strData = sr.ReadToEnd();
                sr.Close();
            }
            else
                strData = string.Empty;
        }

        [WebMethod]
        public int MakePacket(out string strZipFile)
        {
            // The zip is named for today as yyyyMMdd.zip. RemovePacket, UploadPacket and UnPacket
            // rebuild the same name from the current clock, so a packet made before midnight is
            // not found after it.
            string strPath = Context.Server.MapPath("/");
            strZipFile = string.Format("{0}.zip", DateTime.Now.ToString("yyyyMMdd"));
            MvcCom.Backup b = new MvcCom.Backup(strPath);
            // The count from Backup.Zip is passed back to the caller unchanged.
            int nRet = b.Zip(strZipFile);
            return nRet;
        }
        [WebMethod]
        public void RemovePacket()
        {
            string strPath = Context.Server.MapPath("/");
            // Here the name is joined to the full MapPath root, whereas MakePacket and UnPacket
            // pass only the file name to Backup.
            string strZipFile = string.Format("{0}{1}.zip", strPath, DateTime.Now.ToString("yyyyMMdd"));
            System.IO.FileInfo fi = new System.IO.FileInfo(strZipFile);
            if(fi.Exists)
            {
                fi.Delete();
            }
        }

        [WebMethod]
        public void UploadPacket(byte[] data,bool bAppend)
        {
            
            // An empty chunk writes nothing. Even when bAppend is false, it leaves any existing
            // zip for today untouched.
            if (data.Length > 0)
            {
                string strPath = Context.Server.MapPath("/");
                string strZipFile = string.Format("{0}.zip", DateTime.Now.ToString("yyyyMMdd"));
                System.IO.FileInfo fi = new System.IO.FileInfo(string.Format("{0}{1}", strPath, strZipFile));
                // With bAppend false the file is created or truncated; with true the data goes to
                // its end. A multi-part upload must send the first chunk with false and the rest
                // with true, in order, as UploadTest does.
                System.IO.FileStream fs = new System.IO.FileStream(fi.FullName, bAppend ? System.IO.FileMode.Append : System.IO.FileMode.Create);
                fs.Write(data, 0, data.Length);
                fs.Close();
            }
            
        }

        [WebMethod]
        public void UnPacket(bool bWithRemove)
        {
            string strPath = Context.Server.MapPath("/");
            string strZipFile = string.Format("{0}.zip", DateTime.Now.ToString("yyyyMMdd"));
            MvcCom.Backup b = new MvcCom.Backup(strPath);
            // Extraction runs before the optional delete. With bWithRemove true, the archive is
            // removed only after UnZip returns without throwing.
            b.UnZip(strZipFile);
            if (bWithRemove)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(string.Format("{0}{1}", strPath, strZipFile));
                if (fi.Exists)
                {
                    fi.Delete();
                }
            }
        }

        public bool RefreshTable()
        {
            return Execute("ASS_TABLE_APPEND",null);
        }

        public bool GetTableList(out DataSet ds)
        {
            return Execute("SYS_TABLELIST_GET", out ds, null);
        }

        public bool GetTablePageList(int nStart, int nLimit, out DataSet ds)
        {
            // START and LIMIT are passed to the procedure as given.
            return Execute("SYS_TABLELIST_GETPAGE", out ds,
                    new SqlParameter[]
                    {
                        new SqlParameter("START",nStart),
                        new SqlParameter("LIMIT",nLimit)
                    });
        }

        public bool GetTableInfo(int nTableId, out string strName, out string strName_C, out string strName_E)
        {
            // The three names come back as VarChar(50) outputs. On success they are cast to
            // string, and a DBNull output makes that cast throw to the caller, since there is no
            // catch here.
            SqlParameter parm1 = new SqlParameter("NAME", SqlDbType.VarChar, 50);
            parm1.Direction = ParameterDirection.Output;
            SqlParameter parm2 = new SqlParameter("NAME_C", SqlDbType.VarChar, 50);
            parm2.Direction = ParameterDirection.Output;
            SqlParameter parm3 = new SqlParameter("NAME_E", SqlDbType.VarChar, 50);
            parm3.Direction = ParameterDirection.Output;
            if (Execute("SYS_TABLELIST_GETNAME",
                        new SqlParameter[]
                        {
                            new SqlParameter("ID",nTableId),
                            parm1,  //strName
                            parm2,  //strName_C
                            parm3   //strName_E
                        }))
            {
                strName = (string)parm1.Value;
                strName_C = (string)parm2.Value;
                strName_E = (string)parm3.Value;
                return true;
            }
            else
            {
                strName = string.Empty;
                strName_C = string.Empty;
                strName_E = string.Empty;
                return false;
            }
        }

        public bool UpdateTableInfo(int nTableId, string strName_C, string strName_E, int nOprId)
        {
            // OPRID is both sent and read back. The value the procedure returns, not just
            // Execute's bool, decides success, and a negative value means failure.
            SqlParameter parm = new SqlParameter("OPRID", SqlDbType.Int);
            parm.Direction = ParameterDirection.InputOutput;
            parm.Value = nOprId.ToString();
            bool bRet = Execute("SYS_TABLE_UPDATEINFO",
                        new SqlParameter[]
                        {
                            new SqlParameter("ID",nTableId),
                            new SqlParameter("NAME_C",strName_C),
                            new SqlParameter("NAME_E",strName_E),
                            parm
                        });
            if (bRet)
            {
                // nOprId is a value parameter, so this assignment changes only the local copy;
                // callers see only the bool.
                nOprId = (int)parm.Value;
                if (nOprId < 0)
                    return false;
                else
                    return true;
            }
            else
                return bRet;
        }

        public bool DeleteTable(int nTableId)
        {
            bool bRet = Execute("SYS_TABLE_DELETE",
                        new SqlParameter[]
                        {
                            new SqlParameter("ID",nTableId)                            
                        });
            return bRet;
        }

        public bool GetFieldRangeDicList(out DataSet ds)
        {
            return Execute("DIC_FIELDRANGE_GETDIC", out ds, null);
        }

        public bool GetFieldList(int nTableId, out DataSet ds)
        {
            return Execute("SYS_FIELDLIST_GET", out ds,
                        new SqlParameter[]
                        {
                            new SqlParameter("ID",nTableId)
                        });
        }
        

        public bool UpdateFieldNameE(int nFieldId, string strName_E, int nRageId)
        {
            return Execute("SYS_FIELD_UPDATENAME_E",
                    new SqlParameter[]
                    {
                            new SqlParameter("ID",nFieldId),
                            new SqlParameter("NAME_E",strName_E),
                            new SqlParameter("RANGEID",nRageId)
                    });
        }

        public bool GetTableCode(int nTableId, out DataSet ds)
        {
            return Execute("SYS_TABLECODE_GET", out ds,
                        new SqlParameter[]
                        {
                            new SqlParameter("ID",nTableId)
                        });
        }

        public bool GetTableCodeEdit(int nTableId,string strFormat, out DataSet ds)
        {
            return Execute("SYS_FIELDLIST_GETEDIT", out ds,
                        new SqlParameter[]
                        {
                            new SqlParameter("ID",nTableId),
                            new SqlParameter("FORMAT",strFormat)
                        });
        }

        public bool WriteLog(int nOprId, int nUserId, string strMemo, int nRet)
        {
            // The client address and port come from the current request's server variables, so
            // this needs a live HTTP context.
            string strIP=Context.Request.ServerVariables["REMOTE_ADDR"];
            string strPort = Context.Request.ServerVariables["REMOTE_PORT"];
            
            // An empty port string is logged as 0.
            int nPort = strPort.Length > 0 ? int.Parse(strPort) : 0;

            return Execute("SYS_LOG_INSERT3",
                        new SqlParameter[]
                        {
                            new SqlParameter("OPRID",nOprId),
                            new SqlParameter("USERID",nUserId),
                            new SqlParameter("IP",strIP),
                            new SqlParameter("PORT",nPort),
                            new SqlParameter("MEMO",strMemo),
                            new SqlParameter("RET",nRet)
                        });
        }

        public bool GetUUNewsListTop5(out DataSet ds)
        {
            return Execute("UU_NEWS_GETTOP5", out ds, null);
        }

        public bool GetUUMenuList(out DataSet ds)
        {
            return Execute("UU_MENU_GETALL", out ds, null);
        }

        /// <summary>
        /// 根据系统参数编号获得系统参数
        /// </summary>
        /// <param name="enumId">参数编号</param>
        /// <param name="strValue">返回参数值</param>
        /// <returns></returns>
        [WebMethod]
        public bool GetSystemParameter(enumSystemParameter enumId,out string strValue)
        {
            SqlConnection conn;
            if (Connect(out conn))
            {
                try
                {
                    SqlCommand cmd = new SqlCommand("SYS_PARAMETER_GET", conn);
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The enum is sent as its int value; for example, enumCodePath goes as 7 and
                    // enumDayStart as 9.
                    cmd.Parameters.Add(new SqlParameter("ID", (int)enumId));
                    SqlParameter parmValue = new SqlParameter("VALUE", SqlDbType.VarChar, 250);
                    parmValue.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(parmValue);
                    SqlParameter parm = new SqlParameter("RET", SqlDbType.Int);
                    parm.Direction = ParameterDirection.Output;
                    cmd.Parameters.Add(parm);
                    // RET decides the result: 0 is success and anything else is false, while VALUE
                    // is returned in strValue either way. If VALUE is DBNull, the cast throws and
                    // strValue holds the exception message instead.
                    cmd.ExecuteNonQuery();
                    strValue = (string)parmValue.Value;
                    int nRet = (int)parm.Value;
                    conn.Close();
                    if (nRet == 0)
                        return true;
                    else
                        return false;
                }
                catch (Exception exp)
                {
                    // On any failure the connection is closed and the exception message is passed
                    // back in strValue.
                    conn.Close();
                    strValue = exp.Message;
                    return false;
                }
            }
            else
            {
                strValue = "";
                return false;
            }
        }

        /// <summary>
        /// 执行T-SQL语句
        /// </summary>
        /// <param name="strSQL">TSQL语句</param>
        /// <returns>执行结果</returns>
        public bool ExecuteSQL(string strSQL)
        {
            SqlConnection conn;
            if (Connect(out conn))
            {
                // The text runs as a plain command with no try block. Database errors reach the
                // caller, and the bool only reports whether Connect succeeded.
                SqlCommand cmd = new SqlCommand(strSQL, conn);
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
        /// 执行T-SQL语句
        /// </summary>
        /// <param name="strSQL">TSQL语句</param>
        /// <returns>执行结果</returns>
        public bool ExecuteScalar(string strSQL, out object obj,SqlParameter[] paramList)
        {
            SqlConnection conn;
            if (Connect(out conn))
            {
                SqlCommand cmd = new SqlCommand(strSQL, conn);
                // A null list sends the command with no parameters. obj receives the first column
                // of the first row, which ADO.NET returns as null when there are no rows.
                if (paramList != null)
                {
                    foreach (SqlParameter parm in paramList)
                    {
                        cmd.Parameters.Add(parm);
                    }
                }
                obj=cmd.ExecuteScalar();
                conn.Close();
                return true;
            }
            else
            {
                obj = null;
                return false;
            }
        }

        bool Execute60s(string strProcedure, SqlParameter[] paramList)
        {

            SqlConnection conn;
            if (Connect(out conn))
            {
                SqlCommand cmd = new SqlCommand(strProcedure, conn);
                cmd.CommandType = CommandType.StoredProcedure;
                // Allows the procedure up to 300 seconds, instead of SqlCommand's default of 30.
                cmd.CommandTimeout = 300;
                if (paramList != null)
                {
                    foreach (SqlParameter parm in paramList)
                    {
                        cmd.Parameters.Add(parm);
                    }
                }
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
        /// 测试（数据库）连接是否正常
        /// </summary>
        /// <param name="strError">返回异常信息</param>
        /// <returns>测试连接结果</returns>
        public bool ConnectTest(out string strError)
        {
            try
            {
                // An empty connection string is reported through strError, and no connection is
                // attempted.
                string strConn = GetConnectionString();
                if (strConn.Length > 0)
                {
                    using (SqlConnection conn = new SqlConnection(strConn))
                    {
                        conn.Open();
                        strError = string.Empty;
                        // The using block closes the connection after State is read, so a true
                        // result only shows that a connection could be opened.
                        return conn.State == ConnectionState.Open;
                    }
                }
                else
                {
                    strError = string.Format("数据库连接串缺失，连接串={0}！",strConn);
                    return false;
                }
            }
            catch (System.Data.SqlClient.SqlException sqlExp)
            {
                strError = sqlExp.Message;
                return false;
            }
            catch (Exception exp)
            {
                strError = exp.Message;
                return false;
            }
        }

        /// <summary>
        /// 测试（数据库）连接是否正常
        /// </summary>
        /// <param name="strDB">数据库名称</param>
        /// <param name="strError">返回异常信息</param>
        /// <returns>测试连接结果</returns>
        public bool ConnectTest(string strDB,out string strError)
        {
            try
            {
                // Works like the other overload, except that the connection string is built for
                // the named database.
                string strConn = GetConnectionString(strDB);
                if (strConn.Length > 0)
                {
                    using (SqlConnection conn = new SqlConnection(strConn))
                    {
                        conn.Open();
                        strError = string.Empty;
                        return conn.State == ConnectionState.Open;
                    }
                }
                else
                {
                    strError = "数据库连接串缺失！";
                    return false;
                }
            }
            catch (System.Data.SqlClient.SqlException sqlExp)
            {
                strError = sqlExp.Message;
                return false;
            }
            catch (Exception exp)
            {
                strError = exp.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends a local file in pieces of at most 512 KiB to UploadPacket. The first call creates
        /// today's zip and every later call appends to it.
        /// </summary>
        void UploadTest(string strLocalFile)
        {
            System.IO.FileStream fs = new System.IO.FileStream(strLocalFile, System.IO.FileMode.Open);
            MvcUpdate.UpdateService svc = new UpdateService();
            //与WEB SERVICE的限定大小保持一致
            int nMaxUploadDataSize = 1024 * 512;
            long nLength = fs.Length;
            int nOffect = 0;
            bool bFirst = true;
            while (nOffect < nLength)
            {
                // For a 1,200,000-byte file this gives chunks of 524,288 and 524,288 bytes, then
                // 1,200,000 - 1,048,576 = 151,424 bytes.
                int nCurSize = (int)((nOffect + nMaxUploadDataSize > nLength) ? nLength - nOffect : nMaxUploadDataSize);
                byte[] buffer = new byte[nCurSize];
                int nReadCount = fs.Read(buffer, 0, nCurSize);
                svc.UploadPacket(buffer, !bFirst);
                bFirst = false;
                // The offset advances by the bytes actually read, which ends the loop once the
                // whole file length has been covered.
                nOffect += nReadCount;
            }
            fs.Close();
        }

        
    }
}
