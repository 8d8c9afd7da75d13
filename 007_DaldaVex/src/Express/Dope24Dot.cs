using System;

namespace DaldaVex.Express
{
	/// <summary>
	/// 24点计算类(直接枚举)
	/// </summary>
	public class Dope24Dot
	{
		/// <summary>
		/// 进度返回回调函数
		/// </summary>
		/// <param name="nP1"></param>
		/// <param name="nP2"></param>
		/// <param name="nP3"></param>
		/// <param name="nP4"></param>
		/// <param name="strResult"></param>
		public delegate void ProgressCallBack(int nP1,int nP2,int nP3,int nP4,string strResult);
		private ProgressCallBack progress=null;
		/// <summary>
		/// 进度返回设定
		/// </summary>
		public ProgressCallBack Progress
		{
			set
			{
				progress = value;
			}
		}

		/// <summary>
		/// 完成回调函数
		/// </summary>
		public delegate void FinishedCallBack();
		private FinishedCallBack finish=null;
		/// <summary>
		/// 完成回调设定
		/// </summary>
		public FinishedCallBack Finished
		{
			set
			{
				finish = value;
			}
		}


		/// <summary>
		/// 默认构造函数
		/// </summary>
		public Dope24Dot()
		{}

		public void Dope()
		{
			// Each loop starts at the previous card, so every multiset of four values from 1 to 13
			// is tried exactly once, 1820 hands in all.
			for(int nP1=1;nP1<=13;nP1++)
			{
				for(int nP2=nP1;nP2<=13;nP2++)
				{
					for(int nP3=nP2;nP3<=13;nP3++)
					{
						for(int nP4=nP3;nP4<=13;nP4++)
						{
							string[] arrayNumber={nP1.ToString(),nP2.ToString(),nP3.ToString(),nP4.ToString()};
							string strResult;
							// A return of 1 counts as solved. Unsolved hands still report progress
							// with an empty string, so the callback fires for every hand.
							if(1==MultiFork.Cal24Dot(arrayNumber,24,0,true,out strResult))
							{
								if(progress!=null)
									progress(nP1,nP2,nP3,nP4,strResult);
							}
							else
								if(progress!=null)
									progress(nP1,nP2,nP3,nP4,"");
						}
					}
				}
			}

			// Called once, after the last hand, on the calling thread.
			if(finish!=null)
				finish();
		}
	}
}
