/*
 * Carries the settings that the SQLCommon methods read: table, columns, paging, ordering, key and
 * filter text. Every member is a plain field-backed property, so unset references stay null and
 * numbers stay 0.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.UI.WebControls;
namespace Lantero.Common.DBAccess.VO
{
    /// <summary>
    /// SQLVO 是一个VO类，用于传递对数据库进行的操作所用的参数。
    /// </summary>
    public class SQLVO
    {
		public SQLVO()
		{
		}
        //页大小
        private long _PageSize;
        public long PageSize
        {
            get { return _PageSize; }
            set { _PageSize = value; }
        }

        //表名
        private string _TableName;
        public string TableName
        {
            get { return _TableName; }
            set { _TableName = value; }
        }
        //要取得数据的列名
        private ArrayList _Colname;

        /// <summary>
        /// The select and paged methods read these entries as column name strings, while UpData and
        /// UpDataProc cast each one to ListItem, with the column in Text and the value in Value.
        /// </summary>
        public ArrayList Colname
        {
            get { return _Colname; }
            set { _Colname = value; }
        }
        //对列付的值
        private ArrayList _ColnameValue;

        public ArrayList ColnameValue
        {
            get { return _ColnameValue; }
            set { _ColnameValue = value; }
        }
        //排序使用的列
        private string _OrderColname;

        /// <summary>
        /// A null value omits ORDER BY in GetData, and an empty one means order by ROWID.
        /// </summary>
        public string OrderColname
        {
            get { return _OrderColname; }
            set { _OrderColname = value; }
        }
        //先有的页数
        private long _PageIndex;

        /// <summary>
        /// One-based, since page 1 starts at offset (1 - 1) * PageSize = 0. The paged queries reset
        /// it to 1 when the page would start past the last row.
        /// </summary>
        public long PageIndex
        {
            get { return _PageIndex; }
            set { _PageIndex = value; }
        }
        //记录集排序方式 asc or desc
        private long _OrderBy;

        public long OrderBy
        {
            get { return _OrderBy; }
            set { _OrderBy = value; }
        }
        //要做为条件的值唯一值
        private string _ROWID;

        /// <summary>
        /// Counted by the paged queries, used as their sort column when OrderColname is empty, and
        /// used as the key column of UpData's WHERE.
        /// </summary>
        public string ROWID
        {
            get { return _ROWID; }
            set { _ROWID = value; }
        }
        //条件的值
        private string _ROWIDValue;

        public string ROWIDValue
        {
            get { return _ROWIDValue; }
            set { _ROWIDValue = value; }
        }
        //自已写的where 条件
        private string _SQLWhere;

        /// <summary>
        /// Appended after "where 1=1 " or after UpData's key condition, so there it should be empty
        /// or start with a connective such as " and". DelDate instead uses it as the whole
        /// condition.
        /// </summary>
        public string SQLWhere
        {
            get { return _SQLWhere; }
            set { _SQLWhere = value; }
        }

        // 要显示的Table中的所有字段，因为T是字段key，所以可能有顺序问题
        private List<string> _ColumnsT;
        public List<string> ColumnsT
        {
            get { return _ColumnsT; }
            set { _ColumnsT = value; }
        }

        // 检索的Where条件语句
        private List<List<string>> _ColumnsAllInfo;
        public List<List<string>> ColumnsAllInfo
        {
            get { return _ColumnsAllInfo; }
            set { _ColumnsAllInfo = value; }
        }

        // 检索的Where条件语句
        private Dictionary<string, string> _ColumnsAndValue;
        public Dictionary<string, string> ColumnsAndValue
        {
            get { return _ColumnsAndValue; }
            set { _ColumnsAndValue = value; }
        }
        // 排序方式
        private Dictionary<string, string> _OrderColumns;
        public Dictionary<string, string> OrderColumns
        {
            get { return _OrderColumns; }
            set { _OrderColumns = value; }
        }
    }
}
