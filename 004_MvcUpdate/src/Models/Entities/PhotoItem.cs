/*
 * Describes one photo for serialization. The constructor joins a folder path and file name into
 * src, uses the bare file name as desc, and copies src into thumb and large. Only src and desc
 * carry DataMember, and ToString writes those same two fields.
 */
using System.Runtime.Serialization;
using System.Web;

namespace MvcUpdate.Models.Entities
{
    [DataContract]
    public class PhotoItem
    {
        private string m_src;
        private string m_desc;
        private string m_thumb;
        private string m_large;

        [DataMember]
        public string src
        {
            get{ return this.m_src; }
            set{ this.m_src = value; }
        }
        [DataMember]
        public string desc
        {
            get { return this.m_desc; }
            set { this.m_desc = value; }
        }
        /// <summary>
        /// Has no DataMember, so contract serialization leaves thumb out, as it does large.
        /// </summary>
        public string thumb
        {
            get { return this.m_thumb; }
            set { this.m_thumb = value; }
        }
        public string large
        {
            get { return this.m_large; }
            set { this.m_large = value; }
        }

        public PhotoItem(string strPath,string strFileName)
        {
            // For "/photos" and "a.jpg", src becomes "/photos/a.jpg".
            this.src = string.Format("{0}/{1}",strPath,strFileName);
            this.desc = strFileName;
            this.thumb = this.src;
            this.large = this.src;

        }

        public override string ToString()
        {
            // The outer braces are concatenated, not formatted, because literal braces inside a
            // format string would need doubling.
            return "{" + string.Format("\"src\" : \"{0}\", \"desc\" : \"{1}\"",this.src,this.desc) + "}";
        }
    }
}
