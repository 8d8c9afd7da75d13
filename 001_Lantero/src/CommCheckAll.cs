/*
 * Validates a list of CommCheckObj field settings on the server and reports failures to the
 * browser as written script blocks. checkAllInput walks the items in order and stops at the first
 * failure. It hands the message and the element id (objFristName plus the item name) to
 * setErrJsMsg, which appends both to pubErrMsg and pubErrObj and then writes an alert-and-focus
 * script. When isAjaxCheck is true, the methods that test it write nothing, and getAjaxCheckEval
 * returns the alert text built from the collected messages. createClientCheckObjectArray emits the
 * same item settings as a JavaScript array.
 */
using System;
using System.Collections;
using System.Web;
using System.Text.RegularExpressions;
using System.Web.UI;

/// <summary>
///功能：检测使用定化固定的检测函数
/// </summary>

public class CommCheckAll:Page
{
    /// <summary>
    /// Prefix joined to each item's name to form the client element id, used both for focus and in
    /// the emitted array.
    /// </summary>
    public string objFristName = "" ;
    /// <summary>
    /// Messages only accumulate in this class, so each alert written by showErrJsMsg repeats every
    /// message recorded earlier.
    /// </summary>
    public ArrayList pubErrMsg = new ArrayList() ;     //错误消息数组
    /// <summary>
    /// Kept parallel to pubErrMsg; only index 0 is read, to choose the field that gets focus.
    /// </summary>
    public ArrayList pubErrObj = new ArrayList() ;     //错误消息焦点数组

    /// <summary>
    /// 按数组方式依设置逐项做基本检测
    /// </summary>
    /// <param name="objArr">检测数组集</param>
    /// <returns>是否存错(true:没有错误,false:有错误)</returns>
    public bool checkAllInput( ArrayList objArr )
    {
        // 检测选项
        //       null:必须不为空；
        //       num :必须是数字
        //       tel : 检查是一个正常的电话号码
        //           1、只能由数字和"-"组成
        //           2、长度不小于7位
        //       email : 检查是一个正常的Email地址格式

        Regex objRegex;
        // Items are checked in list order, and each item's rules run in the fixed order null,
        // custom pattern, email, tel, num. The first failing rule returns false, so later rules
        // and items go unchecked and at most one message is added per call.
        foreach(CommCheckObj objItem in objArr)
        {
            // 字段为空检测
            if( ((objItem.chkItem+",").IndexOf(",null,")>=0) 
                && (string.IsNullOrEmpty(objItem.chkValue)))
            {
                // Reached when chkItem with a comma appended contains ",null,", so ",null,tel"
                // becomes ",null,tel,", and the value is null or empty.
                setErrJsMsg(objItem.chkObjName + "不能是空。",objFristName + objItem.name) ;
                return false ;
            }

            // 字段检测
            if( !string.IsNullOrEmpty(objItem.chkRegax))
            {
                // chkRegax describes forbidden content: any match in a non-empty value fails the
                // item, so a pattern such as [<>] rejects a value holding either character. Empty
                // values skip this check.
                objRegex = new Regex( objItem.chkRegax);        // 检测非法字符
                if( !string.IsNullOrEmpty(objItem.chkValue) && (objRegex.IsMatch( objItem.chkValue )))
                {
                    setErrJsMsg(objItem.chkObjName + "输入非法字符。",objFristName + objItem.name) ;
                    return false ;
                }
            }

            // EMail检测
            if( ((objItem.chkItem+",").IndexOf(",email,")>=0)
                && !string.IsNullOrEmpty(objItem.chkValue) )
            {
                objRegex = new Regex(@"^[_A-Za-z0-9.\-]+@([_A-Za-z0-9\-]+\.)+[A-Za-z0-9]{2,}$" );
                if( !(objRegex.IsMatch( objItem.chkValue )) )
                {
                    setErrJsMsg(objItem.chkObjName + "格式错误。",objFristName + objItem.name) ;
                    return false ;
                }
            }

            // 电话号码检测
            if( (objItem.chkItem+",").IndexOf(",tel,")>=0)
            {
                // The pattern finds any character other than a digit or hyphen. A non-empty value
                // fails if it is shorter than 7 characters or holds such a character: "555-1234"
                // passes, "12-345" fails on length and "555 1234" fails on the space. Empty values
                // pass and are left to the null rule.
                objRegex = new Regex( @"[^\-0-9]" );
                if( !string.IsNullOrEmpty(objItem.chkValue)
                    && (objItem.chkValue.Length < 7 || objRegex.IsMatch(objItem.chkValue)) )
                {
                    setErrJsMsg(objItem.chkObjName + "电话号码输入错误。",objFristName+objItem.name) ;
                    return false ;
                }            
            }

            // 数字类型检测
            if( (objItem.chkItem+",").IndexOf(",num,")>=0)
            {
                // Only the digits 0-9 are allowed, so "123" passes while "-5" and "1.5" fail;
                // empty values pass.
                objRegex = new Regex( @"[^0-9]" );
                if( !string.IsNullOrEmpty(objItem.chkValue) 
                    && objRegex.IsMatch( objItem.chkValue ) )
                {
                    setErrJsMsg(objItem.chkObjName + "输入非数字内容。",objFristName + objItem.name) ;
                    return false ;
                }  
            }
        }

        // Reached only when no item failed, which includes an empty list.
        return true ;
    }

    /// <summary>
    /// Flag values for chkItem. Each starts with a comma, so concatenating them, as in checkNull +
    /// checkTel giving ",null,tel", yields the comma-led list that checkAllInput searches.
    /// </summary>
    public const string checkEmail= ",email";
    public const string checkNull= ",null";
    public const string checkNum= ",num";
    public const string checkTel= ",tel";
    
    private const string pubCenter = "\n" ;

    /// <summary>
    /// When true, the script-writing methods that test it write nothing, and errors are read
    /// through getAjaxCheckEval instead.
    /// </summary>
    public bool isAjaxCheck = false;

    public void createClientCheckObjectArray(ArrayList objArr)
    {
        if (!isAjaxCheck)
        {
            Context.Response.Write("<script language=\"javascript\">\n");
            Context.Response.Write("    var checkObjArray =  new Array(\n");
            bool isFirst = true;
            foreach (CommCheckObj objItem in objArr)
            {
                // Each row's closing bracket is written just before the next row begins, and the
                // final one after the loop, so rows come out comma-separated with no trailing
                // comma.
                if (!isFirst)
                {
                    Context.Response.Write("],\n");
                }
                isFirst = false;
                // Each row holds the element id, display name, flag list and forbidden-character
                // pattern, in that order, as single-quoted strings.
                Context.Response.Write("        ['" + objFristName + objItem.name + "','" + objItem.chkObjName + "',");
                Context.Response.Write("'" + objItem.chkItem + "','" + objItem.chkRegax + "'");
            }
            Context.Response.Write("]\n    );\n");
            Context.Response.Write("</script>\n");
        }
    }

    /// <summary>
    /// 在客户端设置错误信息并显示
    /// </summary>
    /// <param name="errMsg">错误信息</param>
    /// <param name="errObj">错误信息设置的焦点对象</param>
    public void setErrJsMsg( string errMsg , string errObj)
    {
        // Appends rather than replaces, so the alert written next lists this message after all
        // earlier ones.
        pubErrMsg.Add(errMsg) ;         // 错误消息分行显示
        pubErrObj.Add(errObj) ;
        showErrJsMsg() ;
    }
    
    /// <summary>
    /// 获得JAVASCRIPT错误提示格式化字符串,消息间以换行分隔
    /// </summary> 
    /// <returns>错误提示格式化字符串</returns>
    private string getErrMsg()
    {
        string strMsg = "" ;
        foreach(string strItem in pubErrMsg)
        {
            // Appends a backslash and an n, which the JavaScript string literal turns into a line
            // break; messages A and B give "A\nB\n".
            strMsg += strItem + "\\n";
        }
        return strMsg ;
    }
    public void showErrJsMsg()
    {
        if (!isAjaxCheck)
        {
            Context.Response.Write("<script language=\"javascript\">\n");
            Context.Response.Write("    alert(\"" + getErrMsg() + "\");\n");
            Context.Response.Write("    function setFocus(){\n");
            // Focus goes to the first recorded element, not the latest; with no recorded id,
            // setFocus is written with an empty body.
            if (pubErrObj.Count > 0 && !string.IsNullOrEmpty((string)pubErrObj[0]))	// 判断第一个对象是否存在
            {
                Context.Response.Write("      getElementX('" + (string)pubErrObj[0] + "').select();\n");
                Context.Response.Write("      getElementX('" + (string)pubErrObj[0] + "').focus();\n");
            }
            Context.Response.Write("    }\n");
            // Assigning window.onload replaces any earlier handler, so when this block is written
            // more than once, only the last setFocus runs.
            Context.Response.Write("    window.onload=setFocus;\n");
            Context.Response.Write("</script>\n");
        }
    }

    /// <summary>
    /// 在客户端设置错误信息并显示
    /// </summary>
    public void showErrJsMsg(string errMsg , string errObj)
    {
        // Writes the given message and focus target directly, ignoring isAjaxCheck and leaving
        // pubErrMsg and pubErrObj unchanged.
        Context.Response.Write("<script language=\"javascript\">\n");
        Context.Response.Write("    alert(\"" + errMsg + "\");\n");
        Context.Response.Write("    function setFocus(){\n");            // 函数说明：选中用户输入框并设置焦点
        if (!string.IsNullOrEmpty(errObj))	// 对象存在
        {
            Context.Response.Write("      getElementX('" + errObj + "').select();\n");
            Context.Response.Write("      getElementX('" + errObj + "').focus();\n");
        }
        Context.Response.Write("    }\n");
        Context.Response.Write("    window.onload=setFocus;\n");
        Context.Response.Write("</script>\n");
    }

    /// <summary>
    /// 添加定位代码,跳转页面到指定的URL
    /// </summary>
    /// <param name="url">地址 如果为空则直接返回</param>
    public void locationHref(string url)
    {
        // Nothing is written for an empty url or in Ajax mode; otherwise the browser navigates
        // when the script runs.
        if (!isAjaxCheck && !string.IsNullOrEmpty(url) )
        {
            Context.Response.Write("<script language=\"javascript\">\n");
            Context.Response.Write("    window.location.href=\"" + url + "\";\n");
            Context.Response.Write("</script>\n");
        }
    }

    /// <summary>
    /// 关闭Windows
    /// </summary>
    public void closeWin()
    {
        if (!isAjaxCheck)
        {
            Context.Response.Write("<script language=\"javascript\">\n");
            Context.Response.Write("    window.close();\n");
            Context.Response.Write("</script>\n");
        }
    }
    public string getLoginUserName()
    {
        //临时使用
        return "12";
    }

    public string getLoginUserID()
    {
        //临时使用
        return "2";
    }

    public string getLoginShopID()
    {
        //临时使用
        return "2";
    }
    public  string getAjaxCheckEval()
    {
        // Builds the alert statement from all collected messages for the caller to send to the
        // browser; it is the counterpart to showErrJsMsg when isAjaxCheck suppresses direct
        // output.
        return " alert('" +  getErrMsg() + "'); ";
    }
}
