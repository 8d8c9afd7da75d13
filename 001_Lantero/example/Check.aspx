<%@ Page Language="C#" Inherits="CommCheckAll" %>
<%@ Import Namespace="System.Collections" %>
<script runat="server">
    // The form's fields and how each is checked; CommCheckAll checks them and writes the scripts.
    void Page_Load(object sender, EventArgs e)
    {
        ArrayList checks = new ArrayList {
            new CommCheckObj { name = "uname", chkObjName = "姓名", chkItem = checkNull, chkRegax = "[<>%$]", chkValue = Request.Form["uname"] },
            new CommCheckObj { name = "age", chkObjName = "年龄", chkItem = checkNull + checkNum, chkValue = Request.Form["age"] },
            new CommCheckObj { name = "tel", chkObjName = "电话", chkItem = checkTel, chkValue = Request.Form["tel"] },
            new CommCheckObj { name = "email", chkObjName = "邮箱", chkItem = checkEmail, chkValue = Request.Form["email"] } };
        createClientCheckObjectArray(checks);
        if (Request.QueryString["close"] != null)
            closeWin();
        else if (Request.QueryString["notice"] != null)
            showErrJsMsg(Request.QueryString["notice"], "uname");
        else if (Request.HttpMethod == "POST" && checkAllInput(checks))
            locationHref("List.aspx");
    }
</script>
<html><body>
<form method="post" action="Check.aspx">
  姓名 <input name="uname" /> 年龄 <input name="age" /> 电话 <input name="tel" /> 邮箱 <input name="email" />
  <input type="submit" />
</form>
</body></html>
