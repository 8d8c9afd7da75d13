/*
 * Declares members only, with no behaviour shown here: a pattern is set through SetPattern, the
 * Find overloads search a text, and GetPosition reads a hit back by index.
 */
namespace DaldaVex.Common
{
	/// <summary>
	/// 按拼音查找文本中的模式词, 记录每个命中的起点与长度
	/// </summary>
	public interface ITextFind
	{
		bool Find(string strContext, ref int nBegPos, out int nCount);
		int Find(string strContext);
		int Find(string strContext, int nBegPos);
		void SetPattern(string strPattern);
		void SetPattern();
		void Reset();
		bool GetPosition(int nIndex, out int nBegPos, out int nCount);
		string MakeStrike(string strText);
		int Count { get; }
	}
}
