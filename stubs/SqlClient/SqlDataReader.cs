// Stand-in for SQL Server's client: MariaDB's rows, with the .NET types SQL Server would give
// (MariaDB's BIGINT results such as count(*) come back as SQL Server's int).
using System.Collections;
using System.Data.Common;
using MySqlConnector;

namespace System.Data.SqlClient
{
    /// <summary>
    /// Wraps a MySqlConnector reader and passes every call straight through, except that GetValue,
    /// both indexers, GetValues and GetFieldType turn long, ulong and uint into int. SqlClient
    /// itself gives long for a bigint column. Here a value outside int's range makes
    /// Convert.ToInt32 throw OverflowException. Close runs the callback given at construction once.
    /// </summary>
    public sealed class SqlDataReader : DbDataReader
    {
        private readonly MySqlDataReader inner;
        private Action closed;

        internal SqlDataReader(MySqlDataReader inner, Action closed)
        {
            this.inner = inner;
            this.closed = closed;
        }

        internal static Type AsSqlServer(Type type) =>
            type == typeof(long) || type == typeof(ulong) || type == typeof(uint) ? typeof(int) : type;

        internal static object AsSqlServer(object value) =>
            value is long || value is ulong || value is uint ? System.Convert.ToInt32(value) : value;

        public override object GetValue(int ordinal) => AsSqlServer(inner.GetValue(ordinal));
        public override Type GetFieldType(int ordinal) => AsSqlServer(inner.GetFieldType(ordinal));
        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override void Close()
        {
            inner.Close();
            closed?.Invoke();
            closed = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }

        public override bool Read() => inner.Read();
        public override bool NextResult() => inner.NextResult();
        public override int Depth => inner.Depth;
        public override int FieldCount => inner.FieldCount;
        public override bool HasRows => inner.HasRows;
        public override bool IsClosed => inner.IsClosed;
        public override int RecordsAffected => inner.RecordsAffected;
        public override string GetName(int ordinal) => inner.GetName(ordinal);
        public override int GetOrdinal(string name) => inner.GetOrdinal(name);
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);
        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
        public override bool GetBoolean(int ordinal) => inner.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => inner.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => inner.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override DateTime GetDateTime(int ordinal) => inner.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => inner.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => inner.GetDouble(ordinal);
        public override float GetFloat(int ordinal) => inner.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => inner.GetInt16(ordinal);
        public override int GetInt32(int ordinal) => inner.GetInt32(ordinal);
        public override long GetInt64(int ordinal) => inner.GetInt64(ordinal);
        public override string GetString(int ordinal) => inner.GetString(ordinal);
        public override DataTable GetSchemaTable() => inner.GetSchemaTable();
        public override IEnumerator GetEnumerator() => new DbEnumerator(this, false);
    }
}
