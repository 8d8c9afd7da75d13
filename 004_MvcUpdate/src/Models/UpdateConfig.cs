/*
 * Holds a server name, a selected connection-string name and the matching connection string, all
 * loaded from application configuration when the object is constructed. Setting Server or DB
 * updates the in-memory value, then writes it into the root web.config appSettings (adding the key
 * if absent) and saves the file. RefreshSection makes ConfigurationManager reread appSettings, so
 * that later reads see a value saved this way.
 */
using System.Collections.Generic;
using System.Web;
using System.Configuration;
using System.Web.Configuration;

namespace MvcUpdate.Models
{
    public class UpdateConfig
    {
        public string Server
        {
            get
            {
                return strServer;
            }
            set
            {
                strServer = value;
                // OpenWebConfiguration("~") opens the application root configuration, and Save
                // writes the change back to disk.
                Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
                if(config.AppSettings.Settings["Server"] != null) 
                    config.AppSettings.Settings["Server"].Value = value; 
                else
                    config.AppSettings.Settings.Add("Server", value);
                config.Save();
            }
        }
        public string DB
        {
            get
            {
                return strDB;
            }
            set
            {
                strDB = value;
                // Recomputes the connection string from the new name; a name with no matching
                // entry leaves it empty.
                strConnecionString = ConfigurationManager.ConnectionStrings[strDB] != null ? ConfigurationManager.ConnectionStrings[strDB].ConnectionString : string.Empty;
                Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
                if (config.AppSettings.Settings["DB"] != null) 
                    config.AppSettings.Settings["DB"].Value = value;
                else
                    config.AppSettings.Settings.Add("DB", value);
                config.Save();
            }
        }
        
        public string ConnectString
        {
            get
            {
                return strConnecionString;
            }
        }

        public List<string> DBList 
        {
            get
            {
                return list;
            }
            set { list = value;}
        }
        private string strServer = string.Empty;
        private string strDB = string.Empty;
        private string strConnecionString = string.Empty;
        private List<string> list = new List<string>();


        public UpdateConfig()
        {
            if (ConfigurationManager.AppSettings["Server"] != null)
            {
                strServer = ConfigurationManager.AppSettings["Server"];
            }
            if (ConfigurationManager.AppSettings["DB"] != null)
            {
                strDB = ConfigurationManager.AppSettings["DB"];
                // A DB setting that names no connection string leaves ConnectString empty.
                if (ConfigurationManager.ConnectionStrings[strDB] != null)
                {
                    strConnecionString = ConfigurationManager.ConnectionStrings[strDB].ConnectionString;
                }
            }
            // Collects the name of every connection string ConfigurationManager can see, which can
            // include ones inherited from machine-level configuration.
            for(int i = 0; i < ConfigurationManager.ConnectionStrings.Count; i++)
            {
                list.Add(ConfigurationManager.ConnectionStrings[i].Name);
            }
        }

        public void RefreshSection()
        {
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
