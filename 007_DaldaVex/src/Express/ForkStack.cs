/*
 * A last-in, first-out stack of MultiFork held in an ArrayList; Push returns the new index, and
 * Pop returns null when the stack is empty.
 */
using System.Collections;

namespace DaldaVex.Express
{
	/// <summary>
	/// ForkStack 栈
	/// </summary>
	public class ForkStack
	{
		private ArrayList m_list;

		public ForkStack()
		{
			m_list = new ArrayList();
		}

		public int Push(MultiFork fork)
		{
			return m_list.Add(fork);
		}

		public MultiFork Pop()
		{
			int nCount = m_list.Count;
			if (nCount > 0)
			{   
				MultiFork fork = (MultiFork)m_list[nCount-1];
				m_list.RemoveAt(nCount-1);
				return fork;
			}
			return null;
		}

		public int Count
		{
			get {return m_list.Count;}
		}
	}
}
