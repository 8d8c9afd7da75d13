/*
 * Holds one record id and a SqlConnection so callers can read a flow's state and drive it without
 * passing both each time. The properties do not cache: each read runs a new query or forwarded
 * lookup. The action methods pass the stored id and connection to the static FlowData methods of
 * the same names. The class never opens the connection itself, so it must already be open when
 * members are used.
 */
using System;
using System.Data.SqlClient;
namespace DaldaVex.Flow
{
    public class FlowState : FlowData
    {
        private SqlConnection Conn;
        /// <summary>
        /// Id of the tab_advice row; every query and every forwarded call uses it.
        /// </summary>
        private int nId;
        public FlowState(int nDataId, SqlConnection conn)
            : base()
        {
            this.nId = nDataId;
            this.Conn = conn;
        }
        public int FlowId
        {
            get
            {
                // A new database round trip happens on every read, so reading the value twice can
                // give two different results.
                return this.GetFlowId(this.nId, this.Conn);
            }
        }
        public FlowCommonFunction.enumDocType DocType
        {
            get
            {
                return FlowData.GetCurDocType(this.nId, this.Conn);
            }
        }
        public FlowData.enumFlowStatus FlowStatus
        {
            get
            {
                return FlowData.GetFlowStatus(this.nId, this.Conn);
            }
        }
        public int ProcessId
        {
            get
            {
                return this.GetProcessId(this.nId, this.Conn);
            }
        }
        public int CurProcNodeId
        {
            get
            {
                return FlowData.GetCurProcNodeId(this.nId, this.Conn);
            }
        }
        public int PreProcNodeId
        {
            get
            {
                return FlowData.GetPreProcNodeId(this.nId, this.Conn);
            }
        }
        public bool StepOne(string strUserId)
        {
            return FlowData.StepOne(nId, strUserId, Conn);
        }
        /// <summary>
        /// Like the single-argument overload, but it also passes the next id, confirmation text and
        /// document file to FlowData.StepOne.
        /// </summary>
        public bool StepOne(string strUserId, int nNextId, string strConfirm, string strDocFile)
        {
            return FlowData.StepOne(nId, strUserId, Conn, nNextId, strConfirm, strDocFile);
        }
        public bool Stop()
        {
            return FlowData.Stop(nId, Conn);
        }
        public bool Delete()
        {
            return FlowData.Delete(nId, Conn);
        }
        public bool Delete(bool bDroped)
        {
            return FlowData.Delete(nId, Conn, bDroped);
        }
        public bool Resume()
        {
            return FlowData.Resume(nId, Conn);
        }
        /// <summary>
        /// Reads flowid for the row. If no row matches, ExecuteScalar returns null and unboxing it
        /// to int throws NullReferenceException, so a missing row returns 0, the same as a
        /// SqlException.
        /// </summary>
        private int GetFlowId(int nDataId, SqlConnection conn)
        {
            try
            {
                string strSql = "select flowid from tab_advice where id=@id";
                SqlCommand cmd = new SqlCommand(strSql, conn);
                cmd.Parameters.AddWithValue("@id", nDataId);
                return (int)cmd.ExecuteScalar();
            }
            catch (SqlException)
            {
                return 0;
            }
            catch (NullReferenceException)
            {
                return 0;
            }
        }
        /// <summary>
        /// Same pattern for procid: a missing row or a SqlException both give 0.
        /// </summary>
        private int GetProcessId(int nDataId, SqlConnection conn)
        {
            try
            {
                string strSql = "select procid from tab_advice where id=@id";
                SqlCommand cmd = new SqlCommand(strSql, conn);
                cmd.Parameters.AddWithValue("@id", nDataId);
                return (int)cmd.ExecuteScalar();
            }
            catch (SqlException)
            {
                return 0;
            }
            catch (NullReferenceException)
            {
                return 0;
            }
        }
    }
}
