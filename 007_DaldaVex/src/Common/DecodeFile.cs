namespace DaldaVex.Common
{
	/// <summary>
	/// 文件加解密的基类: Encrypt 返回 0 为成功, 其它值为错误码
	/// </summary>
	public abstract class DecodeFile
	{
		public abstract long Encrypt(string strSource, string strDest, string strPassword);
	}
}
