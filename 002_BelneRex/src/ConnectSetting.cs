/*
 * Holds database connection settings and turns them into a connection string through ToString.
 * Callers set the fields, or pick the database type from text with ParseDBType, then call
 * ToString. ToString builds a string from the separate fields when DSN is short, returns DSN as it
 * stands when it names both a user and a password, and otherwise passes DSN to SetStr.GetEndStr.
 */
namespace BelneRex
{
    using Lantero.Common.FilterString;
    using System;

    internal class ConnectSetting
    {
        /// <summary>
        /// SQL Server is the default, so ToString uses the server/database format until DBType or
        /// ParseDBType changes it.
        /// </summary>
        private enumDBType enumType = enumDBType.enumSQLServer;
        private string strDSN = string.Empty;
        private string strPassword = string.Empty;
        private string strServer = string.Empty;
        private string strUserName = string.Empty;

        public ConnectSetting()
        {
        }

        public void ParseDBType(string strDBType)
        {
            // The match ignores case under the current culture. Any other text, including empty,
            // selects SQL Server. A null argument throws here.
            if (strDBType.Equals("ORACLE", StringComparison.CurrentCultureIgnoreCase))
            {
                this.enumType = enumDBType.enumOracle;
            }
            else if (strDBType.Equals("ODBC", StringComparison.CurrentCultureIgnoreCase))
            {
                this.enumType = enumDBType.enumODBC;
            }
            else
            {
                this.enumType = enumDBType.enumSQLServer;
            }
        }

        public enumDBType DBType
        {
            get
            {
                return this.enumType;
            }
            set
            {
                this.enumType = value;
            }
        }

        public string DSN
        {
            get
            {
                return this.strDSN;
            }
            set
            {
                this.strDSN = value;
            }
        }

        public string Password
        {
            get
            {
                return this.strPassword;
            }
            set
            {
                this.strPassword = value;
            }
        }

        public string Server
        {
            get
            {
                return this.strServer;
            }
            set
            {
                this.strServer = value;
            }
        }

        /// <summary>
        /// A null DSN makes this method throw at the Length check. For example, DSN "sales" with
        /// SQL Server gives "server=S;User ID=U;Password=P;database=sales;".
        /// </summary>
        public override string ToString()
        {
            // A DSN shorter than 10 characters is treated as a name rather than a full connection
            // string, so one is built from the separate fields.
            if (this.strDSN.Length < 10)
            {
                if (this.enumType == enumDBType.enumSQLServer)
                {
                    // The placeholders are out of order on purpose: {1} is DSN, used here as the
                    // database name.
                    return string.Format("server={0};User ID={2};Password={3};database={1};", this.strServer, this.strDSN, this.strUserName, this.strPassword);
                }
                // Oracle and ODBC both take this form, with DSN as the data source.
                return string.Format("Data Source={0};User={1};Password={2}", this.strDSN, this.strUserName, this.strPassword);
            }
            // Each IndexOf must be above 0, so a DSN that begins with "User" or "Password" fails
            // this test and goes on to GetEndStr.
            if ((this.strDSN.IndexOf("User", StringComparison.CurrentCultureIgnoreCase) > 0) && (this.strDSN.IndexOf("Password", StringComparison.CurrentCultureIgnoreCase) > 0))
            {
                return this.strDSN;
            }
            return new SetStr().GetEndStr(this.strDSN);
        }

        public string UserName
        {
            get
            {
                return this.strUserName;
            }
            set
            {
                this.strUserName = value;
            }
        }

        /// <summary>
        /// ODBC comes first, so it is the value 0 and default(enumDBType), unlike the field's SQL
        /// Server initializer.
        /// </summary>
        public enum enumDBType
        {
            enumODBC,
            enumOracle,
            enumSQLServer
        }
    }
}
