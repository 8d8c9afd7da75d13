/*
 * Runs as a Windows service that reads and changes key values held in SQL Server through stored
 * procedures. Each operation has two forms. The plain form opens its own connection through
 * ConnectDB, runs the matching Ex method and closes the connection. The Ex form runs the procedure
 * on an open connection the caller supplies, so several calls can share one connection. The
 * connection string comes from configuration in Main, is read anew by every ConnectDB call, and
 * can be replaced through ConnectString.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.ServiceProcess;

namespace DaldaVex.Services
{
	internal class KeyService : System.ServiceProcess.ServiceBase
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if (components != null)
				    components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ServiceName = "KeyService";
		}

		private string strConnectString;
		public KeyService(string strSQLConnect)
		{
			strConnectString = strSQLConnect;

			// Sets the ServiceName the service control manager knows it by, and creates the
			// container that Dispose releases.
			InitializeComponent();
		}

		static void Main()
		{
			// Looks up the connection string entry named "KeyService" in the application
			// configuration; ServiceBase.Run then blocks while the service runs.
			ServiceBase.Run(new KeyService(ConfigurationManager.ConnectionStrings["KeyService"].ConnectionString));
		}

		protected override void OnStart(string[] args)
		{
		}

		protected override void OnStop()
		{
		}

      /// <summary>
      /// Write-only, so only later ConnectDB calls use the new string; connections already open
      /// keep the string they were opened with.
      /// </summary>
      public string ConnectString
      {
         set
         {
            strConnectString = value;
         }
      }

      // Functions
      public bool GetKeyValue(string strKeyId, out double fValue)
      {
         SqlConnection conn;
         if (ConnectDB(out conn))
         {
            bool bRet = GetKeyValueEx(strKeyId, out fValue, conn);
            conn.Close();
            return bRet;
         }
         // The out parameter must be set on every path, so a failed connection yields 0.0 together
         // with false.
         fValue = 0.0;
         return false;
      }
      public bool GetKeyValueEx(string strKeyId, out double fValue, SqlConnection conn)
      {
         SqlCommand cmd = new SqlCommand(
            "KV_GET",
            conn
            );
         cmd.CommandType = CommandType.StoredProcedure;
         cmd.Parameters.Add(
            new SqlParameter("KEY", strKeyId)
            );
         // VALUE and RET are output parameters that KV_GET fills; their Value fields are read only
         // after ExecuteNonQuery returns.
         SqlParameter paramValue = new SqlParameter("VALUE", SqlDbType.Float);
         paramValue.Direction = ParameterDirection.Output;
         cmd.Parameters.Add(paramValue);
         SqlParameter paramRet = new SqlParameter("RET", SqlDbType.Int);
         paramRet.Direction = ParameterDirection.Output;
         cmd.Parameters.Add(paramRet);
         cmd.ExecuteNonQuery();
         fValue = (double)paramValue.Value;
         int nValue = (int)paramRet.Value;
         // True only when the procedure sets RET to 0, so fValue can be set even when the lookup
         // reports failure.
         return nValue == 0;
      }

      public bool InsertKeyValue(string strKeyId, double fValue, string strText)
      {
         SqlConnection conn;
         if (ConnectDB(out conn))
         {
            InsertKeyValueEx(strKeyId, fValue, strText, conn);
            conn.Close();
            // True means only that the connection opened and the procedure ran without throwing,
            // since the Ex method returns nothing.
            return true;
         }
         return false;
      }
      public void InsertKeyValueEx(string strKeyId, double fValue, string strText, SqlConnection conn)
      {
         SqlCommand cmd = new SqlCommand(
            "KV_INSERT",
            conn
            );
         cmd.CommandType = CommandType.StoredProcedure;
         cmd.Parameters.Add(
            new SqlParameter("KEY", strKeyId)
            );
         cmd.Parameters.Add(
            new SqlParameter("VALUE", fValue)
            );
         cmd.Parameters.Add(
            new SqlParameter("TEXT", strText)
            );
         cmd.ExecuteNonQuery();
      }

      public bool IncreateKeyCount(string strKeyId)
      {
         SqlConnection conn;
         if (ConnectDB(out conn))
         {
            IncreateKeyCountEx(strKeyId, conn);
            conn.Close();
            return true;
         }
         return false;
      }
      public void IncreateKeyCountEx(string strKeyId, SqlConnection conn)
      {
         SqlCommand cmd = new SqlCommand(
            "KV_INCOUNT",
            conn
            );
         cmd.CommandType = CommandType.StoredProcedure;
         cmd.Parameters.Add(
            new SqlParameter("KEY", strKeyId)
            );
         cmd.ExecuteNonQuery();
      }

      public bool ClearKey()
      {
         SqlConnection conn;
         if (ConnectDB(out conn))
         {
            ClearKeyEx(conn);
            conn.Close();
            return true;
         }
         return false;
      }
      public void ClearKeyEx(SqlConnection conn)
      {
         SqlCommand cmd = new SqlCommand(
            "KV_CLEAR",
            conn
            );
         cmd.CommandType = CommandType.StoredProcedure;
         cmd.ExecuteNonQuery();
      }

      // DB操作
      public bool ConnectDB(out SqlConnection conn)
      {
         // Any exception from building or opening the connection is swallowed, conn becomes null
         // and false is returned, so callers must check the result before using conn.
         try
         {
            conn = new SqlConnection(strConnectString);
            conn.Open();
            return true;
         }
         catch
         {
            conn = null;
         }
         return false;
      }

	}
}
