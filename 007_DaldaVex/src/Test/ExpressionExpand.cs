using System;
using DaldaVex.Maths;

namespace DaldaVex.Test
{
	/// <summary>
	/// 表达式展开，提供一次项，二次项等表达式的展开。
	/// </summary>
	public class ExpressionExpand
	{
		private FractionHex[] data;
		private int nCount;
		/// <summary>
		/// 数组的长度。
		/// </summary>
		public int Count
		{
			get
			{
				return nCount;
			}
		}
		/// <summary>
		/// 取得数据。
		/// </summary>
		public FractionHex this[int nIndex]
		{
			get
			{
				if(nIndex >= 0 && nIndex < nCount)
					return data[nIndex];
				throw new Exception("index is out of range.");
			}
		}
		/// <summary>
		/// 创建指定长度的表达式展开。
		/// </summary>
		/// <param name="n">长度</param>
		public ExpressionExpand(int n)
		{
			// Lengths below 1 become 1, so data always has at least one slot.
			if(n < 1) //必须大于０
				n = 1;
			nCount = n;
			data = new FractionHex[n];
			for(int i = 0;i < n;i ++)
				data[i] = 0;
		}
		/// <summary>
		/// 赋组合数组。根据杨辉三角添加。
		/// </summary>
		/// <param name="nPower">幂次。</param>
		public void AddCmn(int nPower)
		{
			// Powers of Count or more are ignored. nPower 3 fills slots 0..3 with 1,3,3,1 and
			// leaves higher slots as they were.
			if(nPower < nCount)
			{
				for(int i = 0;i <= nPower;i ++)
					data[i] = LongHex.Cmn((uint)nPower,(uint)i);
			}
		}
	}
}
