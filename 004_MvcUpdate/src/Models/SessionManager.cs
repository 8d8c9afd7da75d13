/*
 * Reads and writes per-user login values in the ASP.NET session of the HttpContextBase passed to
 * the constructor, using one fixed key per property. Every getter returns string.Empty rather than
 * null when the context is null, the key is missing or the stored value's text is empty, so
 * callers can test Length without a null check. Setters store values through Session.Add and do
 * nothing when there is no context. Login state comes entirely from the TokenId entry: IsLogined
 * and IsTimeout both test it, and Clear wipes every entry at once.
 */
using System.Web;
using System.Web.SessionState;

namespace MvcUpdate.Models
{
    public class SessionManager
    {
        /// <summary>
        /// Session key names. Each property reads and writes under exactly one of these, so
        /// changing a string here changes where stored data is found.
        /// </summary>
        private const string strTokenId = "TokenId";
        private const string strUserName = "UserName";
        private const string strLoginName = "LoginName";
        private const string strRoleName = "RoleName";
        private const string strStaffName = "StaffName";
        private const string strCompanyId = "CompanyId";
        private const string strCompanyName = "CompanyName";
        private const string strCompanyTypeName = "CompanyTypeName";
        private const string strCompanyCode = "CompanyCode";

        /// <summary>
        /// Holds null when the manager is built with null. Every member except IsTimeout tests it
        /// before touching Session.
        /// </summary>
        private HttpContextBase content = null; 
        
        public SessionManager(HttpContextBase ctx)
        {
            content = ctx;
        }

        /// <summary>
        /// Relies on TokenId returning an empty string rather than null, which its getter ensures.
        /// </summary>
        public bool IsLogined() { return TokenId.Length > 0; }

        /// <summary>
        /// Removes every session entry, not just the token, so afterwards all properties read as
        /// empty and IsLogined is false.
        /// </summary>
        public void Clear()
        {
            if (content != null)
            {
                content.Session.Clear();
            }
        }

        /// <summary>
        /// True when the token entry is missing or its text is empty. This is the same test as
        /// !IsLogined, but it reads Session directly.
        /// </summary>
        public bool IsTimeout
        {
            get
            {
                return content.Session[strTokenId] == null ||
                    !(content.Session[strTokenId].ToString().Length > 0);
            }
        }

        public string TokenId
        {
            get
            {
                // The stored object is turned into text with ToString, so a non-string value comes
                // back as its string form.
                if (content != null)
                {  if (content.Session[strTokenId]!=null && content.Session[strTokenId].ToString().Length > 0)  return content.Session[strTokenId].ToString(); }
                return string.Empty;
            }
            set
            {
                if(content != null)
                {
                    // Session.Add overwrites any existing entry under the same key. Storing null
                    // or "" makes the getter return empty, the same as never having set it.
                    content.Session.Add(strTokenId, value);
                }
            }
        }

        public string LoginName
        {
            get
            {
                if (content != null)
                {
                    if (content.Session[strLoginName] != null && content.Session[strLoginName].ToString().Length > 0) return content.Session[strLoginName].ToString();
                }
                return string.Empty;
            }
            set
            {
                if (content != null)
                {
                    content.Session.Add(strLoginName, value);
                }
            }
        }

        public string UserName
        {
            get
            {
                if (content != null)
                {
                    if (content.Session[strUserName] != null && content.Session[strUserName].ToString().Length > 0) return content.Session[strUserName].ToString();
                }
                return string.Empty;
            }
            set
            {
                if (content != null)
                {
                    content.Session.Add(strUserName, value);
                }
            }
        }

        public string RoleName
        {
            get
            {
                if (content != null)
                {
                    if (content.Session[strRoleName] != null && content.Session[strRoleName].ToString().Length > 0) return content.Session[strRoleName].ToString();
                }
                return string.Empty;
            }
            set
            {
                if (content != null)
                {
                    content.Session.Add(strRoleName, value);
                }
            }
        }
        public string StaffName 
        {
            get
            {
                if (content != null)
                {
                    if (content.Session[strStaffName] != null && content.Session[strStaffName].ToString().Length > 0) return content.Session[strStaffName].ToString();
                }
                return string.Empty;
            }
            set
            {
                if (content != null)
                {
                    content.Session.Add(strStaffName, value);
                }
            }
        }
        public string CompanyName 
        {
            get
            {
                if (content != null)
                {
                    if (content.Session[strCompanyName] != null && content.Session[strCompanyName].ToString().Length > 0) return content.Session[strCompanyName].ToString();
                }
                return string.Empty;
            }
            set
            {
                if (content != null)
                {
                    content.Session.Add(strCompanyName, value);
                }
            }
        }
        public string CompanyId 
        {
            get
            {
                if (content != null)
                {
                    // Kept as a string like every other property; no conversion to a number
                    // happens here.
                    if (content.Session[strCompanyId] != null && content.Session[strCompanyId].ToString().Length > 0) return content.Session[strCompanyId].ToString();
                }
                return string.Empty;
            }
            set
            {
                if (content != null)
                {

                    content.Session.Add(strCompanyId, value);
                }
            }
        }

        public string CompanyCode
        {
            get
            {
                if (content != null)
                {
                    if (content.Session[strCompanyCode] != null && content.Session[strCompanyCode].ToString().Length > 0) return content.Session[strCompanyCode].ToString();
                }
                return string.Empty;
            }
            set
            {
                if (content != null)
                {

                    // Follows the same pattern as CompanyId: the value is set through Session.Add
                    // and ignored when there is no context.
                    content.Session.Add(strCompanyCode, value);
                }
            }
        }

        public string CompanyTypeName
        {
            get
            {
                if (content != null)
                {
                    if (content.Session[strCompanyTypeName] != null && content.Session[strCompanyTypeName].ToString().Length > 0) 
                        return content.Session[strCompanyTypeName].ToString();
                }
                return string.Empty;
            }
            set
            {
                if (content != null)
                {

                    content.Session.Add(strCompanyTypeName, value);
                }
            }
        }
    }
}
