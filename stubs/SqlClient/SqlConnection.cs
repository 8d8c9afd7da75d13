// Stand-in for SQL Server's client: a connection that opens MariaDB through MySqlConnector.
using System.Data.Common;
using MySqlConnector;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : DbConnection
    {
        private string connectionString = "";
        internal readonly MySqlConnection Inner = new MySqlConnection();

        public SqlConnection() { }
        public SqlConnection(string connectionString) { ConnectionString = connectionString; }

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value ?? ""; Inner.ConnectionString = Translate(connectionString); }
        }

        /// <summary>SQL Server keys to MariaDB's; keys MariaDB refuses (Integrated Security …) are dropped.</summary>
        internal static string Translate(string sqlServer)
        {
            var from = new DbConnectionStringBuilder { ConnectionString = sqlServer };
            var to = new MySqlConnectionStringBuilder { AllowUserVariables = true, SslMode = MySqlSslMode.None, CharacterSet = "utf8mb4" };
            foreach (string key in from.Keys)
            {
                string value = from[key].ToString();
                // Keys not listed here are dropped silently, while SqlClient throws
                // ArgumentException for a keyword it does not support.
                switch (key.ToLowerInvariant().Replace(" ", ""))
                {
                    case "server": case "datasource": case "address": case "addr": case "networkaddress":
                        string[] hostPort = value.Replace("tcp:", "").Split(',');
                        to.Server = hostPort[0];
                        if (hostPort.Length > 1) to.Port = uint.Parse(hostPort[1]);
                        break;
                    case "database": case "initialcatalog": to.Database = value; break;
                    case "userid": case "uid": case "user": to.UserID = value; break;
                    case "password": case "pwd": to.Password = value; break;
                    case "connecttimeout": case "connectiontimeout": to.ConnectionTimeout = uint.Parse(value); break;
                }
            }
            return to.ConnectionString;
        }

        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;

        public override void Open()
        {
            try
            {
                Inner.Open();
                using (var cmd = new MySqlCommand("SET SESSION sql_mode='MSSQL'", Inner))
                    cmd.ExecuteNonQuery();
            }
            catch (MySqlException e) { throw new SqlException(e); }
        }

        public override void Close() => Inner.Close();
        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        /// <summary>
        /// The transaction name is ignored here; SqlClient uses it to name the transaction.
        /// </summary>
        public SqlTransaction BeginTransaction(IsolationLevel level, string transactionName) => (SqlTransaction)BeginDbTransaction(level);
        public new SqlCommand CreateCommand() => new SqlCommand("", this);

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) =>
            new SqlTransaction(this, isolationLevel == IsolationLevel.Unspecified ? Inner.BeginTransaction() : Inner.BeginTransaction(isolationLevel));

        protected override DbCommand CreateDbCommand() => CreateCommand();

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
