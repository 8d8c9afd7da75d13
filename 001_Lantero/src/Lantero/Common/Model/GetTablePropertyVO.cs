/*
 * Groups the Web Forms controls of a database-connection page so they travel as one object: text
 * boxes for server, database, user and password, drop-downs for the table list and database type,
 * a message label and an output repeater.
 */
using System.Web;
using System.Data.Sql;
using System.Data.SqlClient;

using System.Web.UI.WebControls;

namespace Lantero.Common.Model
{
    public class GetTablePropertyVO
    {
        /// <summary>
        /// These fields hold the controls themselves, not their values, so a read through them sees
        /// whatever the control holds at that moment.
        /// </summary>
        private TextBox _ServerName;
        private TextBox _DBName;
        private TextBox _UserName;
        private TextBox _Password;
        private DropDownList _TableList;
        private Label _lbCheckAlert;
        private DropDownList _DBType;
        private Repeater _Bindrpt;

        /// <summary>
        /// 服务器名称
        /// </summary>
        public TextBox ServerName { get => _ServerName; set => _ServerName = value; }
        /// <summary>
        /// 数据库名称
        /// </summary>
        public TextBox DBName { get => _DBName; set => _DBName = value; }
        /// <summary>
        /// 用户名
        /// </summary>
        public TextBox UserName { get => _UserName; set => _UserName = value; }
        /// <summary>
        /// 密码
        /// </summary>
        public TextBox Password { get => _Password; set => _Password = value; }
        /// <summary>
        /// 表列表
        /// </summary>
        public DropDownList TableList { get => _TableList; set => _TableList = value; }
        /// <summary>
        /// 验证
        /// </summary>
        public Label lbCheckAlert { get => _lbCheckAlert; set => _lbCheckAlert = value; }
        /// <summary>
        /// 数据库类型
        /// </summary>
        public DropDownList DBType { get => _DBType; set => _DBType = value; }
        /// <summary>
        /// 绑定控件
        /// </summary>
        public Repeater Bindrpt { get => _Bindrpt; set => _Bindrpt = value; }
    }
}
