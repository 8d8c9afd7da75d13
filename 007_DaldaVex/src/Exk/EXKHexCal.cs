/*
 * Holds the triangular fraction table, its completed-row count kValue, and the XML document that
 * persists them, and exposes parameterless entry points for threads. LoadFromFile fills the table
 * and kValue from a saved document, and StepThread extends the table by calling StepOne
 * repeatedly. WriteXML appends the newest row and its timing to the in-memory document, which only
 * SaveXML writes to disk. Validate checks a finished row against a direct power sum. The callbacks
 * set through Progress, Report and Step get stage and position numbers, and each is invoked only
 * when set.
 */
using System;
using System.IO ;
using System.Xml ;
using DaldaVex.Maths;
using DaldaVex.Parallel ;

namespace DaldaVex.Exk
{
	public partial class EXKHexCal
	{
		//the number of parameter adapt to FractionHex type 
		private const int COUNT = 1000 ;

		private XmlDocument doc ;

		public enum EnumStep { enumThreadBegin = 0,enumThreadEnd ,enumLoadBegin,enumLoadEnd , enumBegin , enumWriteXML, enumPredigest , enumReport , enumEnd}

		public delegate void ProgressCallBack( int nPos );
		public delegate void ReportCallBack( int nIndex , string strValue ) ;
		public delegate void StepCallBack( EnumStep nStep , int nPosCount );

		//Predigest 
		ProgressCallBack callbackProgress;
		ReportCallBack callbackReport ;
		StepCallBack callbackStep ;

		private FractionHex[] fOriginalParam;

		private uint kValue ;
		private bool bLoadData ;
		private bool bNeedSaveXML ;
		private bool bNeedReportResult;
		private bool bAdvance ;	// 第 kValue+1 阶已提前算好

		uint nStepCount = 1 ;
		string strXMLFile = "Default.XML";
		uint nReportK = 1;
		string strOprServer = "localhost" ;
		int  nOprPort ;
 
		// the arguments of current thread 

		/// <summary>
		/// constructor
		/// </summary>
		/// <returns></returns>
		public EXKHexCal()
		{
			doc = new XmlDocument();

			// Rows 1..COUNT need 1 + 2 + … + COUNT = COUNT(COUNT−1)/2 + COUNT slots, with row n
			// starting at n(n−1)/2.
			int len = COUNT * (COUNT -1 ) / 2 + COUNT ; 
			fOriginalParam = new FractionHex[ len  ];// n( n - 1)/2 + COUNT; 
		}

		public  ProgressCallBack Progress
		{
			set{callbackProgress = value ;}
		} 

		public  ReportCallBack Report
		{
			set{callbackReport = value ;}
		} 

		public  StepCallBack Step
		{
			set{callbackStep = value ;}
		} 

		public uint ExpValue
		{
			get{ return kValue ; }
		}

		public uint StepCount
		{
			get { return nStepCount ;}
			set { nStepCount = value ;}
		}

		// XMLFile Manage

		public string XMLFile
		{
			get{ return strXMLFile ;}
			set{ strXMLFile = value ;}
		}

		public uint ReportK 
		{
			get{ return nReportK ;}
			set{ nReportK = value ;}
		}

		public bool NeedSaveXML 
		{
			get{ return bNeedSaveXML ;}
			set{ bNeedSaveXML = value ;}
		}

		public bool NeedReportResult 
		{
			get{ return bNeedReportResult ;}
			set{ bNeedReportResult = value ;}

		}

		/// <summary>
		/// A missing file changes nothing. bLoadData then stays false, and the writers build the
		/// document skeleton on first use.
		/// </summary>
		public void LoadFromFile(string  strXMLFile )
		{
			// load k , parameters
			if( File.Exists(strXMLFile) ) 
			{
				bool initialized = true ;
				kValue = 0 ;
				// Cleared because a loaded file holds rows only up to its count, so the next
				// StepOne must compute row count+1 itself.
				bAdvance = false ;
				try
				{
					// With no resolver, external DTDs and entities referenced by the file are not
					// fetched.
					doc.XmlResolver = null ;
					doc.Load(strXMLFile);

					XmlNode docElement = doc.DocumentElement;
					//  Prepare Arguments 
					if( docElement.ChildNodes.Count == 3)
					{

						LongHex hex = (LongHex)docElement.ChildNodes[0].FirstChild.Value ;

						uint  count = (uint)(long)hex ;

						if( callbackStep != null )
							callbackStep(EnumStep.enumLoadBegin, (int)(count *(count +1 )/ 2 )) ;

						// Param Value
						System.Xml.XmlNode pNode = docElement.ChildNodes[1] ;
						int nPos = 0 , nLen = 0 ;
						// Entries are placed by document order, not by element name, so VParam
						// children must appear in index order.
						foreach( System.Xml.XmlNode node in pNode.ChildNodes)
						{
							fOriginalParam[nPos] = new FractionHex( node.FirstChild.Value , false ) ;
							nLen += fOriginalParam[nPos].Length ;
							nPos ++ ;
							if( callbackProgress != null)
								callbackProgress( nPos  );
						}

						kValue = count  ;
						initialized = false ;
					}
				}
				catch( XmlException )
				{
					// do nothing 
				}
				if( initialized )
				{
					// initialize XML 
					InitializeXML();
				}
				if( callbackStep != null )
					callbackStep(EnumStep.enumLoadEnd,0 ) ;

				bLoadData = true ;
			}
		}

		private void InitializeXML()
		{
			// Create Root Element 
			XmlElement dataNode = doc.CreateElement("DaldaVex");
			// No declaration is added, so this root is doc.ChildNodes[0] just below. The other
			// methods find Count, VParam and TParam at child indexes 0, 1 and 2.
			doc.AppendChild(dataNode);

			XmlElement kNode = doc.CreateElement("Count") ;
			kNode.InnerText = "0";
			doc.ChildNodes[0].AppendChild(kNode);

			// 写入预整理参数
			XmlElement vNode = doc.CreateElement("VParam") ;
			dataNode.AppendChild(vNode);

			XmlElement timeNode = doc.CreateElement("TParam") ;
			dataNode.AppendChild(timeNode);

			// Marks the document as ready so the writers do not build a second skeleton.
			bLoadData = true ;
		}

		/// <summary>
		/// 增量写入整理参数到XML文件 
		/// </summary>
		private void WriteXML()
		{
			// write kNode , vNode , timeNode 
			uint kCount = kValue ;
			if( callbackStep != null )
				callbackStep(EnumStep.enumWriteXML , (int)kCount ) ;

			if( !bLoadData )
				InitializeXML();

			System.Xml.XmlNode docNode = doc.DocumentElement;
			
			System.Xml.XmlNode vChild = docNode.ChildNodes[1];
			uint nLen ;
			// Start of row kCount. For kCount = 3, entries 3, 4 and 5 are written as
			// Param3..Param5, so element names carry the global table index.
			nLen =  (uint)((  kCount- 1 ) * kCount / 2 );
			string strParamName ;
			XmlElement param ;
			for( int i = 0; i < kCount ; i ++ )
			{
				strParamName = "Param" + (nLen + i ).ToString();
				param = doc.CreateElement(strParamName);
				param.InnerText = fOriginalParam[nLen+i].Export(false) ;
				vChild.AppendChild(param);
				if( callbackProgress != null )
					callbackProgress( i  + 1) ;
			}

			// Save Node Count 
			XmlElement count = doc.CreateElement("Count");

			count.InnerText = kCount.ToString();
			// Count is replaced rather than appended, which keeps it at child index 0.
			docNode.ReplaceChild(count , docNode.FirstChild );
		}

		/// <summary>
		/// 增量写入整理参数及整理所计量的时间
		/// </summary>
		/// <param name="strNeedTime"></param>
		private void WriteXML(string strNeedTime )
		{
			// write kNode , vNode , timeNode 
			if( !bLoadData ) // time must be written after WriteXML()
				InitializeXML();

			System.Xml.XmlNode docNode = doc.DocumentElement;
			System.Xml.XmlNode timeChild = docNode.ChildNodes[2];
			string strParamName ;
			// Runs after kValue is raised, so the time for row k is stored as Param{k} under
			// TParam.
			strParamName = "Param" + kValue.ToString() ;
			XmlElement param = doc.CreateElement(strParamName);

			param.InnerText = strNeedTime ;
			timeChild.AppendChild(param);
		}

		/// <summary>
		/// 将整理参数及计算时间写入到XML 文件
		/// </summary>
		/// <param name="strXMLFile"></param>
		public void SaveXML( string strXMLFile )
		{
			doc.Save(strXMLFile );
		}
		#region // Operated Server 

		public string OprServer
		{
			get
			{
				return strOprServer ;
			}
			set
			{
				strOprServer = value ;
			}
		}

		public int OprPort
		{
			get
			{
				return nOprPort ;
			}
			set
			{
				nOprPort = value ;
			}
		}

		/// <summary>
		/// Validate...
		/// </summary>
		/// <param name="nK"></param>
		/// <param name="nBase"></param>
		/// <returns></returns>
		public bool Validate(uint nK, int nBase)
		{
			// Only finished rows can be checked. Row entries are coefficients of descending powers
			// of nBase, and result is nBase·(nBase+1)·that polynomial minus LemX, the sum of Xn(j,
			// nK). For nK = 2 and nBase = 10, (1/3·10 + 1/6)·10·11 = 385, which equals LemX for
			// squares, so the row passes.
			if( nK <= kValue )
			{
				int j ;
				LongHex LemX ;
				LemX = new LongHex( 0 );
				for( j = 1 ; j <= nBase ; j ++ )
				{
					LemX += LongHex.Xn((long)j , nK);
				}
				FractionHex result = new FractionHex( 0 );
				// 提前一个预计算值  
				uint FNode; 
				FNode = (uint)( ( nK - 1 ) * nK / 2 );

				for( uint pp = 0 ; pp < nK ; pp ++ )
				{
					FractionHex rm = fOriginalParam[FNode+pp];
					FractionHex rmx =  rm * ( FractionHex.Xn((FractionHex)nBase,( nK - pp - 1 ) ) ) ;
					result += rmx ;
				}
				result *= (FractionHex)nBase ;
				result *= (FractionHex)( nBase+1 ) ;
				result -= (FractionHex)LemX ;
				return (FractionHex)0L == result ;
			}
			return false ;
		}

		#endregion 

		/// <summary>
		/// 装入线程
		/// </summary>
		public void LoadThread()
		{
			// load params , k 
			LoadFromFile(strXMLFile);
		}

		/// <summary>
		/// Reads rows 1..nReportK, so those rows must be filled first, and nReportK must stay below
		/// 1000 for ReportResult's buffer.
		/// </summary>
		public void ReportThread()
		{
			ReportResult( nReportK);
		}

		/// <summary>
		/// 步进线程
		/// </summary>
		public void StepThread()
		{
			// begin thread 
			if( callbackStep != null )
				callbackStep(EnumStep.enumThreadBegin,0 ) ;
			// Clamps the step count so kValue never passes COUNT. The shortened count is stored
			// back into StepCount.
			if( nStepCount + kValue > COUNT )
				nStepCount = COUNT - kValue ;

			for( int i = 0 ; i < nStepCount ; i ++ )
				StepOne( bNeedSaveXML , bNeedReportResult);

			if( callbackStep != null )
				callbackStep(EnumStep.enumThreadEnd,0 ) ;
		}
	} 
}
