/*
 * Groups the settings of a listing query as plain get/set properties with no logic: columns in
 * display order, column/value filters, sort column and direction, table, extra filter text, key
 * column and value, and page number and size. Unset references stay null and the page fields stay
 * 0.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;

namespace Lantero.Common.Model
{
    public class SQLProfile
    {
        // 要显示的Table中都所有字段，因为T是字段key，适合字段的顺序
        private List<string> _LIST_ALL_COLUMNS;
        public List<string> LIST_ALL_COLUMNS
        {
            get { return _LIST_ALL_COLUMNS; }
            set { _LIST_ALL_COLUMNS = value; }
        }

        // 检索时条件
        private Dictionary<string, string> _COLUMNS_AND_VALUE;
        /// <summary>
        /// Keys and values are both strings, and as a Dictionary it allows each column only once.
        /// </summary>
        public Dictionary<string, string> COLUMNS_AND_VALUE
        {
            get { return _COLUMNS_AND_VALUE; }
            set { _COLUMNS_AND_VALUE = value; }
        }
        

        // 排序时使用那个字段
        private string _SORT_ORDER_COLUMN;
        public string SORT_ORDER_COLUMN
        {
            get { return _SORT_ORDER_COLUMN; }
            set { _SORT_ORDER_COLUMN = value; }
        }

        // 排序方式
        private string _SORT_BY_DESC_OR_ASC;
        /// <summary>
        /// Held as a string, unlike SQLVO.OrderBy, which is numeric.
        /// </summary>
        public string SORT_BY_DESC_OR_ASC
        {
            get { return _SORT_BY_DESC_OR_ASC; }
            set { _SORT_BY_DESC_OR_ASC = value; }
        }
        
        // 表名
        private string _TABLE_NAME;
        public string TABLE_NAME
        {
            get { return _TABLE_NAME; }
            set { _TABLE_NAME = value; }
        }


        // 检索条件过滤语句：比如'and user_id = 1'这种语句
        private string _SQL_WHERE_FILTER;
        /// <summary>
        /// The sample 'and user_id = 1' begins with a connective, so this text is meant to follow
        /// an existing condition rather than stand alone.
        /// </summary>
        public string SQL_WHERE_FILTER
        {
            get { return _SQL_WHERE_FILTER; }
            set { _SQL_WHERE_FILTER = value; }
        }
        // 主键列／字段名
        private string _PRIMARY_KEY_COLUMN;
        public string PRIMARY_KEY_COLUMN
        {
            get { return _PRIMARY_KEY_COLUMN; }
            set { _PRIMARY_KEY_COLUMN = value; }
        }

        // 主键列／字段值 ： 是用来做检索面S3的特定一行数据时，检索条件
        private string _PRIMARY_KEY_VALUE;
        public string PRIMARY_KEY_VALUE
        {
            get { return _PRIMARY_KEY_VALUE; }
            set { _PRIMARY_KEY_VALUE = value; }
        }
        
        // 要检索数据页号： 当结果数据量为总数据量为100行，而每页显示20行时，点击页3
        private long _CURRENT_PAGE_NUMBER;
        /// <summary>
        /// In the sample of 100 rows at 20 per page there are 100 / 20 = 5 pages, so page numbers
        /// in that case run up to 5.
        /// </summary>
        public long CURRENT_PAGE_NUMBER
        {
            get { return _CURRENT_PAGE_NUMBER; }
            set { _CURRENT_PAGE_NUMBER = value; }
        }

        // 每页显示数据量
        private long _PAGE_LIST_DATA_SIZE;
        public long PAGE_LIST_DATA_SIZE
        {
            get { return _PAGE_LIST_DATA_SIZE; }
            set { _PAGE_LIST_DATA_SIZE = value; }
        }
    }
}
