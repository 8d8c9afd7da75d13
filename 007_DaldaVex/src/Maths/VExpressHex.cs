/*
 * The constructor evaluates the unit list from PolandData as postfix. It pushes each number as a
 * FractionHex, and each operator pops two operands and pushes the result; the value then on top is
 * the answer.
 */
using System;
using System.Collections.Generic;
using DaldaVex.Express;

namespace DaldaVex.Maths
{
	/// <summary>
	/// 数值表达式: 一个长分数, 或一个四则(及乘方)表达式文本用长分数精确求得的值, 与其显示
	/// </summary>
	public class VExpressHex
	{
		private FractionHex fValue;

		public VExpressHex(FractionHex fValue) { this.fValue = fValue; }

		/// <summary>
		/// 求表达式的值, 如 "1/3+1/6" 得 1/2; 乘方的指数须为非负整数. 算不出时抛出异常 (如除以零).
		/// </summary>
		public VExpressHex(string strExpress)
		{
			if (strExpress.StartsWith("-")) // 负数 (如已算出的 "-1/2"): 0 减去其后部分
				strExpress = "0" + strExpress;
			PolandData poland = new PolandData(strExpress);
			Stack<FractionHex> stack = new Stack<FractionHex>();
			for (int i = 0; i < poland.Count; i++)
			{
				string strUnit = (string)poland[i];
				if (strUnit.Length == 1 && "+-*/^".IndexOf(strUnit) >= 0)
				{
					// b pops first, so it is the right operand: units 1 3 - give 1 - 3 = -2.
					FractionHex b = stack.Pop(), a = stack.Pop();
					switch (strUnit[0])
					{
						case '+': stack.Push(a + b); break;
						case '-': stack.Push(a - b); break;
						case '*': stack.Push(a * b); break;
						case '/': stack.Push(a / b); break;
						default:
							if (b.Denominator != 1)
								throw new ArgumentOutOfRangeException("strExpress", "乘方的指数须为整数");
							// 2^3 with a whole exponent becomes Xn(2, 3) = 8; a fractional
							// exponent such as 1/2 was refused above.
							stack.Push(FractionHex.Xn(a, (uint)(long)b.Numerator));
							break;
					}
				}
				else
				{
					stack.Push(new FractionHex(strUnit, false));
				}
			}
			fValue = stack.Pop();
		}

		public string SnapShot { get { return fValue.SnapShot; } }
		public FractionHex Result() { return fValue; }
	}
}
