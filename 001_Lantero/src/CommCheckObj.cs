/// <summary>
/// 检测项：CommCheckAll.checkAllInput 逐项检测的一个输入
/// </summary>
public class CommCheckObj
{
    public string name;         // 控件名(焦点)
    public string chkObjName;   // 提示用的名称
    public string chkItem;      // 检测选项: null,num,tel,email (逗号分隔)
    public string chkRegax;     // 非法字符的正则
    public string chkValue;     // 检测值
}
