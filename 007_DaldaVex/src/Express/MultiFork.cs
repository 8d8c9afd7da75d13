/*
 * Builds arithmetic expression trees with operator nodes that can hold many ordered operands, and
 * uses them to find and list solutions of a four-number target puzzle. Postfix tokens from
 * PolandData are turned into a tree through the implicit conversions. AdjustSonNode rewrites the
 * tree one pass at a time until no pass reports a change, and IntelliReverseNode swaps subtraction
 * operands while keeping the value. The express property renders the tree as infix text with
 * brackets only where the operators need them. Cal24Dot tries every order, operator choice and
 * bracket pattern of four values, keeps those that hit the target, and uses the normalized text to
 * drop duplicates.
 */
using System;
using System.Collections;

namespace DaldaVex.Express
{
	/// <summary>
	/// Each node is either an operator with ordered children or a leaf holding a value string; ADD
	/// and MUL nodes may hold more than two operands after flattening, while SUB, DIV and POW read
	/// child 0 against child 1.
	/// </summary>
	public class MultiFork
	{
		public enum NodeType
		{
			NT_NULL,		    // 该节点不是符号算子, 也不是运算值	
			NT_SYMBOL,          // 该节点是符号算子
			NT_VALUE            // 该节点是运算值
		}
		/// <summary>
		/// The declaration order is relied on: MakeExpress and SortSonNode compare ordinals, and
		/// AdjustSonNode maps SUB to ADD and DIV to MUL by subtracting one.
		/// </summary>
		public enum CalSymbol
		{
			CS_ADD,			// 加法
			CS_SUB,			// 减法
			CS_MUL,			// 乘法
			CS_DIV,			// 除法
			CS_POW			// 乘方
		}

		private NodeType m_ntType;			// 节点类型
		private CalSymbol m_csSymbol;       // 运算符号
		/// <summary>
		/// Read only while the node is a value node.
		/// </summary>
		private string m_strValue;          // 计算相关数据
		/// <summary>
		/// Holds MultiFork children; for SUB, DIV and POW index 0 is the left operand and index 1
		/// the right.
		/// </summary>
		private ArrayList m_list;			// 子树的容器
		
		/// <summary>
		/// A fresh node is neither symbol nor value, so both the Symbol and CalValue getters throw
		/// until a setter runs.
		/// </summary>
		public MultiFork()
		{
			m_list=new ArrayList();
			m_ntType=NodeType.NT_NULL;
		}
		// 只读属性，返回类型
		public NodeType NTType
		{
			get
			{
				return m_ntType;
			}
		}
		// 读写属性，符号类型（若LeafType不是NT_SYMBOL，则抛出系统异常），修改则把LeafType设为NT_SYMBOL
		public CalSymbol Symbol
		{
			get
			{
				if(m_ntType!=NodeType.NT_SYMBOL)
					// 抛出系统异常
					throw new SystemException("This is not a symbol node.");
				return m_csSymbol;
			}
			set
			{
				// Children and any earlier value string are left in place; only the symbol and the
				// type flag change.
				m_csSymbol=value;
				m_ntType=NodeType.NT_SYMBOL;
			}
		}
		// 读写属性，计算值（若LeafType不是NT_VALUE，则抛出系统异常），修改时符号字符串转为NT_SYMBOL，其它设为NT_VALUE
		public string CalValue
		{
			get
			{
				if(m_ntType!=NodeType.NT_VALUE)
					// 抛出系统异常
					throw new SystemException("This is not a value node.");
				return m_strValue;
			}
			set
			{
				// The type is set to symbol first so the operator branches need only set the
				// symbol, and the last branch overrides it to a value node; a null string throws
				// on CompareTo.
				m_ntType=NodeType.NT_SYMBOL;
				string strValue=value;
				if(strValue.CompareTo("+")==0)
					m_csSymbol=CalSymbol.CS_ADD;
				else if(strValue.CompareTo("-")==0)
					m_csSymbol=CalSymbol.CS_SUB;
				else if(strValue.CompareTo("*")==0)
					m_csSymbol=CalSymbol.CS_MUL;
				else if(strValue.CompareTo("/")==0)
					m_csSymbol=CalSymbol.CS_DIV;
				else if(strValue.CompareTo("^")==0)
					m_csSymbol=CalSymbol.CS_POW;
				else
				{
					m_strValue=value;
					m_ntType=NodeType.NT_VALUE;
				}
					
			}
		}
		// 只读，以表达式的形式输出对象
		public string express
		{
			get
			{
				return MakeExpress();
			}
		}
		// 只读，获取子节点数
		public int Count
		{
			get
			{
				return m_list.Count;
			}
		}
		// 索引
		public MultiFork this[int nIndex]
		{
			get
			{
				// The cast throws if the stored item is not a MultiFork; the setter stores
				// whatever node it is given, null included.
				return (MultiFork)m_list[nIndex];
			}
			set
			{
				m_list[nIndex] = value;
			}
		}

		//===================================================================================
		//============================== 3. 私有内部方法 =====================================
		//================ 下面的方法修改你这个节点，你调用后可能会对对象产生影响 ===========
		//===============（CloneSonNode,CombineSonNode,ClearSonNode） ===================
		// 与相邻兄弟结点进行重组 
		private void CombineSonNode(int nIndex)
		{
			// Appends the grandchildren at the end of this node's list but leaves the child itself
			// in place, so AdjustSonNode removes it afterwards; an index past the end does
			// nothing.
			if(nIndex<m_list.Count)
				for(int i=0;i<((MultiFork)m_list[nIndex]).Count;i++)
					Add(((MultiFork)m_list[nIndex])[i]);
		}

		//===================================================================================
		// 清除所有子树  
		private void ClearSonNode()
		{
			// The count is captured before any removal, so every child is removed, always from the
			// front.
			for(int i=m_list.Count,j=0;j<i;j++)
				m_list.RemoveAt(0);
		}

		//===================================================================================
		// 调整节点间的优先级关系
		// 例4.1 ／ （ ＋ 1 2 ） ５
		// 例4.2 ／ （ ＋ 3 4 ） （ ＋ 5 6 ）
		// 例4.3 ／ 4 （ ＋ 5 6 ）
		private bool ExchangeSonNode(int nIndex)
		{
			// Applies only when this node is ADD with a two-operand SUB child, or MUL with a
			// two-operand DIV child, and lifts the subtracted or divided part to the top. Example:
			// MUL(2, DIV(6,3), 5) becomes DIV(MUL(2,6,5), 3), so 2*6/3*5 reads (2*6*5)/3. It reads
			// m_csSymbol without checking the node type, because AdjustSonNode calls it only on
			// ADD or MUL nodes.
			if(nIndex<m_list.Count)
			{
				if(((MultiFork)m_list[nIndex]).NTType!=NodeType.NT_SYMBOL)return false;
				if(((MultiFork)m_list[nIndex]).Count!=2)return false;
				if((this.m_csSymbol==CalSymbol.CS_ADD && ((MultiFork)m_list[nIndex]).Symbol==CalSymbol.CS_SUB) ||
					(this.m_csSymbol==CalSymbol.CS_MUL && ((MultiFork)m_list[nIndex]).Symbol==CalSymbol.CS_DIV))      // 分解公因子
				{
					MultiFork fork=new MultiFork();
					MultiFork forkValue=new MultiFork();
					fork.Symbol=this.m_csSymbol;
					for(int i=0;i<m_list.Count;i++)
					{
						// The child's left operand takes the child's place among the other
						// operands, its right operand becomes the new right side, and this node
						// takes the child's SUB or DIV symbol.
						if(i==nIndex)
						{
							fork.Add(((MultiFork)m_list[i])[0]);
							forkValue=((MultiFork)m_list[i])[1];
							m_csSymbol=((MultiFork)m_list[i]).Symbol;
						}
						else
							fork.Add((MultiFork)m_list[i]);
					}
					// Children are cleared only after every one has been copied into fork, which
					// holds references to the same nodes.
					ClearSonNode();
					Add(fork);
					Add(forkValue);
					return true;
				}
				else
					return false;
			}
			return false;
		}

		//===================================================================================
		// 检查第nIndex个元素中的节点是否需要自反  
		// CS_MUL或者CS_DIV 的子树向下递归检查，
		// CS_SUB 在被减子树小于减数子树时需要自反
		// 返回true,需要 返回false,不需要
		private bool NeedReverse(int nIndex)
		{
			// A subtraction is flagged when its left text sorts before its right text, e.g. 3-5,
			// since "3" precedes "5". This is a string order, not a numeric one. MUL and DIV
			// children are searched recursively, and any flagged descendant flags the whole child.
			if(nIndex<m_list.Count && ((MultiFork)m_list[nIndex]).NTType==NodeType.NT_SYMBOL)
			{
				switch(((MultiFork)m_list[nIndex]).Symbol)
				{
					case CalSymbol.CS_MUL:
					case CalSymbol.CS_DIV:
					{
						for(int i=0;i<((MultiFork)m_list[nIndex]).Count;i++)
						{
							if(((MultiFork)m_list[nIndex]).NeedReverse(i))
								return true;
						}
						break;
					}
					case CalSymbol.CS_SUB:
					{
						if(((MultiFork)m_list[nIndex]).Count==2 && ((MultiFork)m_list[nIndex])[0].express.CompareTo(((MultiFork)m_list[nIndex])[1].express) < 0)
							return true;
						break;
					}
					default:
						break;
				}
			}
			return false;
		}

		//===================================================================================
		// 检查第nIndex个元素中的节点能不能自反，这步只是用来判断
		private bool CanReverse(int nIndex)
		{
			// Unlike NeedReverse, any subtraction found directly or under MUL or DIV qualifies,
			// whatever the order of its operands.
			if(nIndex<m_list.Count && ((MultiFork)m_list[nIndex]).NTType==NodeType.NT_SYMBOL)
			{
				switch(((MultiFork)m_list[nIndex]).Symbol)
				{
					case CalSymbol.CS_MUL:
					case CalSymbol.CS_DIV:
					{
						for(int i=0;i<((MultiFork)m_list[nIndex]).Count;i++)
						{
							if(((MultiFork)m_list[nIndex]).CanReverse(i))
								return true;
						}
						break;
					}
					case CalSymbol.CS_SUB:
						return true;
					default:
						break;
				}
			}
			return false;
		}

		//===================================================================================
		// 需要自反的个数 
		// CS_MUL或者CS_DIV 父子树的个数
		public int NeedReverseCount
		{
			// Only MUL and DIV nodes count; for any other node the result is zero, so
			// IntelliReverseNode leaves it alone.
			get
			{
				int nCount=0;
				if(m_ntType==NodeType.NT_SYMBOL)
				{
					if(m_csSymbol==CalSymbol.CS_MUL || m_csSymbol==CalSymbol.CS_DIV)
					{
						for(int i=0;i<m_list.Count;i++)
						{
							if(NeedReverse(i))
								nCount++;
						}
					}
				}
				return nCount;
			}
		}

		//===================================================================================
		// 能自反的个数  
		public int CanReverseCount
		{
			get
			{
				int nCount=0;
				if(m_ntType==NodeType.NT_SYMBOL)
				{
					if(m_csSymbol==CalSymbol.CS_MUL || m_csSymbol==CalSymbol.CS_DIV)
					{
						for(int i=0;i<m_list.Count;i++)
						{
							if(CanReverse(i))
								nCount++;
						}
					}
				}
				return nCount;
			}
		}

		//===================================================================================
		// 所有子节点都进行有必要的自反  
		// 自顶向下
		private void ReverseAllNode()
		{
			// 自顶向下
			for(int i=0;i<m_list.Count;i++)
			{
				// Each flagged child gets one swap from ReverseSonNode, on the first subtraction
				// found depth-first; the children are re-sorted afterwards because their text
				// changed.
				if(NeedReverse(i))
					ReverseSonNode(i);
			}
			SortSonNode();
		}

		//===================================================================================
		// 智能排序 
		public void IntelliReverseNode()
		{
			// Swapping a subtraction's operands negates that factor. In a product or quotient, an
			// even number of swaps keeps the value and an odd number flips its sign. Example: in
			// 2*(3-5)*(1-4) both subtractions are flagged and swapped, giving 2*(5-3)*(4-1), still
			// 12.
			int nCount=NeedReverseCount;
			if(nCount>0)
			{
				// 先自顶向下
				ReverseAllNode();
				// 奇数个时再自反一个
				if(nCount%2==1)
				{
					// 下到上查找
					for(int i=m_list.Count-1;i>=0;i--)
					{
						// With an odd count, one more reversible child is swapped to cancel the
						// sign flip, searching from the last child; the search stops after that
						// single swap.
						if(CanReverse(i))
						{
							ReverseSonNode(i);
							return;
						}
					}
				}

			}
		}
		
		//===================================================================================
		// 相对简单的自反算法，只重置相邻两个节点的前后关系  
		private bool ReverseSonNode(int nIndex)
		{
			// Returns true as soon as one subtraction has had its two operands swapped; MUL and
			// DIV children are searched in order, so at most one swap happens per call.
			if(nIndex<m_list.Count && ((MultiFork)m_list[nIndex]).NTType==NodeType.NT_SYMBOL)
			{
				switch(((MultiFork)m_list[nIndex]).Symbol)
				{
					case CalSymbol.CS_MUL:
					case CalSymbol.CS_DIV:
					{
						for(int i=0;i<((MultiFork)m_list[nIndex]).Count;i++)
						{
							if(((MultiFork)m_list[nIndex]).ReverseSonNode(i))
								return true;
						}
						break;
					}
					case CalSymbol.CS_SUB:
					{
						if(((MultiFork)m_list[nIndex]).Count==2)
						{
							MultiFork fork=((MultiFork)m_list[nIndex])[0];
							((MultiFork)m_list[nIndex])[0]=((MultiFork)m_list[nIndex])[1];
							((MultiFork)m_list[nIndex])[1]=fork;
							return true;
						}
						break;
					}
					default:
						break;
				}
			}
			return false;
		}

		//===================================================================================
		// 将指定的子节点做为当前节点的克隆
		private void CloneSonNode(int nIndex)
		{
			// The child is kept in a local before the list is cleared; this node then takes over
			// its type, its value or symbol, and its children by reference. An out-of-range index
			// leaves the node unchanged.
			if(nIndex<m_list.Count)
			{
				MultiFork fork=(MultiFork)m_list[nIndex];

				ClearSonNode();

				if(fork.NTType==NodeType.NT_VALUE)
				{
					m_ntType=NodeType.NT_VALUE;
					m_strValue=fork.CalValue;
					return;
				}

				m_ntType=NodeType.NT_SYMBOL;
				m_csSymbol=fork.Symbol;
				for(int i=0;i<fork.Count;i++)
					Add(fork[i]);
			}
		}

		//===================================================================================
		// 挂接个计算符号
		private int Add(CalSymbol csSymbol)
		{
			// Returns the index at which ArrayList.Add placed the new child.
			MultiFork fork=new MultiFork();
			fork.Symbol=csSymbol;
			return m_list.Add(fork);
		}

		//===================================================================================
		private int Add(string strValue)
		{
			// Mirrors the CalValue setter: the five operator strings give symbol nodes, and any
			// other string gives a value leaf.
			if(strValue.CompareTo("+")==0)
				return Add(CalSymbol.CS_ADD);
			else if(strValue.CompareTo("-")==0)
				return Add(CalSymbol.CS_SUB);
			else if(strValue.CompareTo("*")==0)
				return Add(CalSymbol.CS_MUL);
			else if(strValue.CompareTo("/")==0)
				return Add(CalSymbol.CS_DIV);
			else if(strValue.CompareTo("^")==0)
				return Add(CalSymbol.CS_POW);
			else
			{
				MultiFork fork=new MultiFork();
				fork.CalValue=strValue;
				return m_list.Add(fork);
			}
		}
		//===================================================================================
		// 挂接子树
		private int Add(MultiFork fork)
		{
			return m_list.Add(fork);
		}

		//===================================================================================
		//===================================================================================
		//============================== 2. 公有方法 =========================================
		//================ 用于调整子节点，子节点的子节点也是这样 =============================

		//===================================================================================
		// 调整子节点
		public bool AdjustSonNode(bool bFullAdjust)
		{
			// Performs one pass of rewriting on this subtree and returns true if anything changed,
			// so callers repeat it until it returns false. With bFullAdjust, factors of 1 are also
			// dropped and x/1 and x^1 collapse to x; without it those become x*1.
			bool bResult=false;
			// 如果不是符号类型（NT_SYMBOL）,退出
			if(m_ntType!=NodeType.NT_SYMBOL)
				return false;
			// 获取子节点数量
			int nCount=m_list.Count;
			// The two-operand rewrites run one after another on the same node, so an earlier one
			// can set up a later one within a single call.
			if(nCount==2)
			{
				// 幂连乘的优化
				if(m_csSymbol==CalSymbol.CS_POW &&
					((MultiFork)m_list[0]).NTType==NodeType.NT_SYMBOL &&
					((MultiFork)m_list[0]).Symbol==m_csSymbol &&
					((MultiFork)m_list[0]).Count==2)
				{
					// (a^b)^c 转为 a^(b*c)
					MultiFork fTemp1=new MultiFork();
					MultiFork fTemp2=new MultiFork();

					// Example: (2^3)^2 becomes 2^(3*2); the new MUL node holds the original
					// exponent nodes.
					fTemp1=((MultiFork)m_list[0])[0];
					fTemp2.Symbol=CalSymbol.CS_MUL;
					fTemp2.Add(((MultiFork)m_list[0])[1]);
					fTemp2.Add((MultiFork)m_list[1]);

					ClearSonNode();
					Add(fTemp1);
					Add(fTemp2);
					bResult=true;

				}

				// A nested operator of the same kind is lifted one level. On the right side,
				// a-(b-c) becomes (a+c)-b and a/(b/c) becomes (a*c)/b. On the left side, (a-b)-c
				// becomes a-(b+c) and (a/b)/c becomes a/(b*c).
				if(m_csSymbol==CalSymbol.CS_SUB || m_csSymbol==CalSymbol.CS_DIV)
				{
					if(((MultiFork)m_list[1]).NTType==NodeType.NT_SYMBOL && 
						((MultiFork)m_list[1]).Symbol==m_csSymbol && 
						((MultiFork)m_list[1]).Count==2  )					
					{
						MultiFork fRight1=new MultiFork();
						MultiFork fRight2=new MultiFork();

						// Subtracting one turns CS_SUB into CS_ADD and CS_DIV into CS_MUL by enum
						// order.
						fRight1.Symbol=(CalSymbol)((int)m_csSymbol-1);
						fRight1.Add((MultiFork)m_list[0]);
						fRight1.Add(((MultiFork)m_list[1])[1]);
						fRight2=((MultiFork)m_list[1])[0];
						ClearSonNode();
						Add(fRight1);
						Add(fRight2);
						bResult=true;
					}
					else if(((MultiFork)m_list[0]).NTType==NodeType.NT_SYMBOL && 
						((MultiFork)m_list[0]).Symbol==m_csSymbol && 
						((MultiFork)m_list[0]).Count==2  )					
					{
						MultiFork fLeft1=new MultiFork();
						MultiFork fLeft2=new MultiFork();
						fLeft1=((MultiFork)m_list[0])[0];
						fLeft2.Symbol=(CalSymbol)((int)m_csSymbol-1);
						fLeft2.Add(((MultiFork)m_list[0])[1]);
						fLeft2.Add((MultiFork)m_list[1]);
						ClearSonNode();
						Add(fLeft1);
						Add(fLeft2);
						bResult=true;
					}
				}

				if(m_csSymbol==CalSymbol.CS_SUB )
				{
					// If the right side holds a subtraction, swapping it negates that side, so
					// minus becomes plus: 7-2*(1-4) becomes 7+2*(4-1), both 13.
					if(ReverseSonNode(1))
					{
						m_csSymbol=CalSymbol.CS_ADD;
						bResult=true;
					}
				}

				// A right operand whose text is exactly "1" makes the node equal to its left side.
				// Full adjustment replaces the node with that side and returns at once. Otherwise
				// the operator becomes MUL, so x/1 and x^1 read as x*1, which a later full pass
				// removes.
				if(m_csSymbol==CalSymbol.CS_DIV || m_csSymbol==CalSymbol.CS_POW)
				{
					// 除数或指数为1
					if(((MultiFork)m_list[1]).NTType==NodeType.NT_VALUE && 
						((MultiFork)m_list[1]).CalValue.CompareTo("1")==0)
					{
						// 尽可能地合并
						if(bFullAdjust)
						{
							CloneSonNode(0);
							return true;
						}

						m_csSymbol=CalSymbol.CS_MUL;
						bResult=true;
					}
				}
			}

			// Children are visited from last to first, so removing index i or appending flattened
			// grandchildren at the end never shifts an index still to be visited.
			for(int i=nCount-1;i>=0;i--)
			{				
				// 转换，直到子节点不再变化
				while(((MultiFork)m_list[i]).AdjustSonNode(bFullAdjust))
					bResult=true;

				if(((MultiFork)m_list[i]).NTType==NodeType.NT_SYMBOL)
				{
					// 如果是符号运算节点
					if(m_csSymbol==CalSymbol.CS_ADD || m_csSymbol==CalSymbol.CS_MUL)
					{
						if(((MultiFork)m_list[i]).Symbol==m_csSymbol)
						{
							// Same-operator children of ADD and MUL are flattened: 1+(2+3) becomes
							// ADD(1,2,3).
							CombineSonNode(i);
							m_list.RemoveAt(i);
						}
						else
						{
							// A successful exchange replaces this node's symbol and children, so
							// the pass returns at once without sorting and leaves further work to
							// the caller's next pass.
							if(ExchangeSonNode(i))
								return true;
						}
					}
				}
				else
				{
					// 如果是数值节点
					if(bFullAdjust)
					{
						// Under full adjustment, a factor whose text is exactly "1" is dropped
						// from a product.
						if(m_csSymbol==CalSymbol.CS_MUL && 
							((MultiFork)m_list[i]).CalValue.CompareTo("1")==0)
						{
							m_list.RemoveAt(i);
						}
					}
				}
			}

			nCount=m_list.Count;
			// Flattening or dropping ones can leave a single operand, which then replaces this
			// node. It can also leave none, which happens only when every factor was 1, so the
			// node becomes the value 1.
			if(nCount<2)
			{
				if(nCount==1)
					CloneSonNode(0);
				else
				{
					m_ntType=NodeType.NT_VALUE;
					m_strValue="1";
				}
				bResult=true;
			} 
			// Sorting runs on every pass, but whether it swapped anything does not affect the
			// return value.
			SortSonNode();
			return bResult;
		}

		//===================================================================================
		// 对子节点进行排序
		private bool SortSonNode()
		{
			// 交换发生的话返回真
			bool bReturn=false;
			// 如果不是符号类型，退出
			if(m_ntType!=NodeType.NT_SYMBOL)
				return false;

			// 减、除、幂节点前后不能交换
			if(m_csSymbol==CalSymbol.CS_SUB || 
				m_csSymbol==CalSymbol.CS_DIV ||
				m_csSymbol==CalSymbol.CS_POW)
				return false;

			// 数值节点排在符号节点前面
			// 同类节点按从大到小排序
			int nCount=m_list.Count;
			// Exchange sort over ADD and MUL operands only, since they commute. Values come before
			// operator nodes, with values in descending string order. Operator nodes go by
			// descending symbol ordinal, then by descending expression text. Example: children 3,
			// (1+2), 8 end as 8, 3, (1+2). Returns true if any swap happened.
			for(int cur=0;cur<nCount-1;cur++)
			{
				for(int i=cur+1;i<nCount;i++)
				{
					bool bSwap=false;
					if(((MultiFork)m_list[i]).NTType==NodeType.NT_VALUE)
					{
						// 数字和数字比较
						if(((MultiFork)m_list[cur]).NTType==NodeType.NT_VALUE)
						{
							if(((MultiFork)m_list[cur]).CalValue.CompareTo(((MultiFork)m_list[i]).CalValue)<0)
								bSwap=true;
						}
						// 数值节点在前
						else
							bSwap=true;
					}
						// 节点类型
					else if(((MultiFork)m_list[cur]).NTType==NodeType.NT_SYMBOL)
					{
						// 按符号顺序
						if((int)((MultiFork)m_list[cur]).Symbol < (int)((MultiFork)m_list[i]).Symbol)
							bSwap=true;
						// 如果符号相同，按表达式比较
						else if(((MultiFork)m_list[cur]).Symbol == ((MultiFork)m_list[i]).Symbol)
						{
							if(((MultiFork)m_list[cur]).express.CompareTo(((MultiFork)m_list[i]).express)<0)
								bSwap=true;
						}
					}
					// 交换
					if(bSwap)
					{
						MultiFork temp=(MultiFork)m_list[cur];
						m_list[cur]=m_list[i];
						m_list[i]=temp;
						bReturn=true;
					}
				}
			}
			return bReturn;
		}
		//===================================================================================
		//===================================================================================
		//==================================== 1.公有方法 =====================================
		//====================================所有的数据转换算法都在这=========================

		//===================================================================================
		// PolandData 转 MultiFork
		public static implicit operator MultiFork(PolandData data)
		{
			// Treats the items of data as postfix tokens: a value is pushed, and an operator takes
			// two nodes from the stack, with the node popped first becoming its right operand. An
			// operator with fewer than two nodes available throws, and tokens that do not leave
			// exactly one node give null.
			ForkStack stack=new ForkStack();
			for(int i=0;i<data.Count;i++)
			{
				MultiFork fork=new MultiFork();
				fork.CalValue=(string)data[i];

				// 符号节点
				if(fork.NTType==NodeType.NT_SYMBOL)
				{
					// 符号结点，与栈顶的两个结点组成一棵子树
					if(stack.Count<2)
						throw new SystemException("Stack is exception.");
					MultiFork fork1=stack.Pop();
					MultiFork fork2=stack.Pop();
					fork.Add(fork2);
					fork.Add(fork1);
					stack.Push(fork);
				}
				// 数值节点
				else
					// 压入栈中
					stack.Push(fork);
			}
			// 返回转换内容
			if(stack.Count==1)
				return stack.Pop();
			return null;
		}

		//===================================================================================
		// string 转 MultiFork
		public static implicit operator MultiFork(string strExpress)
		{
			// The string goes to PolandData first, and its tokens then pass through the postfix
			// conversion above.
			MultiFork fork=(MultiFork)(new PolandData(strExpress));
			return fork;
		}

		//===============================================================================
		// 左子节点与右子节点的排序，转出正确表达式
		private string MakeExpress()
		{
			// 如果不是符号类型
			if(m_ntType!=NodeType.NT_SYMBOL)
				// 返回计算值
				return m_strValue;
			// 获取子节点数
			if(m_list.Count>0)
			{
				// The left operand is bracketed when this node is POW, or when a MUL, DIV or POW
				// node has an ADD or SUB on its left. Later operands are bracketed when their
				// symbol ordinal is not above this node's. So ADD(1,MUL(2,3)) gives 1+2*3,
				// DIV(6,MUL(2,3)) gives 6/(2*3), and ADD(1,ADD(2,3)) gives 1+(2+3).
				string strResult;
				// 如果是符号类型
				if(((MultiFork)m_list[0]).NTType==NodeType.NT_SYMBOL)
				{
					// 如果符号优先级高，加括号
					if(m_csSymbol==CalSymbol.CS_POW || (int)m_csSymbol>=(int)CalSymbol.CS_MUL && (int)((MultiFork)m_list[0]).Symbol<=(int)CalSymbol.CS_SUB)
						strResult="("+((MultiFork)m_list[0]).express+")";
					else
						strResult=((MultiFork)m_list[0]).express;
				}
				else
					strResult=((MultiFork)m_list[0]).express;
				for(int i=1;i<m_list.Count;i++)
				{
					// 根据类型加计算符号
					switch(m_csSymbol)
					{
						case CalSymbol.CS_ADD:
							strResult+="+";
							break;
						case CalSymbol.CS_SUB:
							strResult+="-";
							break;
						case CalSymbol.CS_MUL:
							strResult+="*";
							break;
						case CalSymbol.CS_DIV:
							strResult+="/";
							break;
						case CalSymbol.CS_POW:
							strResult+="^";
							break;
						default:
							break;
					}
					// 如果是符号类型
					if(((MultiFork)m_list[i]).NTType==NodeType.NT_SYMBOL)
					{
						// 本身优先级别高,加括号
						if((int)m_csSymbol >= (int)((MultiFork)m_list[i]).Symbol)
							strResult = strResult + "(" + ((MultiFork)m_list[i]).express + ")";
						else
							strResult+=((MultiFork)m_list[i]).express;
					}
					else
						strResult+=((MultiFork)m_list[i]).express;
				}
				return strResult;
			}
			// A symbol node without children has no text and throws.
			throw new System.SystemException("Express is irregular.");
		}
		public static int Cal24Dot(string[] strUnit, double dResultCost, int nStart, bool bOptimize, out string strCalResult)
		{
			// Tries the four values starting at strUnit[nStart] in every order, with every
			// operator in each of the three gaps and six bracket patterns: 24 orders times 64
			// operator choices times 6 patterns give 9216 expressions. It returns how many
			// distinct matches were found and lists them in strCalResult, one per line. Fewer than
			// four values from nStart gives zero and an empty list.
			int nCount=0;
			strCalResult="";
			string strTempResult="";
			if(nStart + 4 > strUnit.Length)
				return nCount;

			// 四种运算符
			string[] strSymbol={"+", "-", "*", "/"};
			// 六种括号位置
			//(a unit b) unit c unit d
			//(a unit b unit c) unit d
			//a unit (b unit c) unit d
			//a unit (b unit c unit d)
			//a unit b unit (c unit d)
			//(a unit b) unit (c unit d)
			int[][] nArray={
							   new int[]{1,0,0,1,0,0,0,0},
							   new int[]{1,0,0,0,0,1,0,0},
							   new int[]{0,0,1,0,0,1,0,0},
							   new int[]{0,0,1,0,0,0,0,1},
							   new int[]{0,0,0,0,1,0,0,1},
							   new int[]{1,0,0,1,1,0,0,1}
			
						   };
			for(int n1=0;n1<4;n1++)
			{
				for(int n2=0;n2<4;n2++)
				{
					if(n2 != n1)
					{
						for(int n3=0;n3<4;n3++)
						{
							if(n3 != n2 && n3 != n1)
							{
								for(int n4=0;n4<4;n4++)
								{
									if(n4 != n3 && n4 != n2 && n4 != n1)
									{
										for(int n5=0;n5<4;n5++)
										{
											for(int n6=0;n6<4;n6++)
											{
												for(int n7=0;n7<4;n7++)
												{
													// strData alternates value and operator, so even
													// positions hold values and odd positions hold
													// operators.
													string[] strData=new string[]{strUnit[nStart + n1], strSymbol[n5], strUnit[nStart + n2], strSymbol[n6], strUnit[nStart + n3], strSymbol[n7], strUnit[nStart + n4]};
													for(int n=0;n<6;n++)
													{
														string strExpress="";
														// A 1 at an even slot j puts "(" before strData[j].
														// A 1 at an odd slot puts ")" before the operator at
														// j, or after the last value at slot 7. Row
														// {1,0,0,1,0,0,0,0} yields (a+b)+c+d.
														for(int j=0;j<8;j++)
														{
															if(nArray[n][j]==1)
															{
																if(j%2==0)
																	strExpress+="(";
																else
																	strExpress+=")";
															}
															if(j<7)
																strExpress+=strData[j];
														}
														PolandData polandData=new PolandData(strExpress);
														// The value is nudged by 0.0001 and rounded to three
														// places before an exact comparison with
														// dResultCost, so 23.99996 becomes 24.000, and a
														// target with more than three decimal places can
														// never match.
														double dResult=Math.Round(polandData.valueD+0.0001,3);
														if(dResult==dResultCost)
														{
															string strResult;
															string strResult2;
															if(bOptimize)
															{
																// The displayed form comes from adjustment and sign
																// balancing without merging; the fully merged form
																// is used only to detect duplicates.
																MultiFork fork=(MultiFork)polandData;	// 转换成多叉树
																while(fork.AdjustSonNode(false))		// 调整节点位置
																	;
																fork.IntelliReverseNode();
																strResult = String.Format(" {0}\t={1}", fork.express, dResult);
																while(fork.AdjustSonNode(true))			// 合并
																	;
																strResult2 = String.Format(" {0}\t={1}", fork.express, dResult);
															}
															else
															{
																strResult = String.Format(" {0}\t={1}",polandData.express, dResult);
																strResult2 = strResult;
															}
															// Duplicates are found by a substring search in the
															// accumulated merged forms, so a match is counted
															// once even when several orders or bracket patterns
															// reduce to the same text.
															if(strTempResult.IndexOf(strResult2)<0)
															{
																strTempResult=strTempResult+strResult2+"\r\n";
																strCalResult=strCalResult+strResult+"\r\n";
																nCount++;
															}
														}

													}

												}
											}
										}
									
									}
								}
							}
						}
					}
				}
			}
			return nCount;
		}
	}
}
