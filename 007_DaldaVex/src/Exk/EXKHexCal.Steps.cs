/*
 * Advances and reports the triangular table in fOriginalParam, where row n holds n fractions
 * starting at index n(n−1)/2. StepOne is the per-step driver. It fills row kValue+1 unless that
 * row was computed ahead, computes the following row in advance, and can run ReportResult over the
 * finished rows. It then raises kValue and records the new row and the elapsed time in the XML
 * document. CalRow builds a row only from earlier rows, so rows must be filled in increasing
 * order.
 */
using System;
using DaldaVex.Maths;

namespace DaldaVex.Exk
{
	public partial class EXKHexCal
	{
		#region Step methods 
		private void ReportResult( uint nRepK)
		{
			uint kValue = nRepK ;
			if( callbackReport != null )
				callbackReport(0,"Calculating ...");

			LongHex hex ;
			FractionHex FGet ;
	
			FractionHex [] fConstValues  ;

			fConstValues = new FractionHex[1000];  
			fConstValues[0] = new FractionHex(1); // A0 = 1

			// A[k] uses every earlier A, so the values are built in order. For k = 1, with Cmn
			// giving binomials as in CalRow's summary, FGet = 1 − A0·1·(1/2) = 1/2, so A1 = 1/2.
			// fConstValues has 1000 slots, so kValue must stay below 1000.
			for( uint k = 1 ; k <= kValue ; k ++ )
			{
				FGet = (FractionHex)LongHex.Cmn(k,k);
				uint kStart = k * ( k - 1 ) / 2 ;
				if( callbackReport != null )
					callbackReport(1,"Calculating(" + k.ToString()+")...");

				for( uint i = k ; i > 0 ; i -- )
				{
					hex = LongHex.Cmn( k ,  k - i +1 ) ;
					FractionHex KAi = fConstValues[ k - i ] * (FractionHex)hex ;
					FGet -= KAi * fOriginalParam[kStart + i -1 ];
				}				
				fConstValues[k] = FGet / (FractionHex)k ;
				if( callbackReport != null )
					callbackReport((int)k,fConstValues[k].SnapShot );
			}
			if( callbackReport != null )
				callbackReport(-1,"OK!");
		}

		/// <summary>
		/// 算出第 n 阶 (自 n(n-1)/2 起的 n 项), 与 FractionCollection.Cal 同一递推:
		/// 第 pp 项 = ( C(n,pp) - Σ 前 pp 阶斜向各项 * C(n+1,m-1) ) / (n+1)
		/// </summary>
		private void CalRow( uint n )
		{
			uint sptr = n * ( n - 1 ) / 2 ;
			for(  uint pp = 0 ; pp < n ; pp ++ )
			{
				FractionHex FData = (FractionHex)LongHex.Cmn( n , pp ) ;
				uint wi = sptr + pp ;
				// Walks back along a diagonal. The first pass lowers wi by n to entry pp−1 of row
				// n−1, the next to entry pp−2 of row n−2, and so on down to entry 0 of row n−pp.
				// Those rows must already be filled. For n = 2, pp = 1: 2 − (1/2)·3 = 1/2, which
				// divided by 3 gives 1/6. Row 1 is [1/2] and row 2 is [1/3, 1/6].
				for( uint m = n ; m > n - pp ; m -- )
				{
					wi -= m ;
					FData -= fOriginalParam[wi] * (FractionHex)LongHex.Cmn( n + 1 , m - 1 ) ;
				}
				fOriginalParam[sptr + pp] = FData / (FractionHex)( n + 1 ) ;
			}
		}

		/// <summary>
		///	一次子计算需要整理的长计算参数 which was invoked from steping thread 
		/// </summary>
		/// <param name="bSaveXML"></param>
		/// <param name="bReport"></param>
		private void StepOne(bool bSaveXML , bool bReport )
		{
			uint kNow = kValue + 1 ;
			if( callbackStep != null )
				callbackStep(EnumStep.enumBegin,(int)kNow ) ;
			DateTime nowtime = System.DateTime.Now ;
			//--------------------------------

			if( callbackStep != null )
				callbackStep(EnumStep.enumWriteXML , (int)kNow ) ;
			//--------------------------------
			if( callbackStep != null )
				callbackStep(EnumStep.enumPredigest,0 ) ;

			// LoadFromFile clears bAdvance because a file stores rows only up to its count. After
			// any step, the next row is already filled.
			if( !bAdvance )	// 空表或装入的表: 本阶还没提前算好
				CalRow( kNow ) ;
			// 提前一个预计算值: 下一阶
			if( kNow < COUNT )
				CalRow( kNow + 1 ) ;
			bAdvance = true ;

			if( callbackStep != null )
				callbackStep(EnumStep.enumReport,(int) kNow ) ;

			if( bReport )
			{
				ReportResult(kNow);
			}
			if( callbackStep != null )
				callbackStep(EnumStep.enumEnd,0 ) ;

			// kValue is raised before writing, so WriteXML emits the row just finished and the
			// time entry is named after it. The measured span covers the calculation, the report
			// and that first write.
			++kValue ;
			if( bSaveXML )
			{
				WriteXML();
				// must save after calculate.
				DateTime nowtime2 = System.DateTime.Now ;
				TimeSpan timediff = nowtime2.Subtract(nowtime);
				WriteXML(timediff.ToString());
			}
		}
		#endregion 
	}

}
