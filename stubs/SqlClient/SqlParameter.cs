// Stand-in for SQL Server's client: a command parameter, handed to MySqlConnector on execution.
using System.Data.Common;

namespace System.Data.SqlClient
{
    /// <summary>
    /// Holds a parameter's name, value and settings for MySqlConnector. Setting SqlDbType picks a
    /// DbType, with String for any type not listed. Unlike SqlClient, setting DbType leaves
    /// SqlDbType unchanged, and the name-and-value constructor infers no type from the value, so
    /// DbType stays String. MariaDbName adds a leading '@' when the name lacks one.
    /// </summary>
    public sealed class SqlParameter : DbParameter
    {
        private string name = "";
        private object value;
        private SqlDbType sqlDbType = SqlDbType.NVarChar;
        private DbType dbType = DbType.String;

        public SqlParameter() { }

        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public SqlParameter(string parameterName, SqlDbType dbType) : this(parameterName, dbType, 0) { }

        public SqlParameter(string parameterName, SqlDbType dbType, int size)
        {
            ParameterName = parameterName;
            SqlDbType = dbType;
            Size = size;
        }

        public SqlParameter(string parameterName, SqlDbType dbType, int size, ParameterDirection direction, bool isNullable,
            byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value) : this(parameterName, dbType, size)
        {
            Direction = direction;
            IsNullable = isNullable;
            Precision = precision;
            Scale = scale;
            SourceColumn = sourceColumn;
            SourceVersion = sourceVersion;
            Value = value;
        }

        public SqlDbType SqlDbType
        {
            get { return sqlDbType; }
            set
            {
                sqlDbType = value;
                switch (value)
                {
                    case SqlDbType.Int: dbType = DbType.Int32; break;
                    case SqlDbType.BigInt: dbType = DbType.Int64; break;
                    case SqlDbType.SmallInt: dbType = DbType.Int16; break;
                    case SqlDbType.TinyInt: dbType = DbType.Byte; break;
                    case SqlDbType.Bit: dbType = DbType.Boolean; break;
                    case SqlDbType.Float: dbType = DbType.Double; break;
                    case SqlDbType.Real: dbType = DbType.Single; break;
                    case SqlDbType.Decimal: case SqlDbType.Money: dbType = DbType.Decimal; break;
                    case SqlDbType.DateTime: case SqlDbType.SmallDateTime: case SqlDbType.Date: dbType = DbType.DateTime; break;
                    case SqlDbType.UniqueIdentifier: dbType = DbType.Guid; break;
                    case SqlDbType.Image: case SqlDbType.VarBinary: case SqlDbType.Binary: dbType = DbType.Binary; break;
                    default: dbType = DbType.String; break;
                }
            }
        }

        public override DbType DbType { get { return dbType; } set { dbType = value; } }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get { return name; } set { name = value ?? ""; } }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = "";
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get { return value; } set { this.value = value; } }
        public override void ResetDbType() { SqlDbType = SqlDbType.NVarChar; }

        /// <summary>The name as MariaDB takes it: with one leading '@'.</summary>
        internal string MariaDbName => name.StartsWith("@") ? name : "@" + name;
    }
}
