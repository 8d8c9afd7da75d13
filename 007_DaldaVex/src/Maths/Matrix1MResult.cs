using System;

namespace DaldaVex.Maths
{
	/// <summary>
	/// 核函数为:k=1.0/pow(1.0+pow(i-j,2.0),2.0);
	/// </summary>
	public class Matrix1MResult : MatrixResult
	{
		public Matrix1MResult(int nMatrixSize) : base(nMatrixSize)
		{
			Init1MBaseMatrix(nMatrixSize);
		}

		/// <summary>
		/// 根据行和列初始化基本矩阵
		/// </summary>
		/// <param name="nMatrixSize"></param>
		public void Init1MBaseMatrix(int nMatrixSize)
		{
			// Kernel values depend only on the distance between i and j: 1 on the diagonal, 0.25
			// at distance 1, 0.04 at 2 and 0.01 at 3.
			double[,] tmpBaseMatrix=new double[nMatrixSize,nMatrixSize];
			for(int i=0;i<nMatrixSize;i++)
				for(int j=0;j<nMatrixSize;j++)
				{
					// 采用同一个核函数
					tmpBaseMatrix[i,j]=(1.0/(Math.Pow(1.0+Math.Pow((i-j),2),2)));
				}

			// 默认60秒循环
			base.InitBaseMatrix(tmpBaseMatrix,60);
			// Sixty slots, one per second of the minute, all start without a result.
			bHasResult=new bool[60];
			for(int i=0;i<60;i++)
				bHasResult[i]=false;
		}

		/// <summary>
		/// 对矩阵的某一列设定结果，并且根据当前时间进行设定，
		/// 这种假设是认为系统反应速度很快
		/// </summary>
		/// <param name="nCalCol"></param>
		/// <param name="dResult"></param>
		public void Set1MResult(int nCalCol,double dResult)
		{
			// The slot is the current second, 0 to 59. The overload below stores the square, so 3
			// and -3 both store 9.
			int nRGIndex=DateTime.Now.Second;
			Set1MResult(nCalCol,nRGIndex,dResult);
		}

		/// <summary>
		/// 对矩阵的某一列设定结果
		/// 这种假设是认为系统反应速度很快
		/// </summary>
		/// <param name="nCalCol"></param>
		/// <param name="nRGIndex"></param>
		/// <param name="dResult"></param>
		public void Set1MResult(int nCalCol,int nRGIndex,double dResult)
		{
			// 平方过的值
			SetResult(nCalCol,nRGIndex,Math.Pow(dResult,2));
			System.Console.WriteLine("Col={0},RG={1},Set Result={2}",nCalCol,nRGIndex,dResult);
		}

		/// <summary>
		/// 求得某一列的加权和(差分情况),以前的时间开始．
		/// </summary>
		/// <param name="nCalCol"></param>
		/// <returns></returns>
		public double Get1MValue(int nCalCol)
		{
			// Reads the previous second's slot: at second 0 it reads 59, and at second 15 it reads
			// 14.
			int nRGIndex=(DateTime.Now.Second+59)%60;
			return Get1MValue(nCalCol,nRGIndex);
		}

		/// <summary>
		/// 求得某一列的加权和(差分情况),以前的时间开始．
		/// </summary>
		/// <param name="nCalCol"></param>
		/// <param name="nRGIndex"></param>
		/// <returns></returns>
		public double Get1MValue(int nCalCol,int nRGIndex)
		{
			// 求得开方后的值
			double dResult=GetValue(nCalCol,nRGIndex);
			// A positive sum returns its root. Zero or a negative sum returns -sqrt(-x) and is
			// logged as invalid: -4 gives -2, and 0 gives 0.
			if(dResult>0)
			{
				dResult=Math.Sqrt(dResult);
				System.Console.WriteLine("Col={0},RG={1},Get Result={2}({3})",
					nCalCol,nRGIndex,dResult,Math.Sqrt(GetResult(nCalCol,nRGIndex)));
				return dResult;
			}
			else
			{
				dResult=-Math.Sqrt(-dResult);
				System.Console.WriteLine("Col={0},RG={1},Exist invalid value.", 
					nCalCol,nRGIndex);
				return dResult;
			}
		}


		/// <summary>
		/// 求得某一列的结果
		/// </summary>
		/// <param name="nCalCol"></param>
		/// <returns></returns>
		public double Get1MResult(int nCalCol)
		{
			int nRGIndex=(DateTime.Now.Second+59)%60;
			return Get1MResult(nCalCol,nRGIndex);
		}

		/// <summary>
		/// 求得某一列的结果
		/// </summary>
		/// <param name="nCalCol"></param>
		/// <param name="nRGIndex"></param>
		/// <returns></returns>
		public double Get1MResult(int nCalCol,int nRGIndex)
		{
			// No square root is taken here, unlike Get1MValue.
			return GetResult(nCalCol,nRGIndex);
		}
	}
}
