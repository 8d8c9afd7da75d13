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
			LongHex vNow ;
			LongHex k1Now;
			vNow = (LongHex)kNow ;
			k1Now = (LongHex)(kValue+2) ;
			FractionHex vLem ;
			//--------------------------------

			if( callbackStep != null )
				callbackStep(EnumStep.enumWriteXML , (int)kNow ) ;
			//--------------------------------
			if( callbackStep != null )
				callbackStep(EnumStep.enumPredigest,0 ) ;

			vLem = vNow.PowMinus();

			vLem *= (FractionHex)2 ;

			uint sptr ;
			sptr = kValue * (kValue+1)/2;
			// 提前一个预计算值  
			uint vnow = sptr + kValue ; 
			//现在到了阶=n+1了，以下新开始n+1阶的计算
			// 这个就是 a0
			FractionHex FData ; 
			for(  uint pp = 0 ; pp < kValue + 1 ; pp ++ )
			{
				if( pp == kValue )
				{
					FData =  fOriginalParam[sptr + pp] - (FractionHex)vNow ;
					fOriginalParam[vnow + pp ] = (FractionHex)0L;
				}
				else
				{
					FractionHex mtmp = fOriginalParam[sptr + pp]*FractionHex.Xn((FractionHex)10,kValue - pp);
					mtmp *= vLem ;
					FractionHex rm = fOriginalParam[sptr + pp] - mtmp;
					fOriginalParam[vnow+pp]= mtmp ;
					fOriginalParam[sptr+pp] = rm ;
				}
			}
			FractionHex tempvar = FractionHex.Xn((FractionHex)10,kValue );

			for( uint v1 = 0 ; v1 < kValue ; v1 ++ )
			{
				uint vptr = v1 * ( v1 + 1  ) / 2 ;
				uint tPos = vptr + v1 ;
				FractionHex tdiv = new FractionHex( LongHex.XnDivY( vNow - 1 , LongHex.Cmn( kValue - v1 + 1 , v1 + 1) ).Mul((uint)(v1+1)) );
				FractionHex tx = tempvar - tdiv * vLem ;
			
				FractionHex rm = fOriginalParam[tPos] - tx;
				fOriginalParam[vptr + v1] = tx ;
				fOriginalParam[tPos] = rm ;
			}

			if( callbackStep != null )
				callbackStep(EnumStep.enumReport,(int) kNow ) ;

			if( bReport )
			{
				ReportResult(kNow);
			}
			if( callbackStep != null )
				callbackStep(EnumStep.enumEnd,0 ) ;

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
