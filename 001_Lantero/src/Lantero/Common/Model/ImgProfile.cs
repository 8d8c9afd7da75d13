/*
 * Reads the ImgFolderPath app setting once, on first use of the class; a missing key makes
 * ToString fail on null and the type fails to initialise.
 */
namespace Lantero.Common.Model
{
    public class ImgProfile
    {
        /// <summary>
        /// 系统头像存储路径
        /// </summary>
        public static string SYS_IMG_FOLDER_PATH = System.Configuration.ConfigurationManager.AppSettings["ImgFolderPath"].ToString();

        public ImgProfile()
        {

        }
    }
}
