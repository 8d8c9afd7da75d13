// Stand-in for SQL Server's client: MariaDB's errors, thrown as SqlException.
using System.Data.Common;
using MySqlConnector;

namespace System.Data.SqlClient
{
    [Serializable]
    public sealed class SqlException : DbException
    {
        internal SqlException(MySqlException inner) : base(inner.Message, inner)
        {
            Number = inner.Number;
            HResult = inner.HResult;
        }

        /// <summary>MariaDB's error number.</summary>
        public int Number { get; }
    }
}
