namespace DaldaVex.Data
{
	/// <summary>
	/// DaldaVex.Data: 数据访问的命名空间 (MvcUpdate 引用它, 目前还没有类型被使用)
	/// </summary>
	internal static class DataNamespace
	{
	}
}
