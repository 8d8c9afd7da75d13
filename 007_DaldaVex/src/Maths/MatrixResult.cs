using System.Text;

namespace DaldaVex.Maths
{
	/// <summary>
	/// 核矩阵与结果环: 基本矩阵 base[i,j] 是第 i 列对第 j 列的权重; 每列在环 (默认 60 个时间槽) 的
	/// 每个槽里存一个结果; 某列某槽的值是所有列在该槽的结果按基本矩阵加权的和.
	/// </summary>
	public class MatrixResult
	{
		protected int nMatrixSize;
		protected int nRingSize;
		protected double[,] dBaseMatrix;
		protected double[,] dResult;       // [列, 槽]
		protected bool[] bHasResult;       // 槽内是否已有结果

		public MatrixResult(int nMatrixSize)
		{
			this.nMatrixSize = nMatrixSize;
		}

		/// <summary>
		/// 设定基本矩阵与环的大小, 清空所有结果
		/// </summary>
		public void InitBaseMatrix(double[,] baseMatrix, int ringSize)
		{
			dBaseMatrix = baseMatrix;
			nRingSize = ringSize;
			dResult = new double[nMatrixSize, ringSize];
			bHasResult = new bool[ringSize];
		}

		public void SetResult(int nCalCol, int nRGIndex, double dValue)
		{
			dResult[nCalCol, nRGIndex] = dValue;
			bHasResult[nRGIndex] = true;
		}

		public double GetResult(int nCalCol, int nRGIndex)
		{
			return dResult[nCalCol, nRGIndex];
		}

		/// <summary>
		/// 某列在某槽的加权和: Σ_j base[nCalCol, j] * result[j, nRGIndex]; 槽内没有结果时为 0
		/// </summary>
		public double GetValue(int nCalCol, int nRGIndex)
		{
			double dSum = 0.0;
			if (bHasResult[nRGIndex])
				for (int j = 0; j < nMatrixSize; j++)
					dSum += dBaseMatrix[nCalCol, j] * dResult[j, nRGIndex];
			return dSum;
		}

		/// <summary>
		/// 通项: Σ_{i=0..nTop} C(nPower, i)·x^i 的展开式, 从高次到低次;
		/// MakeCommon(n, n-1) 即 (x+1)^n - x^n, 由它逐项相消可得幂和 Σ x^(n-1).
		/// </summary>
		public string MakeCommon(int nPower, int nTop)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = nTop; i >= 0; i--)
			{
				LongHex c = LongHex.Cmn((uint)nPower, (uint)i);
				if (c == 0) continue;
				if (sb.Length > 0) sb.Append("+");
				if (c != 1 || i == 0) sb.Append(c.Export(false));
				if (i > 0) sb.Append(i == 1 ? "x" : "x^" + i);
			}
			return sb.ToString();
		}
	}
}
