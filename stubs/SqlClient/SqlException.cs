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
            HResult = inner.HResult;
        }
    }
}
