/*
 * Keeps the same triangular table as an ordered list of (id, fraction) items, with list position
 * serving as the table index. It reads and writes the XML layout of EXKHexCal, using Count and
 * VParam; a TParam child is neither required nor written. UnPack appends entries received as
 * length-prefixed text. Cal computes one entry from the earlier rows with the same diagonal
 * recurrence as EXKHexCal.CalRow. CheckKNode verifies a finished row against a direct power sum.
 */
using System;
using System.Collections;

using System.Xml;
using System.IO;

using DaldaVex.Maths ;

namespace DaldaVex.Parallel
{
	public class FractionCollection
	{
		public enum EnumStep { enumLoadBegin = 0 , enumLoadEnd  = 1 };

		public delegate void ProgressCallBack( int nPos );
		public delegate void StepCallBack(EnumStep nStep , int nPosCount );

		/// <summary>
		/// Loading and UnPack set ids to list positions. Remove matches by id, while RemoveAt and
		/// the indexer go by position.
		/// </summary>
		public class NodeItem
		{
			long lId ;
			FractionHex fData = new FractionHex(0L);

			public NodeItem (long id , FractionHex data )
			{
				lId = id ;
				fData = data ;
			}

			public long NodeId  
			{
				get { return lId ;}
				set { lId = value ;}
			}
			
			public FractionHex Data
			{
				get { return fData ;}
				set { fData = value ;}
			}
		}

		StepCallBack callbackStep ;
		ProgressCallBack callbackProgress ; 

		#region members

		ArrayList list = new ArrayList();

		#endregion 
		
		#region constructor 

		public FractionCollection()
		{
		}
		#endregion 
		#region methods
		public virtual int Add( long lId , FractionHex fData)
		{
			NodeItem item = new NodeItem(lId , fData ) ;
			// return the index of the node which be added
			return list.Add(item );	
		}
		/// <summary>
		/// Indexes at or past Count are ignored.
		/// </summary>
		public virtual void RemoveAt (int nIndex)
		{
			if( nIndex < list.Count)
				list.RemoveAt(nIndex);
		}
		/// <summary>
		/// Removes only the first item with this id; an absent id does nothing.
		/// </summary>
		public virtual void Remove (int nNodeId)
		{
			for(int i = 0 ; i < list.Count ; i ++ )
			{
				NodeItem item = (NodeItem)list[i];
				if( item.NodeId == nNodeId )
				{
					list.RemoveAt(i);
					return ;
				}
			}
		}

		public virtual void RemoveAll ()
		{
			list.Clear();
		}

		/// <summary>
		/// the Count property indicates the item count of Collection.
		/// </summary>
		public virtual long Count
		{
			get { return list.Count; }
		}

		public int KCount 
		{
			// Gives the number of complete rows: 6 items give 3, and 5 items give 2.
			get { return (int)GetKValuefromCount((uint)Count ); }
		}
		
		public NodeItem this[int nIndex]
		{
			get 
			{
				// Returns null, not an exception, for an index at or past Count.
				return( nIndex < list.Count )? (NodeItem)list[nIndex] : null ; 
			}
		}
	
#endregion
		public ProgressCallBack Progress
		{
			set{ callbackProgress = value ; }
		}

		public StepCallBack Step
		{
			set{ callbackStep = value ; }
		}

		public void LoadFromExkFile(string  strXMLFile )
		{
			LoadFromExkFile( strXMLFile , false );
		}

		public void LoadFromExkFile(string  strXMLFile , bool bLastNode )
		{
			if( File.Exists(strXMLFile) ) 
			{
				try
				{
					XmlDocument doc = new System.Xml.XmlDocument();
					doc.XmlResolver = null ;

					doc.Load(strXMLFile);
					System.Xml.XmlNode docElement = doc.DocumentElement;
					//  Prepare Arguments 
					if( docElement.ChildNodes.Count >= 2)
					{
						// Existing items are cleared only after the document has parsed and has at
						// least Count and VParam.
						RemoveAll();

						LongHex hex = (LongHex)docElement.ChildNodes[0].FirstChild.Value ;
						uint kValue = (uint)(long)hex ;

						// With bLastNode, the announced total is kValue instead of the entry
						// count, but all entries are still loaded.
						if( callbackStep != null )
						{
							if( bLastNode )
								callbackStep(EnumStep.enumLoadBegin,(int)kValue ) ;
							else 
								callbackStep(EnumStep.enumLoadBegin,(int)(kValue *(kValue +1 )/ 2 )) ;
						}

						// Param Value
						System.Xml.XmlNode pNode = docElement.ChildNodes[1] ;
						int nPos = 0 ;
						foreach( System.Xml.XmlNode node in pNode.ChildNodes)
						{
							// Ids are positions in document order, whatever the element names are.
							Add(nPos ,new FractionHex(node.FirstChild.Value,false) );
							nPos ++ ;
							if( callbackProgress != null)
								callbackProgress(nPos  );
						}

						if( callbackStep != null )
							callbackStep(EnumStep.enumLoadEnd,0 ) ;
					}
				}
				catch(XmlException)
				{
					// do nothing 
				}

			}
		}

		public void WriteXML(string  strXMLFile )
		{
			try
			{
				XmlDocument doc = new System.Xml.XmlDocument();

				XmlElement writeNode = doc.CreateElement("DaldaVex");

				doc.AppendChild(writeNode);

				XmlElement kNode = doc.CreateElement("Count") ;
				kNode.InnerText = "0";
				doc.ChildNodes[0].AppendChild(kNode);

				// 写入预整理参数
				XmlElement vNode = doc.CreateElement("VParam") ;
				writeNode.AppendChild(vNode);

				if( callbackStep != null )
					callbackStep(EnumStep.enumLoadBegin , (int)this.Count );

				System.Xml.XmlNode docNode = doc.DocumentElement;

				System.Xml.XmlNode vChild = docNode.ChildNodes[1];
				string strParamName ;
				XmlElement param ;
				// Element names are numbered from 0 by list position, and item ids are not
				// written.
				for( int i = 0 ; i < this.Count ; i ++ )
				{
					strParamName = "Param" + i.ToString();
					param = doc.CreateElement(strParamName);
					param.InnerText = this[i].Data.Export(false);
					vChild.AppendChild(param);
					if( callbackProgress != null )
						callbackProgress( i + 1 ) ;
				}
				// update Count 
				XmlElement count = doc.CreateElement("Count");
				// Count holds complete rows only, so trailing entries of an unfinished row are
				// saved but not counted.
				count.InnerText = this.KCount.ToString();
				docNode.ReplaceChild(count , docNode.FirstChild );

				if( callbackStep != null )
					callbackStep(EnumStep.enumLoadEnd , this.KCount ) ;

				doc.Save(strXMLFile);
			}
			catch(XmlException)
			{
				// do nothing 
			}			
		}

		public int UnPack(string strData)
		{
			int nCount = 0 ;
			long lTotalCount = this.Count ;
			int nPos = 0 ;
			// Each record is a 4-character length field read by Hex2Long, followed by that many
			// characters of fraction text, and ids continue from the current Count. A record whose
			// stated length runs past the string ends parsing, and earlier records stay added. A
			// 10-character string holding one record of length 6 adds one item and stops at nPos =
			// 10.
			while( ( nPos + 4 ) <= strData.Length )
			{
				int length = (int)ParallelData.Hex2Long(strData.Substring( nPos , 4 ) );
				if( (nPos + length + 4) > strData.Length )
					break; // wrong length
				Add((int)( lTotalCount + nCount ) , new FractionHex(strData.Substring(nPos + 4 , length ) , false ) );
				nPos += 4 + length ;
				nCount ++ ;
			}//end while
			return nCount ;
		}

		/// <summary>
		/// 通过序列id 求 k ，公式 k ( k - 1 ) / 2 + k = id + 1
		///   => k ^ 2 + k - 2 id = 0 
		///   => 2. k = -1.0 +/- sqrt( 1 + 8 id )
		/// </summary>
		/// <param name="nCount"> id的值</param>
		/// <returns></returns>
		public static uint GetKValuefromCount( uint nCount )
		{
			// Floors the positive root to get the largest k with k(k+1)/2 ≤ nCount. nCount = 6
			// gives (7 − 1)/2 = 3, and nCount = 5 gives (√41 − 1)/2 ≈ 2.7, so 2.
			return (uint)(  (Math.Sqrt(nCount * 8 + 1) - 1 ) / 2 );
		}
		
		/// <summary>
		/// Cal result
		/// </summary>
		/// <param name="nId"></param>
		/// <returns></returns>
		public string Cal( uint nId )
		{
			// mc is the row that holds nId and k is its place in that row. For nId = 2, mc = 2 and
			// k = 1, and the loop yields (2 − (1/2)·3)/3 = 1/6, as CalRow(2) does. For nId = 0, mc
			// = 1 and the result is 1/2.
			uint mc = GetKValuefromCount(nId)+ 1 ; ;
			uint k = nId - mc * ( mc -1 ) / 2 ;

			FractionHex Result = (FractionHex) LongHex.Cmn( mc , k );
			// Needs all mc(mc−1)/2 items of the earlier rows, but not the entry itself. Otherwise
			// it returns an empty string.
			if( list.Count >= ( mc * ( mc - 1 ) / 2 ))
			{
				uint wi = mc * ( mc - 1 ) / 2 + k;
				for( uint m = mc ; m > mc - k; m -- )
				{
					wi -= m ;
					Result -= ((NodeItem)list[ (int)wi ]).Data * (FractionHex)LongHex.Cmn( mc + 1 , m - 1 );
				}
				Result /= (FractionHex)(mc + 1);
				return new VExpressHex(Result).SnapShot ;
			}
			return "";
		}
		/// <summary>
		/// verified 
		/// </summary>
		/// <param name="nK">the count of un - known variable</param>
		/// <param name="nBase"> the base of value </param>
		/// <returns></returns>
		public virtual bool CheckKNode(uint nK , int nBase )
		{
			// Performs the same check as EXKHexCal.Validate, reading items by list position. A row
			// past KCount returns false.
			if( nK <= this.KCount )
			{
				int j ;
				LongHex LemX ;
				LemX = new LongHex( 0 );
				for( j = 1 ; j <= nBase ; j ++ )
				{
					LemX += LongHex.Xn( j , nK);
				}
				FractionHex result = new FractionHex( 0 );
				// 提前一个预计算值  
				uint FNode; 
				FNode = (uint)( ( nK - 1 ) * nK / 2 );

				for( uint pp = 0 ; pp < nK ; pp ++ )
				{
					FractionHex rm = this[(int)(FNode + pp)].Data ;
					FractionHex rmx =  rm * ( FractionHex.Xn((FractionHex)nBase, ( nK - pp - 1 ) )) ;
					result += rmx ;
				}
				result *= (FractionHex)nBase ;
				result *= (FractionHex)( nBase+1 ) ;
				result -= (FractionHex)LemX ;

				return (FractionHex)0 == result ;

			}
			return false ;
		}
		/// <summary>
		/// CheckLast
		/// </summary>
		public virtual bool CheckLast()
		{
			// Checks the last complete row with base 10.
			return CheckKNode((uint)KCount , 10);
		}

	} 
}
