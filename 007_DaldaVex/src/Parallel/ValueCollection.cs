/*
 * Keeps a triangular table of string entries in which row r holds r + 1 entries, so k complete
 * rows hold k(k+1)/2 of them. LoadFromExkFile and WriteXML move the table to and from XML: a Count
 * element holding k, followed by a VParam element with one child per entry. Both report through
 * the Step and Progress callbacks. Pack turns a run of entries starting at a given id into one
 * string of length-prefixed chunks. It can optionally replace entries according to the parity of
 * their distance from the end of their row.
 */
namespace DaldaVex.Parallel
{
	using System.Xml;

	public class ValueCollection : NodeInfo
	{
		public enum EnumStep
		{
			enumLoadBegin,
			enumLoadEnd
		}
		public enum enumAskType
		{
			enumBlurData,
			enumAllData,
			enumEvenData,
			enumOddData,
			enumCheckData
		}
		private const string strNull = "0000";
		public delegate void ProgressCallBack(int nPos);
		public delegate void StepCallBack(EnumStep nStep , int nPosCount);
		private ProgressCallBack callbackProgress = null;
		private StepCallBack callbackStep = null;
		public ProgressCallBack Progress
		{
			set
			{
				this.callbackProgress = value;
			}
		}
		public StepCallBack Step
		{
			set
			{
				this.callbackStep = value;
			}
		}
		/// <summary>
		/// Number of complete rows; a partial last row is not counted.
		/// </summary>
		public int KCount
		{
			get
			{
				return this.GetKValuefromCount(base.Count);
			}
		}
		public void LoadFromExkFile(string strXMLFile)
		{
			if (System.IO.File.Exists(strXMLFile))
			{
				try
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.Load(strXMLFile);
					XmlNode documentElement = xmlDocument.DocumentElement;
					// Fewer than two children leaves the current entries untouched. A missing file
					// or malformed XML does too, since Load fails before RemoveAll runs.
					if (documentElement.ChildNodes.Count >= 2)
					{
						base.RemoveAll();
						DaldaVex.Maths.LongHex longHex = (DaldaVex.Maths.LongHex)documentElement.ChildNodes[0].FirstChild.Value;
						uint nKValue = (uint)(long)longHex;
						if (this.callbackStep != null)
						{
							this.callbackStep(EnumStep.enumLoadBegin , (int)(nKValue * (nKValue + 1u) / 2u));
						}
						XmlNode item = documentElement.ChildNodes[1];
						int nIndex = 0;
						foreach (XmlNode current in item.ChildNodes)
						{
							// Entries are keyed by position, not by element name, so a file
							// written with bSaveLast reloads starting at key 0.
							base.Add(nIndex.ToString() , current.InnerText);
							nIndex++;
							if (this.callbackProgress != null)
							{
								this.callbackProgress(nIndex);
							}
						}
						if (this.callbackStep != null)
						{
							this.callbackStep(EnumStep.enumLoadEnd , 0);
						}
					}
				}
				catch (XmlException)
				{
				}
			}
		}
		public void WriteXML(string strXMLFile)
		{
			this.WriteXML(strXMLFile , false);
		}
		public void WriteXML(string strXMLFile , bool bSaveLast)
		{
			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				XmlElement xmlRoot = xmlDocument.CreateElement("DaldaVex");
				xmlDocument.AppendChild(xmlRoot);
				XmlElement xmlCount = xmlDocument.CreateElement("Count");
				// Placeholder, swapped for the real row count once all entries are written.
				xmlCount.InnerText = "0";
				xmlDocument.ChildNodes[0].AppendChild(xmlCount);
				XmlElement xmlVParam = xmlDocument.CreateElement("VParam");
				xmlRoot.AppendChild(xmlVParam);
				int nKCount = this.KCount;
				int nBegin = 0;
				// bSaveLast writes only the last complete row; with k = 4 that is entries 6 to 9.
				if (bSaveLast)
				{
					nBegin = (nKCount - 1) * nKCount / 2;
				}
				int nEnd = nKCount * (nKCount + 1) / 2;
				if (this.callbackStep != null)
				{
					this.callbackStep(EnumStep.enumLoadBegin , nEnd - nBegin);
				}
				XmlNode documentElement = xmlDocument.DocumentElement;
				XmlNode item = documentElement.ChildNodes[1];
				for (int i = nBegin; i < nEnd; i++)
				{
					string name = "Param" + i.ToString();
					XmlElement xmlParam = xmlDocument.CreateElement(name);
					xmlParam.InnerText = this[i].Data;
					item.AppendChild(xmlParam);
					if (this.callbackProgress != null)
					{
						this.callbackProgress(i + 1 - nBegin);
					}
				}
				XmlElement xmlNewCount = xmlDocument.CreateElement("Count");
				xmlNewCount.InnerText = nKCount.ToString();
				documentElement.ReplaceChild(xmlNewCount , documentElement.FirstChild);
				if (this.callbackStep != null)
				{
					this.callbackStep(EnumStep.enumLoadEnd , nKCount);
				}
				xmlDocument.Save(strXMLFile);
			}
			catch (XmlException)
			{
			}
		}
		public string Pack(int nId)
		{
			int nOffset = 0;
			string strPack = "";
			// The 16384 limit is checked before appending, so the result can run one chunk past
			// it. An nId at or past Count yields an empty string.
			while (nId + nOffset < this.Count && strPack.Length < 16384)
			{
				strPack += string.Format("{0}{1}" , ParallelData.Long2Hex4(this[nId + nOffset].Data.Length) , this[nId + nOffset].Data);
				nOffset++;
			}
			return strPack;
		}
		public string Pack(int nId , enumAskType enumType)
		{
			if (enumType == enumAskType.enumEvenData || enumType == enumAskType.enumOddData)
			{
				int nRowLength = this.GetKValuefromCount(nId);
				// Turns nId into its row and its offset within the row; nRowLength becomes the row's
				// length, e.g. nId 7 gives row 3, offset 1, length 4.
				int nColumn = nId - nRowLength * (nRowLength + 1) / 2;
				int nOffset = 0;
				string strPack = "";
				nRowLength++;
				while (nId + nOffset < this.Count && strPack.Length < 16384)
				{
					// Counts the entries left after this one in its row. Continuing the example
					// above, nId 7 gives 2, so the even filter keeps it; 8 gives 1 and goes to
					// odd; 9 ends the row and goes to even.
					int nFromEnd = nRowLength - nColumn - 1;
					if (enumType == enumAskType.enumEvenData && nFromEnd % 2 == 0 || enumType == enumAskType.enumOddData && nFromEnd % 2 == 1)
					{
						strPack += string.Format("{0}{1}" , ParallelData.Long2Hex4(this[nId + nOffset].Data.Length) , this[nId + nOffset].Data);
					}
					else
					{
						// A skipped entry still takes a placeholder, so later chunks keep their
						// positions in the string.
						strPack += strNull;
					}
					nOffset++;
					nColumn++;
					if (nColumn >= nRowLength)
					{
						nRowLength++;
						nColumn = 0;
					}
				}
				return strPack;
			}
			return this.Pack(nId);
		}
		public override void RemoveAll()
		{
			base.RemoveAll();
		}
		private int GetKValuefromCount(long lCount)
		{
			// Largest k with k(k+1)/2 no more than lCount. For example, 10 gives (9 - 1) / 2 = 4,
			// and 7 gives about 3.27, truncated to 3.
			return (int)((System.Math.Sqrt(lCount * 8L + 1L) - 1.0) / 2.0);
		}
		public ValueCollection()
		{
		}
	}
}
