using System.Collections.Generic;
using System.Web;
using System.Configuration;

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
                if(ConfigurationManager.AppSettings["Server"] != null) 
                    ConfigurationManager.AppSettings["Server"] = value; 
                else
                    ConfigurationManager.AppSettings.Add("Server", value);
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
                if (ConfigurationManager.AppSettings["DB"] != null) 
                    ConfigurationManager.AppSettings["DB"] = value;
                else
                    ConfigurationManager.AppSettings.Add("DB", value);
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
                if (ConfigurationManager.ConnectionStrings[strDB] != null)
                {
                    strConnecionString = ConfigurationManager.ConnectionStrings[strDB].ConnectionString;
                }
            }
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
