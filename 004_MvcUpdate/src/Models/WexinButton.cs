/*
 * Describes one menu button with a type, name and key. sub_button lets buttons nest, and it stays
 * null until assigned, because the constructor does not set it.
 */
using System.Collections.Generic;
using System.Web;

namespace MvcUpdate.Models
{
    public class WexinButton
    {
        public string type { get; set; }
        public string name { get; set; }
        public string key { get; set; }
        public List<WexinButton> sub_button { get; set; }
        public WexinButton(string strType,string strName,string strKey)
        {
            type = strType;
            name = strName;
            key = strKey;
        }
    }
}
