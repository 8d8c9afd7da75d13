/*
 * Reads and writes a document-workflow design and moves documents through it, using text SQL
 * commands on the caller's SqlConnection, which must already be open because no method here opens
 * it. FlowCommonFunction holds single-value lookups, plus helpers that turn a flow's roles,
 * document types, nodes and routes into comma-separated, pipe-delimited canvas strings, and
 * helpers that parse those strings back into wf_flowitem, wf_itemright and wf_flowroute rows.
 * FlowData.MakeData assembles the canvas sections, and SaveData writes the Member and Map sections
 * back inside one transaction. The static step methods record each move of a tab_advice document
 * as a wf_flowprocess row and point the document at that row through its procid column.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using DaldaVex.Common;

namespace DaldaVex.Flow
{
    /// <summary>
    /// 流程数据
    /// 1.公文数据库规格，对数据格式做严格规定
    /// </summary>
    public class FlowCommonFunction
    {
        #region 枚举
        /// <summary>
        /// The numeric values are stored in wf_flowitem.itemtype, and their order matches the
        /// letter table E, R, P, F used by GetNodeData and SaveNodeData, so 0 maps to E and 3 maps
        /// to F.
        /// </summary>
        public enum enumItemType
        {
            enumUser = 0,
            enumRole = 1,
            enumBegin = 2,
            enumEnd = 3
        }
        /// <summary>
        /// Values are stored in wf_flowitem.doctype and tab_advice.type; GetDocTypeData offers only
        /// the range from enumPedingItem (1) to enumRefDocument (6), and enumInvalidItem (-1) is
        /// the fallback that GetCurDocType returns.
        /// </summary>
        public enum enumDocType
        {
            enumInvalidItem = -1,//无效项
            enumSubItem = 0,//附件上传信息1
            enumPedingItem = 1,//待办事宜
            enumFirstPoll = 2,//传阅一级1
            enumFirstAudit = 3,//审批一级2
            enumSecondPoll = 4,//传阅二级3
            enumSecondAudit = 5,//审批二级4
            enumRefDocument = 6,//来往文件
            enumDocument = 7//文件
        }
        public enum enumAdviceType
        {
            enumAdvice = 1, //发文签报
            enumPoll = 2,   //系统传阅
            enumNormal = 3  //一般信息公文
        }
        #endregion
        public FlowCommonFunction()
        {
        }
        #region Public Functions
        /// <summary>
        /// 通过数据结点获取流程id及公文上传文件名
        /// </summary>
        static public int GetFlowInfo(int nDataId,out string strDocFile,SqlConnection conn)
        {
            // Only the first matching row is read; when no row exists the method returns 0 with an
            // empty file name, and StepOne treats 0 as "no flow".
            string strSQL = string.Format("select * from tab_advice where id={0}", nDataId);
            SqlDataAdapter sqlada = new SqlDataAdapter(strSQL, conn);
            // The adapter only supplies a SelectCommand for the reader; the reader is closed
            // before returning because an open reader blocks other commands on the same
            // connection.
            SqlDataReader sqldr = sqlada.SelectCommand.ExecuteReader();
            int nValue = 0;
            strDocFile = "";
            if (sqldr.HasRows)
            {
                if (sqldr.Read())
                {
                    nValue = (int)sqldr["FlowId"];
                    strDocFile = sqldr["AddFile"].ToString();
                }
            }
            sqldr.Close();
            return nValue;
        }
        /// <summary>
        /// 获取公文的标题
        /// </summary>
        static public string GetFlowTitle(int nDataId, SqlConnection conn)
        {
            string strSQL =
                string.Format("select title from tab_advice where id={0}", nDataId);
            SqlCommand sqlcmd = new SqlCommand(strSQL, conn);
            // ExecuteScalar yields null when no row matches, so the result is null for a missing
            // document rather than an exception.
            return (string)sqlcmd.ExecuteScalar();
        }
        static public string GetConfirmText(int nItem1, int nItem2, SqlConnection conn)
        {
            string strSQL =
                string.Format("select RetText from wf_flowroute where itemId1={0} and itemId2={1}",
                nItem1, nItem2);
            SqlCommand sqlcmd = new SqlCommand(strSQL, conn);
            // Looks up the text stored on the route between the two database item ids; if there is
            // no such route the result is null.
            return (string)sqlcmd.ExecuteScalar();
        }
        static public int GetItemDocType(int nItem, SqlConnection conn)
        {
            string strSQL =
                string.Format("select doctype from wf_flowitem where id={0}",
                nItem);
            SqlCommand sqlcmd = new SqlCommand(strSQL, conn);
            // Unboxing a null scalar into int throws NullReferenceException, so a missing item
            // surfaces as that exception to the caller.
            return (int)sqlcmd.ExecuteScalar();
        }
        static public int GetItemType(int nItem, SqlConnection conn)
        {
            string strSQL =
                string.Format("select itemtype from wf_flowitem where id={0}",
                nItem);
            SqlCommand sqlcmd = new SqlCommand(strSQL, conn);
            return (int)sqlcmd.ExecuteScalar();
        }
        /// <summary>
        /// StepOne calls this right after inserting a process row and treats the result as that
        /// row's id. On an empty table max(id) returns DBNull, and the int cast then throws
        /// InvalidCastException.
        /// </summary>
        static public int GetMaxProcId(SqlConnection conn)
        {
            string strSQL =
                string.Format("select max(id) from wf_flowprocess");
            SqlCommand sqlcmd = new SqlCommand(strSQL, conn);
            return (int)sqlcmd.ExecuteScalar();
        }
        #endregion

        #region Help Make Canvas Data
        /// <summary>
        /// Builds the Object section as "Id|R|Role" entries joined by commas; rows (3, Clerk) and
        /// (5, Head) give "3|R|Clerk,5|R|Head", and an empty table gives "".
        /// </summary>
        protected string GetBaseData(SqlConnection conn)
        {
            string strSQL = "select * from hr_role";
            SqlDataAdapter sqlada = new SqlDataAdapter(strSQL, conn);
            SqlDataReader sqldr = sqlada.SelectCommand.ExecuteReader();
            string strResult = "";
            if (sqldr.HasRows)
            {
                while (sqldr.Read())
                {
                    if (strResult.Length > 0)
                    {
                        strResult += ",";
                    }
                    strResult +=
                        string.Format(
                        "{0}|R|{1}"
                        , sqldr["Id"], sqldr["Role"]);
                }
            }
            sqldr.Close();
            return strResult;
        }
        protected string GetDocTypeData(SqlConnection conn)
        {
            // The BETWEEN bounds are 1 and 6 inclusive, so document types 0 (enumSubItem) and 7
            // (enumDocument) are never offered on the canvas.
            string strSQL =
                string.Format("select * from tab_doctype where id between {0} and {1}"
                , (int)enumDocType.enumPedingItem
                , (int)enumDocType.enumRefDocument);
            SqlDataAdapter sqlada = new SqlDataAdapter(strSQL, conn);
            SqlDataReader sqldr = sqlada.SelectCommand.ExecuteReader();
            string strResult = "";
            if (sqldr.HasRows)
            {
                while (sqldr.Read())
                {
                    if (strResult.Length > 0)
                    {
                        strResult += ",";
                    }
                    strResult +=
                        string.Format("{0}|{1}"
                        , sqldr["Id"], sqldr["type"]);
                }
            }
            sqldr.Close();
            return strResult;
        }
        /// <summary>
        /// Builds the Member section; the index into strtype is the stored itemtype, so any value
        /// outside 0..3 throws IndexOutOfRangeException.
        /// </summary>
        protected string GetNodeData(int nFlowId, SqlConnection conn)
        {
            string[] strtype = { "E", "R", "P", "F" };
            string strSQL =
                string.Format("select * from wf_flowitem where flowid={0}", nFlowId);
            SqlDataAdapter sqlada = new SqlDataAdapter(strSQL, conn);
            SqlDataReader sqldr = sqlada.SelectCommand.ExecuteReader();
            string strResult = "";
            if (sqldr.HasRows)
            {
                while (sqldr.Read())
                {
                    if (strResult.Length > 0)
                    {
                        strResult += ",";
                    }
                    // The entry format is nodeid|letter|x|y|doctype|roles; for example nodeid 4,
                    // itemtype 1, x 120, y 80, doctype 3 and roleId "2,7" give "4|R|120|80|3|2/7".
                    // The commas in roleId become "/" so they do not clash with the entry
                    // separator, and SaveNodeData reverses that change.
                    strResult +=
                        string.Format("{0}|{1}|{2}|{3}|{4}|{5}"
                        , sqldr["nodeid"]
                        , strtype[(int)sqldr["itemtype"]]
                        , sqldr["x"]
                        , sqldr["y"]
                        , sqldr["doctype"]
                        , sqldr["roleId"].ToString().Replace(",", "/"));
                }
            }
            sqldr.Close();
            return strResult;
        }
        /// <summary>
        /// Resolves the canvas node number to the wf_flowitem id before listing rights. Any failure
        /// returns "", including a missing node, where the null scalar makes the int cast throw.
        /// </summary>
        protected string GetNodeRightList(int nFlowId, int nNodeId, SqlConnection conn)
        {
            try
            {
                string strSQL =
                    string.Format("select id from wf_flowitem where FlowId={0} and NodeId={1}"
                    , nFlowId
                    , nNodeId);
                SqlCommand sqlcmd = new SqlCommand(strSQL, conn);
                return GetNodeRightList((int)sqlcmd.ExecuteScalar(), conn);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the role values granted to one wf_flowitem id, joined by commas, or "" when none
        /// are granted.
        /// </summary>
        protected string GetNodeRightList(int nAbsNodeId, SqlConnection conn)
        {
            string strSQL =
                string.Format("select role from wf_itemright where itemId={0}", nAbsNodeId);
            SqlDataAdapter sqlada = new SqlDataAdapter(strSQL, conn);
            SqlDataReader sqldr = sqlada.SelectCommand.ExecuteReader();
            string strResult = "";
            if (sqldr.HasRows)
            {
                while (sqldr.Read())
                {
                    if (strResult.Length > 0)
                    {
                        strResult += ",";
                    }
                    strResult += sqldr["role"].ToString();
                }
            }
            sqldr.Close();
            return strResult;
        }
        /// <summary>
        /// Builds the Map section from view_flowroute as NodeId1|NodeId2|False-or-True|RetText. It
        /// uses canvas node numbers rather than database ids, so SaveMapData must map them back,
        /// and an IsOK value other than 0 or 1 throws IndexOutOfRangeException.
        /// </summary>
        protected string GetMapData(int nFlowId, SqlConnection conn)
        {
            string[] strtype = { "False", "True" };
            string strSQL =
                string.Format("select * from view_flowroute where flowid={0}", nFlowId);
            SqlDataAdapter sqlada = new SqlDataAdapter(strSQL, conn);
            SqlDataReader sqldr = sqlada.SelectCommand.ExecuteReader();
            string strResult = "";
            if (sqldr.HasRows)
            {
                while (sqldr.Read())
                {
                    if (strResult.Length > 0)
                    {
                        strResult += ",";
                    }
                    strResult +=
                        string.Format("{0}|{1}|{2}|{3}"
                        , sqldr["NodeId1"]
                        , sqldr["NodeId2"]
                        , strtype[(int)sqldr["IsOK"]]
                        , sqldr["RetText"]);
                }
            }
            sqldr.Close();
            return strResult;
        }
        #endregion
        #region Help Save Canvas Data
        /// <summary>
        /// Parses a Member section and upserts one wf_flowitem row per entry. It returns, through
        /// strUsedId, the database ids of every node it kept, and SaveData then deletes this flow's
        /// other nodes. It returns false if the SQL builder rejects a statement, and parse errors
        /// throw; in both cases SaveData rolls the transaction back.
        /// </summary>
        protected bool SaveNodeData(int nFlowId, string strData, out string strUsedId, SqlConnection conn, SqlTransaction trans)
        {
            strUsedId = "";
            string[] strTemp1 = strData.Split(new char[] { ',' });
            foreach (string strTemp2 in strTemp1)
            {
                string[] strTemp = strTemp2.Split(new char[] { '|' });
                // Entries with fewer than five fields, including the single empty entry produced
                // by an empty section, are skipped without error.
                if (strTemp.Length >= 5)
                {
                    int nNodeId = int.Parse(strTemp[0]);
                    int nItemtype = 0;
                    // The type letter is case-insensitive; an unrecognised letter leaves nItemtype
                    // at 0 (enumUser), and an empty field throws IndexOutOfRangeException.
                    switch (strTemp[1].ToUpper()[0])
                    {
                        case 'E': nItemtype = (int)enumItemType.enumUser; break;
                        case 'R': nItemtype = (int)enumItemType.enumRole; break;
                        case 'P': nItemtype = (int)enumItemType.enumBegin; break;
                        case 'F': nItemtype = (int)enumItemType.enumEnd; break;
                    }
                    int nX = int.Parse(strTemp[2]);
                    int nY = int.Parse(strTemp[3]);
                    int nDocType = int.Parse(strTemp[4]);

                    string strRoleId;
                    // A five-field entry means the node has no roles, and it is stored as role
                    // "0", which SaveNodeRight also grants as a right.
                    if (strTemp.Length == 5)
                    {
                        strRoleId = "0";
                    }
                    else
                    {
                        strRoleId = strTemp[5].Replace("/", ",");
                    }

                    int nUniId = 0;
                    string strSQL;
                    // The node is matched on the pair (flow id, canvas node number). When it
                    // exists, nUniId already holds its database id, which is then kept in
                    // strUsedId.
                    if (ExistNode(nFlowId, nNodeId, conn, out nUniId, trans))
                    {
                        strSQL = SQLBuilder.MakeUpdateSQL_Beg("wf_flowitem");
                        SQLBuilder.AppendUpdateSQL(ref strSQL, "roleid", strRoleId);
                        SQLBuilder.AppendUpdateSQL(ref strSQL, "itemtype", nItemtype);
                        SQLBuilder.AppendUpdateSQL(ref strSQL, "x", nX);
                        SQLBuilder.AppendUpdateSQL(ref strSQL, "y", nY);
                        SQLBuilder.AppendUpdateSQL(ref strSQL, "doctype", nDocType);
                        SQLBuilder.AppendUpdateSQL(ref strSQL, "Flowid", nFlowId, false);
                        SQLBuilder.AppendUpdateSQL(ref strSQL, "NodeId", nNodeId, false);
                        if (SQLBuilder.MakeUpdateSQL_End(ref strSQL))
                        {
                            SqlCommand sqlcmd = new SqlCommand(strSQL,conn,trans);
                            sqlcmd.ExecuteNonQuery();
                            // Rights are saved after the row is written because SaveNodeRight
                            // looks up the row's database id inside the same transaction.
                            SaveNodeRight(nFlowId, nNodeId, strRoleId, conn, trans);
                            //更新操作记录获取不到id，因此用原id
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        strSQL = SQLBuilder.MakeInsertSQL_Beg("wf_flowitem");
                        SQLBuilder.AppendInsertSQL(ref strSQL, "roleid", strRoleId);
                        SQLBuilder.AppendInsertSQL(ref strSQL, "itemtype", nItemtype);
                        SQLBuilder.AppendInsertSQL(ref strSQL, "x", nX);
                        SQLBuilder.AppendInsertSQL(ref strSQL, "y", nY);
                        SQLBuilder.AppendInsertSQL(ref strSQL, "doctype", nDocType);
                        SQLBuilder.AppendInsertSQL(ref strSQL, "Flowid", nFlowId);
                        SQLBuilder.AppendInsertSQL(ref strSQL, "NodeId", nNodeId);
                        if (SQLBuilder.MakeInsertSQL_End(ref strSQL))
                        {
                            SqlCommand sqlcmd = new SqlCommand(strSQL,conn,trans);
                            sqlcmd.ExecuteNonQuery();
                            SaveNodeRight(nFlowId, nNodeId, strRoleId, conn, trans);
                            // The new id is taken as the table's maximum id read through the
                            // transaction, which relies on this insert producing the largest id.
                            nUniId = GetMaxFlowItemId(conn, trans);
                        }
                        else
                        {
                            return false;
                        }
                    }

                    // For example, keeping ids 12 and 15 yields "12,15", which SaveData later uses
                    // in a NOT IN list.
                    if (strUsedId.Length > 0)
                    {
                        strUsedId += ",";
                    }
                    strUsedId += nUniId.ToString();
                }
            }
            return true;
        }
        private bool SaveNodeRight(int nFlowId, int nNodeId, string strRoleList, SqlConnection conn, SqlTransaction trans)
        {
            // Resolves the canvas node to its wf_flowitem id inside the transaction; without a
            // matching row the null cast throws.
            return SaveNodeRight(GetAbsNodeId(nFlowId, nNodeId, conn, trans), strRoleList, conn, trans);
        }
        /// <summary>
        /// Makes wf_itemright for the node equal the given list. For example, with existing roles 2
        /// and 5 and a list of "2,7", role 5 is deleted and role 7 is inserted. A non-numeric or
        /// empty element makes int.Parse throw FormatException before anything is deleted.
        /// </summary>
        private bool SaveNodeRight(int nAbsNodeId, string strRoleList, SqlConnection conn, SqlTransaction trans)
        {
            string[] strTemp = strRoleList.Split(new char[] { ',' });
            int[] nRoles = Array.ConvertAll<string, int>(strTemp, int.Parse);
            string strSQL =
                string.Format("delete from wf_itemright where itemId={0} and ROLE not in({1})"
                , nAbsNodeId, string.Join(",", nRoles));
            SqlCommand sqlcmd = new SqlCommand(strSQL, conn, trans);
            sqlcmd.ExecuteNonQuery();

            // Duplicate roles in the list are harmless because the single-role overload inserts
            // only when no matching row exists yet.
            for (int i = 0; i < nRoles.Length; i++)
            {
                SaveNodeRight(nAbsNodeId, nRoles[i], conn, trans);
            }
            return true;
        }
        /// <summary>
        /// Here nNodeId is the wf_flowitem database id, not the canvas number. Any exception,
        /// including a failed insert, is turned into false instead of being thrown.
        /// </summary>
        private bool SaveNodeRight(int nNodeId, int nRole, SqlConnection conn, SqlTransaction trans)
        {
            try
            {
                string strSQL =
                    string.Format("select count(*) from wf_itemright where itemId={0} and role={1}"
                    , nNodeId, nRole);
                SqlCommand sqlcmd = new SqlCommand(strSQL, conn, trans);
                if ((int)sqlcmd.ExecuteScalar() == 0)
                {
                    strSQL = string.Format("insert into wf_itemright(itemId , role) values({0},{1})"
                        , nNodeId, nRole);
                    sqlcmd.CommandText = strSQL;
                    sqlcmd.ExecuteNonQuery();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Replaces every route that starts at one of this flow's items, then inserts the entries
        /// of the Map section. It resolves node numbers through GetAbsNodeId, so the nodes must
        /// already be saved; for that reason SaveData must meet Member before Map, and a route to
        /// an unsaved node throws.
        /// </summary>
        protected bool SaveMapData(int nFlowId, string strData, SqlConnection conn, SqlTransaction trans)
        {
            string strSQL =
                string.Format("delete from wf_flowroute where itemId1 in(select id from wf_flowitem where flowid={0})"
                , nFlowId);
            SqlCommand sqlcmd = new SqlCommand(strSQL, conn, trans);
            sqlcmd.ExecuteNonQuery();


            string[] strTemp1 = strData.Split(new char[] { ',' });
            foreach (string strTemp2 in strTemp1)
            {
                string[] strTemp = strTemp2.Split(new char[] { '|' });
                // Only entries with exactly four fields are stored, so a RetText containing "|"
                // makes its entry be skipped.
                if (strTemp.Length == 4)
                {
                    int nItemId1 = GetAbsNodeId(nFlowId, int.Parse(strTemp[0]), conn, trans);
                    int nItemId2 = GetAbsNodeId(nFlowId, int.Parse(strTemp[1]), conn, trans);
                    // Any capitalisation of "true" gives 1; every other text, including "yes",
                    // gives 0.
                    int nIsOk = strTemp[2].ToUpper().Equals("TRUE") ? 1 : 0;
                    string strRetText = strTemp[3];

                    strSQL = SQLBuilder.MakeInsertSQL_Beg("wf_flowroute");
                    SQLBuilder.AppendInsertSQL(ref strSQL, "itemId1", nItemId1);
                    SQLBuilder.AppendInsertSQL(ref strSQL, "itemId2", nItemId2);
                    SQLBuilder.AppendInsertSQL(ref strSQL, "IsOK", nIsOk);
                    SQLBuilder.AppendInsertSQL(ref strSQL, "RetText", strRetText);
                    if (SQLBuilder.MakeInsertSQL_End(ref strSQL))
                    {
                        // The command created for the delete is reused, so each insert keeps that
                        // command's transaction.
                        sqlcmd.CommandText = strSQL;
                        sqlcmd.ExecuteNonQuery();
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Reports whether the canvas node exists and returns its database id in nUniId. Because
        /// the test is nUniId &gt; 0, a row whose id is 0 counts as absent.
        /// </summary>
        protected bool ExistNode(int nFlowId, int nNodeId, SqlConnection conn, out int nUniId, SqlTransaction trans)
        {
            string strSQL = string.Format("select * from wf_flowitem where flowid={0} and nodeid={1}", nFlowId, nNodeId);
            SqlDataAdapter sqlada = new SqlDataAdapter(strSQL, conn);
            // The reader must run in the transaction because the connection has a pending
            // transaction and may hold uncommitted nodes from this save.
            sqlada.SelectCommand.Transaction = trans;
            nUniId = 0;
            SqlDataReader sqldr = sqlada.SelectCommand.ExecuteReader();
            if (sqldr.HasRows)
            {
                if (sqldr.Read())
                {
                    nUniId = (int)sqldr["id"];
                }
            }
            sqldr.Close();
            return nUniId > 0;
        }
        /// <summary>
        /// Read inside the transaction so that the row just inserted by SaveNodeData is included.
        /// </summary>
        protected int GetMaxFlowItemId(SqlConnection conn, SqlTransaction trans)
        {
            string strSQL =
                string.Format("select max(id) from wf_flowitem");
            SqlCommand sqlcmd = new SqlCommand(strSQL, conn, trans);
            return (int)sqlcmd.ExecuteScalar();
        }
        /// <summary>
        /// This overload enlists in the transaction; a command without it on a connection with a
        /// pending local transaction throws InvalidOperationException.
        /// </summary>
        private int GetAbsNodeId(int nFlowId, int nNodeId, SqlConnection conn, SqlTransaction trans)
        {
            string strSQL = string.Format("select id from wf_flowitem where flowid={0} and nodeid={1}", nFlowId, nNodeId);
            SqlCommand sqlcmd = new SqlCommand(strSQL, conn, trans);
            return (int)sqlcmd.ExecuteScalar();
        }
        /// <summary>
        /// This overload uses no transaction, so it suits callers outside a save. As with the
        /// others, a missing node makes the null cast throw NullReferenceException.
        /// </summary>
        public int GetAbsNodeId(int nFlowId, int nNodeId, SqlConnection conn)
        {
            string strSQL = string.Format("select id from wf_flowitem where flowid={0} and nodeid={1}", nFlowId, nNodeId);
            SqlDataAdapter sqlada = new SqlDataAdapter(strSQL, conn);
            return (int)sqlada.SelectCommand.ExecuteScalar();
        }
        #endregion
    }

    public class FlowData : FlowCommonFunction
    {
        /// <summary>
        /// Values are written to both tab_advice.status and wf_flowprocess.status, and Resume
        /// copies a value from the second to the first.
        /// </summary>
        public enum enumFlowStatus
        {
            enumWait = 0,
            enumRun = 1,
            enumStop = 2,
            enumCancel = 3,
            enumDelete = 4
        }
        public FlowData()
        {
        }
        /// <summary>
        /// Produces the canvas text. SaveData splits on ';' and trims each part, so the "\r\n"
        /// separators disappear on the way back. Only Member and Map are read back, while Object
        /// and DocType are display data.
        /// </summary>
        public string MakeData(int nFlowId, SqlConnection conn)
        {
            return
                string.Format("Object={0};\r\nDocType={1};\r\nMember={2};\r\nMap={3}"
                , this.GetBaseData(conn)
                , this.GetDocTypeData(conn)
                , this.GetNodeData(nFlowId, conn)
                , this.GetMapData(nFlowId, conn));
        }
        public bool SaveData(int nFlowId, string strData, SqlConnection conn)
        {
            return SaveData(nFlowId, strData, conn, "flowdata");
        }
        /// <summary>
        /// Applies a canvas string inside one ReadCommitted transaction named strTransName.
        /// Sections are handled in their text order, keys are matched case-insensitively, and
        /// unknown keys such as Object are ignored. Returns false, after a rollback, when a section
        /// save fails.
        /// </summary>
        public bool SaveData(int nFlowId, string strData, SqlConnection conn, string strTransName)
        {
            string[] strTemp = strData.Split(new char[] { ';' });
            bool bValue = true;
            string strNodeIds = "";
            SqlTransaction trans = conn.BeginTransaction(IsolationLevel.ReadCommitted, strTransName);
            // A section that fails to parse throws: the transaction is rolled back first.
            try
            {
                for (int i = 0; i < strTemp.Length; i++)
                {
                    strTemp[i] = strTemp[i].Trim();
                    int nIndex = strTemp[i].IndexOf('=');
                    // A part without "=", or one that starts with "=", is skipped.
                    if (nIndex > 0)
                    {
                        string strType = strTemp[i].Substring(0, nIndex);
                        if (strType.ToUpper().Equals("MEMBER"))
                        {
                            // Each Member section overwrites strNodeIds, so with two Member
                            // sections only the ids from the last one survive the cleanup delete.
                            bValue = SaveNodeData(nFlowId, strTemp[i].Substring(nIndex + 1), out strNodeIds, conn, trans);
                        }
                        else if (strType.ToUpper().Equals("MAP"))
                        {
                            bValue = SaveMapData(nFlowId, strTemp[i].Substring(nIndex + 1), conn, trans);
                        }

                        if (!bValue)
                        {
                            // Stopping here leaves bValue false, so the rollback below undoes the
                            // sections already written.
                            break;
                        }
                    }
                }
            }
            catch
            {
                trans.Rollback();
                throw;
            }
            if (bValue)
            {
                string strSQL;
                // Nodes of this flow that the Member section did not keep are deleted. With no
                // Member section, or an empty one, strNodeIds is "" and every node of the flow is
                // deleted.
                if (strNodeIds.Length > 0)
                {
                    strSQL = string.Format("delete from wf_flowitem where flowid={0} and id not in({1})", nFlowId, strNodeIds);
                }
                else
                {
                    strSQL = string.Format("delete from wf_flowitem where flowid={0}", nFlowId);
                }
                SqlCommand sqlcmd = new SqlCommand(strSQL, conn);
                sqlcmd.Transaction = trans;
                sqlcmd.ExecuteNonQuery();
                trans.Commit();
            }
            else
            {
                trans.Rollback();
            }
            return bValue;
        }
        #region 流程状态操作
        /// <summary>
        /// Finds the flow's begin item (itemtype 2). It returns 0 when there is none, because the
        /// null scalar throws NullReferenceException and that is caught, and it also returns 0 on a
        /// SQL error. With several begin items it returns the first row returned.
        /// </summary>
        static public int GetTopNodeId(int nFlowId, SqlConnection conn)
        {
            try
            {
                string strSQL =
                    string.Format("select id from wf_flowitem where flowid={0} and itemtype={1}"
                    , nFlowId, (int)enumItemType.enumBegin);
                SqlCommand sqlcmd = new SqlCommand(strSQL, conn);
                return (int)sqlcmd.ExecuteScalar();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return 0;
            }
            catch (System.NullReferenceException)
            {
                return 0;
            }
        }
        /// <summary>
        /// Follows the route marked IsOk=1 from the given database item id. It returns 0 when no
        /// such route exists, and the first row when there are several.
        /// </summary>
        static public int GetNextNodeId(int nNodeId, SqlConnection conn)
        {
            try
            {
                string strSQL =
                    string.Format("select itemId2 from wf_flowroute where itemId1={0} and IsOk=1", nNodeId);
                SqlCommand sqlcmd = new SqlCommand(strSQL, conn);
                return (int)sqlcmd.ExecuteScalar();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return 0;
            }
            catch (System.NullReferenceException)
            {
                return 0;
            }
        }
        /// <summary>
        /// Reads the starting item of the document's row in view_adviceitem. It returns 0 when no
        /// row exists or the query fails.
        /// </summary>
        static public int GetPreProcNodeId(int nDataId, SqlConnection conn)
        {
            try
            {
                string strSQL =
                    string.Format("select itemId1 from view_adviceitem where id={0}", nDataId);
                SqlCommand sqlcmd = new SqlCommand(strSQL, conn);
                return (int)sqlcmd.ExecuteScalar();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return 0;
            }
            catch (System.NullReferenceException)
            {
                return 0;
            }
        }
        /// <summary>
        /// Reads the ending item of the document's row in view_adviceitem. The advancing StepOne
        /// overload uses this as the item the next step starts from.
        /// </summary>
        static public int GetCurProcNodeId(int nDataId, SqlConnection conn)
        {
            try
            {
                string strSQL =
                    string.Format("select itemId2 from view_adviceitem where id={0}", nDataId);
                SqlCommand sqlcmd = new SqlCommand(strSQL, conn);
                return (int)sqlcmd.ExecuteScalar();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return 0;
            }
            catch (System.NullReferenceException)
            {
                return 0;
            }
        }
        static public enumDocType GetCurDocType(int nDataId, SqlConnection conn)
        {
            try
            {
                string strSQL = string.Format("select type from tab_advice where id={0}", nDataId);
                SqlCommand sqlcmd = new SqlCommand(strSQL, conn);
                // The boxed int unboxes directly into the int-based enum. A missing document
                // yields null, and the resulting NullReferenceException is mapped to
                // enumInvalidItem.
                return (enumDocType)sqlcmd.ExecuteScalar();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return enumDocType.enumInvalidItem;
            }
            catch (System.NullReferenceException)
            {
                return enumDocType.enumInvalidItem;
            }
        }
        static public enumFlowStatus GetFlowStatus(int nDataId, SqlConnection conn)
        {
            try
            {
                string strSQL = string.Format("select status from tab_advice where id={0}", nDataId);
                SqlCommand sqlcmd = new SqlCommand(strSQL, conn);
                // A missing document returns enumWait, so callers cannot tell it apart from a
                // document that really is waiting.
                return (enumFlowStatus)sqlcmd.ExecuteScalar();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return enumFlowStatus.enumWait;
            }
            catch (System.NullReferenceException)
            {
                return enumFlowStatus.enumWait;
            }
        }
        /// <summary>
        /// Starts a document on its flow. It reads the flow id and attached file, finds the begin
        /// item and its OK successor, and inserts a Run process row titled with the document's
        /// title. It then points tab_advice at that row and sets its type to the successor's
        /// doctype and its status to Run. It returns false if any lookup yields 0 or the builder
        /// rejects a statement.
        /// </summary>
        static public bool StepOne(int nDataId, string strUserId, SqlConnection conn)
        {
            string strDocFile = "";
            int nFlowid = GetFlowInfo(nDataId, out strDocFile, conn);
            if (nFlowid > 0)
            {
                int nStartId = GetTopNodeId(nFlowid, conn);
                if (nStartId > 0)
                {
                    int nEndID = GetNextNodeId(nStartId, conn);
                    if (nEndID > 0)
                    {
                        string strSql = SQLBuilder.MakeInsertSQL_Beg("wf_flowprocess");
                        SQLBuilder.AppendInsertSQL(ref strSql, "itemId1", nStartId);
                        SQLBuilder.AppendInsertSQL(ref strSql, "itemId2", nEndID);
                        SQLBuilder.AppendInsertSQL(ref strSql, "DataId", nDataId);
                        SQLBuilder.AppendInsertSQL(ref strSql, "UserId", strUserId);
                        SQLBuilder.AppendInsertSQL(ref strSql, "ConfirmText", GetFlowTitle(nDataId, conn));
                        SQLBuilder.AppendInsertSQL(ref strSql, "AddFile", strDocFile);
                        SQLBuilder.AppendInsertSQL(ref strSql, "status", (int)enumFlowStatus.enumRun);
                        if (SQLBuilder.MakeInsertSQL_End(ref strSql))
                        {
                            SqlCommand sqlcmd = new SqlCommand(strSql, conn);
                            sqlcmd.ExecuteNonQuery();
                            // The new process id is taken as the table maximum, which relies on no
                            // other insert landing in between.
                            int nProcId = GetMaxProcId(conn);

                            strSql = SQLBuilder.MakeUpdateSQL_Beg("tab_advice");
                            SQLBuilder.AppendUpdateSQL(ref strSql, "procid", nProcId);
                            SQLBuilder.AppendUpdateSQL(ref strSql, "type", GetItemDocType(nEndID, conn));
                            SQLBuilder.AppendUpdateSQL(ref strSql, "status", (int)enumFlowStatus.enumRun);
                            SQLBuilder.AppendUpdateSQL(ref strSql, "id", nDataId, false);
                            if (SQLBuilder.MakeUpdateSQL_End(ref strSql))
                            {
                                // The command object is reused for the update; it carries no
                                // transaction, so the insert and this update are separate
                                // statements.
                                sqlcmd.CommandText = strSql;
                                sqlcmd.ExecuteNonQuery();
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Advances a running document from its current item to nNextId. nNextId is a wf_flowitem
        /// database id, and it is not checked against wf_flowroute. If the target is an end item
        /// (itemtype 3), both the process row and the document become Stop; otherwise the new row
        /// is Run and the document's status is left unchanged.
        /// </summary>
        static public bool StepOne(int nDataId, string strUserId, SqlConnection conn
            , int nNextId, string strConfirm, string strDocFile)
        {
            // Returns false straight away when the document has no current item, for example
            // because it has never been started with the three-argument overload.
            int nPreId = GetCurProcNodeId(nDataId, conn);
            if (nPreId > 0)
            {
                string strSql = SQLBuilder.MakeInsertSQL_Beg("wf_flowprocess");
                SQLBuilder.AppendInsertSQL(ref strSql, "itemId1", nPreId);
                SQLBuilder.AppendInsertSQL(ref strSql, "itemId2", nNextId);
                SQLBuilder.AppendInsertSQL(ref strSql, "DataId", nDataId);
                SQLBuilder.AppendInsertSQL(ref strSql, "UserId", strUserId);
                SQLBuilder.AppendInsertSQL(ref strSql, "ConfirmText", strConfirm);
                SQLBuilder.AppendInsertSQL(ref strSql, "AddFile", strDocFile);
                int nType = GetItemType(nNextId, conn);
                if (nType == (int)enumItemType.enumEnd)
                {
                    SQLBuilder.AppendInsertSQL(ref strSql, "status", (int)enumFlowStatus.enumStop);
                }
                else
                {
                    SQLBuilder.AppendInsertSQL(ref strSql, "status", (int)enumFlowStatus.enumRun);
                }
                if (SQLBuilder.MakeInsertSQL_End(ref strSql))
                {
                    SqlCommand sqlcmd = new SqlCommand(strSql, conn);
                    sqlcmd.ExecuteNonQuery();
                    int nProcId = GetMaxProcId(conn);

                    strSql = SQLBuilder.MakeUpdateSQL_Beg("tab_advice");
                    SQLBuilder.AppendUpdateSQL(ref strSql, "procid", nProcId);
                    // The document's type follows the doctype of the item it now sits at.
                    SQLBuilder.AppendUpdateSQL(ref strSql, "type", GetItemDocType(nNextId, conn));
                    if (nType == (int)enumItemType.enumEnd)
                    {
                        SQLBuilder.AppendUpdateSQL(ref strSql, "status", (int)enumFlowStatus.enumStop);
                    }
                    SQLBuilder.AppendUpdateSQL(ref strSql, "id", nDataId, false);
                    if (SQLBuilder.MakeUpdateSQL_End(ref strSql))
                    {
                        sqlcmd.CommandText = strSql;
                        sqlcmd.ExecuteNonQuery();
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Marks both the document and its current process row (the one named by tab_advice.procid)
        /// as Stop. It always returns true, and SQL errors throw.
        /// </summary>
        static public bool Stop(int nDataId, SqlConnection conn)
        {
            string strSql = string.Format("update tab_advice set status={1} where id={0}", nDataId, (int)enumFlowStatus.enumStop);
            SqlCommand sqlcmd = new SqlCommand(strSql, conn);
            sqlcmd.ExecuteNonQuery();
            sqlcmd.CommandText = string.Format("update wf_flowprocess set status={1} where id in (select procid from tab_advice where id={0})", nDataId, (int)enumFlowStatus.enumStop);
            sqlcmd.ExecuteNonQuery();
            return true;
        }
        static public bool Delete(int nDataId, SqlConnection conn)
        {
            return Delete(nDataId, conn, false);
        }
        /// <summary>
        /// By default this is a soft delete that sets status 4 (enumDelete); passing true removes
        /// the tab_advice row instead. It returns whether any row was affected.
        /// </summary>
        static public bool Delete(int nDataId, SqlConnection conn, bool bDroped)
        {
            string strSql;
            if (bDroped)
            {
                strSql = string.Format("delete from tab_advice where id={0}", nDataId);
            }
            else
            {
                strSql = string.Format("update tab_advice set status={1} where id={0}", nDataId, (int)enumFlowStatus.enumDelete);
            }
            SqlCommand sqlcmd = new SqlCommand(strSql, conn);
            return sqlcmd.ExecuteNonQuery() > 0;
        }
        /// <summary>
        /// Restores the document's status from its current process row. A document stopped by Stop
        /// gets Stop back, because Stop changed the process row as well. A soft-deleted document
        /// whose process row is still Run gets Run back. It returns false if there is no process
        /// row or the query fails.
        /// </summary>
        static public bool Resume(int nDataId, SqlConnection conn)
        {
            try
            {
                string strSql = string.Format("select status from wf_flowprocess where id in(select procid from tab_advice where id={0})", nDataId);
                SqlCommand sqlcmd = new SqlCommand(strSql, conn);
                int nStatus = (int)sqlcmd.ExecuteScalar();
                strSql = string.Format("update tab_advice set status={1} where id={0}", nDataId, nStatus);
                sqlcmd.CommandText = strSql;
                return sqlcmd.ExecuteNonQuery() > 0;
            }
            catch (System.NullReferenceException)
            {
                return false;
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return false;
            }
        }
        #endregion
    }
}
