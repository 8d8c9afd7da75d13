/*
 * Parses an infix arithmetic string of +, -, *, /, ^ and parentheses into a postfix token list
 * held in stack, then either evaluates that list or rebuilds an infix string from it with as few
 * parentheses as it needs. MakePoland, run by the string constructor or the implicit conversion,
 * splits the input with popUnit and orders operators by NeedPopSymbol. Calculate and MakeExpress
 * each walk the same token list with a working stack of their own. The value properties and
 * express recompute on every read, so they reflect any edit made through the indexer or a later
 * MakePoland call.
 */
using System;
using System.Collections;

namespace DaldaVex.Express
{
	/// <summary>
	/// 波兰表达式，用于表达式的计算。
	/// 括号总是可以直接丢弃的，因此这里没有括号。
	/// </summary>
	public class PolandData
	{
		/// <summary>
		/// Postfix tokens as strings, operands and operators in evaluation order; for "1+2*3" it
		/// holds 1, 2, 3, *, +.
		/// </summary>
		private ArrayList stack = new ArrayList();
		public PolandData()
		{
		}
		/// <summary>
		/// 传入字符串，直接生成。
		/// 如果表达式错误，这列会抛出异常。
		/// </summary>
		public PolandData(string str)
		{
			// A false result means a malformed expression; the object is then never handed back to
			// the caller.
			if(!MakePoland(str))
				throw new SystemException("Stack is not valid,this is a stack for calculate.");
		}
		/// <summary>
		/// Gives raw access to the postfix tokens; Calculate and MakeExpress cast each entry to
		/// string, so a value set here must be a string.
		/// </summary>
		public object this[int nIndex]
		{
			get
			{
				return stack[nIndex];
			}
			set
			{
				stack[nIndex] = value;
			}
		}
		public int Count
		{
			get
			{
				return stack.Count;
			}
		}
		/// <summary>
		/// 重载类型变换，将字符串变换为PolandData。
		/// </summary>
		/// <param name="str">字符串表达式。</param>
		/// <returns>波兰式表达式的PolandData。</returns>
		public static implicit operator PolandData(string str)
		{
			// Like the constructor, the conversion throws SystemException for an invalid string.
			PolandData pd = new PolandData(str);
			return pd;
		}
		/// <summary>
		/// 把一个中缀表达式，转换成波兰式表达式。
		/// </summary>
		public bool MakePoland(string str)
		{
			// The list is cleared first, so after a false return it holds only the partial output
			// of this call.
			stack.Clear();
			// Spaces are removed up front so popUnit never has to skip them; "1 2" thus reads as
			// the single number 12.
			str = str.Replace(" ","");
			ArrayList alTemp = new ArrayList();
			string strSub = popUnit(ref str);
			if(strSub.Length == 0)
				return false;
			// Records whether the latest token was an operand or a closing parenthesis; only those
			// may end the expression.
			bool bLastCount = false;
			//第一个数字的特别处理。
			//第一个单元不允许是运算符，
			//并且其它数字前不允许有符号。
			bool bFirst = true;
			// Always equals alTemp.Count; alTemp is the operator stack of this shunting-yard
			// conversion.
			int nLength = 0; //alTemp中的长度。
			while(strSub.Length > 0)
			{
				bLastCount = false;
				if(strSub.CompareTo("(") == 0)
				{
					alTemp.Add(strSub);
					nLength ++;
				}
				else if(strSub.CompareTo("+") == 0 || strSub.CompareTo("-") == 0 || 
					strSub.CompareTo("*") == 0 || strSub.CompareTo("/") == 0 || strSub.CompareTo("^") == 0)
				{
					if(bFirst)
						return false;
					// Operators above the nearest '(' that bind at least as tightly, per
					// NeedPopSymbol, move to the output first; for "8-3+1", reading + pops -,
					// giving 8 3 - 1 +.
					while(nLength > 0 && (string)alTemp[nLength - 1] != "(" && NeedPopSymbol((string)alTemp[nLength - 1],strSub))
					{
						stack.Add(alTemp[nLength - 1]);
						alTemp.RemoveAt(nLength - 1);
						nLength --;
					}
					//需要将新的操作符压入栈中。
					alTemp.Add(strSub);
					nLength ++;
				}
				else if(strSub.CompareTo(")") == 0)
				{
					if(bFirst)
						return false;
					// A ')' flushes operators down to its matching '(', which is then dropped;
					// with no '(' left, the parentheses are unbalanced and parsing fails.
					while(nLength > 0 && (string)alTemp[nLength - 1] != "(")
					{
						stack.Add(alTemp[nLength - 1]);
						alTemp.RemoveAt(nLength - 1);
						nLength --;
					}
					if(nLength > 0)
					{
						alTemp.RemoveAt(nLength - 1);
						nLength --;
					}
					else
						return false;
					bLastCount = true;
				}
				else //表示数字。
				{
					stack.Add(strSub);
					bLastCount = true;
				}
				strSub = popUnit(ref str);
				bFirst = false;
			}
			// An expression ending in an operator, such as "1+", is rejected.
			if(!bLastCount) //最后一个是符号的情况不对。
				return false;
			while(nLength > 0)
			{
				// A '(' still on the operator stack was never closed, so "(1+2" fails here.
				if((string)alTemp[nLength - 1] == "(")
					return false; //提前剩余的符号比较奇怪，栈弹出完毕应该是空的。
				stack.Add(alTemp[nLength - 1]);
				alTemp.RemoveAt(nLength - 1);
				nLength --;
			}
			return true;
		}
		/// <summary>
		/// 返回是否需要弹出操作符。
		/// </summary>
		/// <param name="strStack">已经写入栈中的操作符</param>
		/// <param name="strNew">即将添加的操作符</param>
		private bool NeedPopSymbol(string strStack,string strNew)
		{
			// True when the stacked operator must be output before the new one. ^ always is, and
			// so is any pair of equal precedence. That makes every operator left-associative, ^
			// included, so "2^3^2" becomes 2 3 ^ 2 ^ and evaluates to 64.
			if(strStack == "^" || ((strStack == "+" || strStack == "-") && (strNew == "+" || strNew == "-")) || 
				((strStack == "*" || strStack == "/") && (strNew == "*" || strNew == "/")) || 
				((strStack == "*" || strStack == "/") && (strNew == "+" || strNew == "-")))
				return true;
			return false;
		}
		/// <summary>
		/// 弹出一个表达式单元，一个表达式单元包括数字和符号。
		/// </summary>
		/// <param name="str">原始表达式。</param>
		private string popUnit(ref string str)
		{
			if(str.Length > 0)
			{
				int nIndex = 1;
				// A token is a single operator or parenthesis, or else its first character plus
				// any digits that follow; "12*3" yields "12", "*", "3".
				if(str[0] != '+' && str[0] != '-' && str[0] != '*' && str[0] != '/'
					&& str[0] != '^' && str[0] != '(' && str[0] != ')')
				{
					while(nIndex < str.Length && str[nIndex] >= '0' && str[nIndex] <= '9')
						nIndex ++;
				}
				string strSub = str.Substring(0,nIndex);
				str = str.Substring(nIndex);
				return strSub;
			}
			// The empty string tells MakePoland that the input is used up.
			return "";
		}
		/// <summary>
		/// 将一个表达式转换成其代表的符号。
		/// </summary>
		private CalSymbol GetSymbol(string strSym)
		{
			if(strSym.CompareTo("+") == 0)
				return CalSymbol.CS_ADD;
			else if(strSym.CompareTo("-") == 0)
				return CalSymbol.CS_SUB;
			else if(strSym.CompareTo("*") == 0)
				return CalSymbol.CS_MUL;
			else if(strSym.CompareTo("/") == 0)
				return CalSymbol.CS_DIV;
			if(strSym.CompareTo("^") == 0)
				return CalSymbol.CS_POW;
			// Any other token, normally an operand, maps to CS_NULL.
			return CalSymbol.CS_NULL;
		}
		/// <summary>
		/// 将一个表达式符号，转换成其代表的字符串。
		/// </summary>
		private string GetSymbol(CalSymbol nSym)
		{
			switch(nSym)
			{
				case CalSymbol.CS_ADD:
					return "+";
				case CalSymbol.CS_SUB:
					return "-";
				case CalSymbol.CS_MUL:
					return "*";
				case CalSymbol.CS_DIV:
					return "/";
				case CalSymbol.CS_POW:
					return "^";
			}
			return "";
		}
		/// <summary>
		/// 还原表达式，将波兰式堆栈转换成中缀表达式。
		/// </summary>
		/// <returns>中缀表达式。</returns>
		private string MakeExpress()
		{
			// Replays the postfix list on a stack of partial infix strings; each operator joins
			// the top two, the lower one as left operand. Throws if an operator finds fewer than
			// two, and returns an empty string unless exactly one piece remains.
			ArrayList alStack = new ArrayList();
			//对每一个元素进行出栈与入栈的操作，最后堆栈中剩余的数据即为表达式。
			for(int i = 0;i < stack.Count;i ++)
			{
				CalSymbol sym = GetSymbol((string)stack[i]);
				if(sym == CalSymbol.CS_NULL)
					alStack.Add(stack[i]);
				else if(alStack.Count >= 2)
				{
					string strTemp = CombineExpress((string)alStack[alStack.Count - 2],(string)alStack[alStack.Count - 1],sym);
					alStack.RemoveAt(alStack.Count - 1);
					alStack.RemoveAt(alStack.Count - 1);
					alStack.Add(strTemp);
				}
				else
					throw new SystemException("Stack is not valid,the is a stack for calculate.");
			}
			if(alStack.Count == 1)
				return (string)alStack[0];
			return "";
		}
		/// <summary>
		/// 删除最近的括号。
		/// </summary>
		private string DelBracket(string str)
		{
			// Cuts out every parenthesized group with its contents, innermost first, so only
			// top-level operators remain: "((1+2)*3)-4" becomes "(*3)-4" and then "-4".
			int nIndex = str.IndexOf(')');
			while(nIndex > 0)
			{
				//从nIndex向前查找一个'('，如果此'('后没有其它的'('比此括号的优先级高。
				int nTemp = str.LastIndexOf('(',nIndex - 1);
				if(nTemp >= 0)
				{
					//删除直到")"的内容。
					str = str.Replace(str.Substring(nTemp,nIndex - nTemp + 1),"");
					nIndex = str.IndexOf(')',nTemp);
				}
				else
				{
					nIndex = str.IndexOf(')',nIndex + 1);
				}
			}
			return str;
		}
		/// <summary>
		/// 是否是高优先级的表达式。
		/// </summary>
		/// <param name="str">字符串表达式。</param>
		/// <returns>高优先级返回true，低优先级返回false。</returns>
		private bool IsHighPriority(string str)
		{
			// Applied to a string already passed through DelBracket, true means it has no
			// top-level + or -.
			if(str.IndexOf('+') >= 0 || str.IndexOf('-') >= 0)
				return false;
			return true;
		}
		/// <summary>
		/// 是否是数字。
		/// </summary>
		/// <param name="str">需要判断的字符串。</param>
		/// <returns>数字返回true，不是数字返回false。</returns>
		private bool IsNumber(string str)
		{
			// Only digits and spaces count, so an empty string also returns true.
			for(int i = 0;i < str.Length;i ++)
			{
				if(str[i] < '0' || str[i] > '9')
					if(str[i] != ' ')
						return false;
			}
			return true;
		}
		/// <summary>
		/// 合并两个表达式和运算符，以最小的括号数形成新的表达式。
		/// </summary>
		/// <param name="str1">表达式１。</param>
		/// <param name="str2">表达式２。</param>
		/// <param name="nSymbol">运算符。</param>
		/// <returns>生成的新的表达式。</returns>
		private string CombineExpress(string str1,string str2,CalSymbol nSymbol)
		{
			string strResult = str2;
			if(nSymbol == CalSymbol.CS_ADD || nSymbol == CalSymbol.CS_MUL)
			{
				//交换前可以用数值比较，与表达式的可读性的效果是差不多的。
				//而这种交换条件比较容易写。
				string str1temp = str1.Replace("(","");
				string str2temp = str2.Replace("(","");
				// For the commutative + and *, the operand that compares greater, ignoring '(', is
				// placed first: "2" and "3" give "3+2".
				if(str1temp.CompareTo(str2temp) < 0)
				{
					str2 = str1;
					str1 = strResult;
				}
			}
			string strOp = GetSymbol(nSymbol);
			switch(nSymbol)
			{
				case CalSymbol.CS_ADD:
					strResult = str1 + strOp + str2;
					//加法，不需要括号。
					break;
				// The right side of - gets parentheses only if it has a top-level + or -: 5 with
				// 1+2 gives "5-(1+2)", while 5 with (1+2)*3 gives "5-(1+2)*3".
				case CalSymbol.CS_SUB:
					//如果减号后的内容高于减法优先级，不需要括号。
					if(IsHighPriority(DelBracket(str2)))
						strResult = str1 + strOp + str2;
					else
						strResult = str1 + strOp + "(" + str2 + ")";
					break;
				case CalSymbol.CS_MUL:
					if(IsHighPriority(DelBracket(str1)))
						strResult = str1;
					else
						strResult = "(" + str1 + ")";
					strResult += strOp;
					if(IsHighPriority(DelBracket(str2)))
						strResult += str2;
					else
						strResult = strResult + "(" + str2 + ")";
					break;
				// For /, the left side follows the * rule, but the right side is bracketed unless
				// it is a plain number, so 8 over 2*2 gives "8/(2*2)".
				case CalSymbol.CS_DIV:
					if(IsHighPriority(DelBracket(str1)))
						strResult = str1;
					else
						strResult = "(" + str1 + ")";
					strResult += strOp;
					if(IsNumber(str2))
						strResult += str2;
					else
						strResult = strResult + "(" + str2 + ")";
					break;
				// Each side of ^ is bracketed unless it is a plain number.
				case CalSymbol.CS_POW:
					strResult = (IsNumber(str1) ? str1 : "(" + str1 + ")") + strOp + (IsNumber(str2) ? str2 : "(" + str2 + ")");
					break;
			}
			return strResult;
		}
		/// <summary>
		/// 计算当前多项式的结果。
		/// </summary>
		private double Calculate()
		{
			//对每一个元素进行出栈与入栈的操作，最后堆栈中剩余的数据即为表达式。
			ArrayList alStack = new ArrayList();
			// Each operator pops two values and applies them as second-from-top op top; division
			// follows double rules, so dividing by 0 gives infinity or NaN instead of throwing.
			for(int i = 0;i < stack.Count;i ++)
			{
				if(IsNumber((string)stack[i]))
					alStack.Add(Convert.ToDouble(stack[i]));
				else if(alStack.Count >= 2)
				{
					double fTemp = 0;
					int nLength = alStack.Count;
					CalSymbol sym = GetSymbol((string)stack[i]);
					switch(sym)
					{
						case CalSymbol.CS_ADD:
							fTemp = (double)alStack[nLength - 2] + (double)alStack[nLength - 1];
							break;
						case CalSymbol.CS_SUB:
							fTemp = (double)alStack[nLength - 2] - (double)alStack[nLength - 1];
							break;
						case CalSymbol.CS_MUL:
							fTemp = (double)alStack[nLength - 2] * (double)alStack[nLength - 1];
							break;
						case CalSymbol.CS_DIV:
							fTemp = (double)alStack[nLength - 2] / (double)alStack[nLength - 1];
							break;
						case CalSymbol.CS_POW:
							fTemp = Math.Pow((double)alStack[nLength - 2],(double)alStack[nLength - 1]);
							break;
					}
					alStack.RemoveAt(nLength - 1);
					alStack.RemoveAt(nLength - 2);
					alStack.Add(fTemp);
				}
				else
					throw new SystemException("Express is not valid,(5-1/5)*5 is valid.");
			}
			// An empty stack, as from the parameterless constructor, gives 0; operands left over, as
			// from two groups side by side, make the expression invalid.
			if(alStack.Count == 1)
				return (double)alStack[0];
			if(alStack.Count > 1)
				throw new SystemException("Express is not valid,(5-1/5)*5 is valid.");
			return 0;
		}
		/// <summary>
		/// 计算表达式的值。
		/// </summary>
		public long value
		{
			get
			{
				// Math.Round sends midpoints to the even neighbour, so 2.5 yields 2 and 3.5 yields
				// 4.
				return (long)Math.Round(Calculate());
			}
		}
		/// <summary>
		/// 计算表达式的值。
		/// </summary>
		public double valueD
		{
			get
			{
				return Calculate();
			}
		}
		/// <summary>
		/// 计算表达式的值。
		/// </summary>
		public int valueI
		{
			get
			{
				// Rounded the same way as value, then narrowed to int.
				return (int)Math.Round(Calculate());
			}
		}
		/// <summary>
		/// 将多项式表达式变换为可读的最少括号的字符串表达式。
		/// </summary>
		public string express
		{
			get
			{
				return MakeExpress();
			}
		}
		/// <summary>
		/// CS_NULL stands for any token that is not one of the five operators.
		/// </summary>
		public enum CalSymbol
		{
			CS_NULL = 0,
			CS_ADD = 1,
			CS_SUB = 2,
			CS_MUL = 3,
			CS_DIV = 4,
			CS_POW = 5
		}
	}
}
