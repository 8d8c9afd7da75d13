/*
 * Holds an app id, app secret, encoding AES key and token as private strings set by initialisers.
 */
using System.Web;

namespace MvcUpdate.Models
{
    public class WeixinApp
    {
        private string AppId = "YOUR_APP_ID";
        private string strAppSecret = "YOUR_APP_SECRET";
        private string strEncodingAESKey = "YOUR_ENCODING_AES_KEY";
        private string strToken = "YOUR_TOKEN";
    }
}
