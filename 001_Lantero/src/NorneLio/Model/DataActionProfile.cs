/*
 * Holds the state of one paged, sortable list: columns, filter and URL text builders, sort and key
 * settings, paging counters and display options. The defaults are page 1, one total page,
 * descending order and five page buttons. Two field initializers read the current request's query
 * string, so an instance can only be created while HttpContext.Current is set.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using Lantero.Common.FilterString;


namespace NorneLio.Model
{
    /// <summary>
    /// For "sysob" and "sysld", an absent parameter, or one that SafeRequest.FilterInt turns into
    /// an empty string, yields -1. Otherwise the filtered text is parsed with int.Parse into
    /// ORDER_BY_URL_DATA and PAGE_LIST_URL_DATA respectively.
    /// </summary>
    public class DataActionProfile
    {
        // 要显示的Table中都所有字段，因为T是字段key，适合字段的顺序
        public List<string> LIST_COLUMNS = new List<string>();     
        
        // get方式传上来的url参数
        public StringBuilder GET_URL_DATA = new StringBuilder();
        
        // 按什么排序
        public string ORDER_BY_COLUMN = "" ;        
        
        // 检索时条件
        public StringBuilder LIST_DATA_WHERE_INFO = new StringBuilder();
        
        // 主键条件column
        public string PRIMARY_KEY_NAME;
        
        // 主键条件col value
        public string PRIMARY_KEY_VALUE;
        
        // 检索显示页号 => 当总数据量是100，而检索结果按Page显示时，需要设置这个变量，表示当前处于第几页
        public long CURRENT_PAGE_NUMBER = 1;
        
        // 每页显示数据量
        public int PAGE_LIST_DATA_SIZE;
        
        // 排序方式
        public int ORDER_BY_URL_DATA = HttpContext.Current.Request.QueryString["sysob"] != null ?
            (SafeRequest.FilterInt(HttpContext.Current.Request.QueryString["sysob"].ToString(), "") == "" ? -1 : 
             int.Parse(SafeRequest.FilterInt(HttpContext.Current.Request.QueryString["sysob"].ToString(), ""))) : -1;

        // 排序方式
        public int DATA_ORDER_BY_DESC_OR_ASC = 1;           //0是升序(von a to z)  1是降序(von z to a)

        // 检索结果的总页数大小
        public long TOTAL_PAGE_SIZE = 1;
        
        // 检索出来的总数据大小 -- 是待返回的数据总和，而不一定是要显示出来的数据总和
        public long TOTAL_DATA_SIZE = 0;


        // 显示前后几页的数据
        public int EVERY_PAGE_LIST_PAGEBUTTON_SIZE = 5;
        
        // get方式传上来的url参数
        public int PAGE_LIST_URL_DATA = HttpContext.Current.Request.QueryString["sysld"]!=null?
            (SafeRequest.FilterInt(HttpContext.Current.Request.QueryString["sysld"].ToString(),"")==""?-1:
             int.Parse(SafeRequest.FilterInt(HttpContext.Current.Request.QueryString["sysld"].ToString(),""))):-1;

        // 检索的表名
        public string TABLE_NAME;

        // 修改一页要显示的数据的语句所在行的背景色
        public string CHANGE_PAPGE_LIST_MENU_BGCOLOR = "#DDECFE";

        // 对检索结果排序是否可以
        public bool ORDER_BY_VISIBLE = false;

        // 可以改变一页显示的数据量
        public bool CHANGE_PAGE_LIST_SIZE_VISIBLE = false;
    }
}
