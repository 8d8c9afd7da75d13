using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;

// One test at a time: the tests share MariaDB, the X display and Mono's process-wide
// configuration, which Db.Request swaps.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Test helpers: rows put straight into MariaDB through the stand-in, and a request context.</summary>
    static class Db
    {
        public const string ConnectionString = "Server=127.0.0.1;Database=proofs;User ID=proofs;Password=proofs";

        /// <summary>The first value SQL gives; the values after it are its parameters @p0, @p1, ….</summary>
        public static object Scalar(string sql, params object[] values)
        {
            using (var conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                return Command(sql, conn, values).ExecuteScalar();
            }
        }

        public static SqlCommand Command(string sql, SqlConnection conn, params object[] values)
        {
            var cmd = new SqlCommand(sql, conn);
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd;
        }

        private static readonly FieldInfo ConfigSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);

        // System.Web takes over the configuration once, when first used (a request or a Page):
        // that happens here, before any test reads a setting.
        static Db()
        {
            Request();
            HttpContext.Current = null;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void BeforeAnyTest() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Db).TypeHandle);

        /// <summary>
        /// A request context for code that reads HttpContext.Current. Outside a hosted site, Mono's
        /// System.Web then takes over ConfigurationManager and finds no settings: the test
        /// assembly's own configuration is put back; the test folder stands as the site's root.
        /// </summary>
        public static StringWriter Request(string page = "page.aspx", string query = "")
        {
            object config = ConfigSystem.GetValue(null);
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            var output = new StringWriter();
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest(page, query, output)); // from 127.0.0.1
            ConfigSystem.SetValue(null, config);
            return output;
        }

        public static string Unique() => Guid.NewGuid().ToString("N").Substring(0, 12);
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>net48 lacks it; the compiler only needs the name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
