// Stand-in for SQL Server's client: a command run on MariaDB through MySqlConnector, its T-SQL
// rewritten where MariaDB refuses it (TSql.cs) and its results typed as SQL Server types them.
using System.Data.Common;
using System.Linq;
using MySqlConnector;

namespace System.Data.SqlClient
{
    public sealed class SqlCommand : DbCommand
    {
        private SqlConnection connection;
        private SqlTransaction transaction;
        private readonly SqlParameterCollection parameters = new SqlParameterCollection();

        public SqlCommand() { }
        public SqlCommand(string cmdText) { CommandText = cmdText; }
        public SqlCommand(string cmdText, SqlConnection connection) : this(cmdText) { this.connection = connection; }
        public SqlCommand(string cmdText, SqlConnection connection, SqlTransaction transaction) : this(cmdText, connection) { this.transaction = transaction; }

        public override string CommandText { get; set; } = "";
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        /// <summary>
        /// Defaults to None here, while SqlClient's SqlCommand defaults UpdatedRowSource to Both.
        /// </summary>
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new SqlConnection Connection { get { return connection; } set { connection = value; } }
        public new SqlTransaction Transaction { get { return transaction; } set { transaction = value; } }
        public new SqlParameterCollection Parameters => parameters;

        protected override DbConnection DbConnection { get { return connection; } set { connection = (SqlConnection)value; } }
        protected override DbTransaction DbTransaction { get { return transaction; } set { transaction = (SqlTransaction)value; } }
        protected override DbParameterCollection DbParameterCollection => parameters;
        protected override DbParameter CreateDbParameter() => new SqlParameter();
        /// <summary>
        /// Cancel and Prepare do nothing in this stub, whereas SqlClient's Cancel tries to stop a
        /// running command and its Prepare prepares the command on the server.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }

        public override int ExecuteNonQuery() => Run(cmd => cmd.ExecuteNonQuery());
        public override object ExecuteScalar() => Run(cmd => SqlDataReader.AsSqlServer(cmd.ExecuteScalar()));
        public new SqlDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);
        public new SqlDataReader ExecuteReader(CommandBehavior behavior)
        {
            MySqlCommand cmd = Begin();
            try { return new SqlDataReader(cmd.ExecuteReader(behavior), () => End(cmd)); }
            catch (MySqlException e) { throw new SqlException(e); }
        }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);

        private T Run<T>(Func<MySqlCommand, T> execute)
        {
            MySqlCommand cmd = Begin();
            try
            {
                T result = execute(cmd);
                End(cmd);
                return result;
            }
            catch (MySqlException e) { throw new SqlException(e); }
        }

        private SqlParameter ReturnValue => parameters.Items.FirstOrDefault(p => p.Direction == ParameterDirection.ReturnValue);

        /// <summary>
        /// MariaDB's procedures return no value: one that stands in for a T-SQL procedure with
        /// RETURN sets the session variable @RETURN_VALUE instead, read back into the parameter.
        /// </summary>
        private MySqlCommand Begin()
        {
            // Falls back to the transaction's connection when Connection is unset; SqlClient
            // instead throws InvalidOperationException for an unset Connection.
            SqlConnection conn = connection ?? transaction?.Connection;
            if (conn == null) throw new InvalidOperationException("ExecuteNonQuery: Connection property has not been initialized.");
            var cmd = new MySqlCommand(CommandType == CommandType.Text ? TSql.Rewrite(CommandText) : CommandText, conn.Inner, transaction?.Inner)
            {
                CommandType = CommandType,
                CommandTimeout = CommandTimeout,
            };
            foreach (SqlParameter p in parameters.Items.Where(p => p.Direction != ParameterDirection.ReturnValue))
            {
                var inner = new MySqlParameter(p.MariaDbName, p.Value ?? DBNull.Value) { Direction = p.Direction };
                if (p.Direction != ParameterDirection.Input) inner.DbType = p.DbType;
                cmd.Parameters.Add(inner);
            }
            if (ReturnValue != null)
                using (var reset = new MySqlCommand("SET @RETURN_VALUE = 0", conn.Inner, transaction?.Inner))
                    reset.ExecuteNonQuery();
            return cmd;
        }

        private void End(MySqlCommand cmd)
        {
            foreach (SqlParameter p in parameters.Items.Where(p => p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput))
                p.Value = SqlDataReader.AsSqlServer(cmd.Parameters[p.MariaDbName].Value);
            SqlParameter ret = ReturnValue;
            if (ret != null && cmd.Connection.State == ConnectionState.Open)
                using (var read = new MySqlCommand("SELECT @RETURN_VALUE", cmd.Connection, cmd.Transaction))
                    ret.Value = System.Convert.ToInt32(read.ExecuteScalar());
        }
    }
}
