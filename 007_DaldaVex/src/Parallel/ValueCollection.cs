namespace DaldaVex.Parallel
{
	/// <summary>
	/// Holds a triangular table: a table with K rows stores K*(K+1)/2 entries, keyed by their
	/// position as a decimal string.
	/// </summary>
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
		public delegate void StepCallBack(ValueCollection.EnumStep nStep , int nPosCount);
		private ValueCollection.ProgressCallBack callbackProgress = null;
		private ValueCollection.StepCallBack callbackStep = null;
		public ValueCollection.ProgressCallBack Progress
		{
			set
			{
				this.callbackProgress = value;
			}
		}
		public ValueCollection.StepCallBack Step
		{
			set
			{
				this.callbackStep = value;
			}
		}
		public int KCount
		{
			get
			{
				// Derives K from the stored count, e.g. 10 entries give K = 4, and 12 entries also
				// give 4 because the result is floored.
				return this.GetKValuefromCount((long)base.Count);
			}
		}
		/// <summary>
		/// Expects a root whose first child holds K as hex text and whose second child lists the
		/// entries in order. A missing file, or fewer than two children, leaves the collection
		/// untouched.
		/// </summary>
		public void LoadFromExkFile(string strXMLFile)
		{
			if (System.IO.File.Exists(strXMLFile))
			{
				try
				{
					System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
					xmlDocument.Load(strXMLFile);
					System.Xml.XmlNode documentElement = xmlDocument.DocumentElement;
					if (documentElement.ChildNodes.Count >= 2)
					{
						// Clears only after the shape check passes, so a file that fails the check
						// keeps the old contents.
						base.RemoveAll();
						DaldaVex.Maths.LongHex longHex = (DaldaVex.Maths.LongHex)documentElement.ChildNodes[0].FirstChild.Value;
						uint num = (uint)(long)longHex;
						if (this.callbackStep != null)
						{
							// Reports the expected total, e.g. K = 4 gives 10, before any entry is
							// read; progress then counts from 1.
							this.callbackStep(ValueCollection.EnumStep.enumLoadBegin , (int)(num * (num + 1u) / 2u));
						}
						System.Xml.XmlNode item = documentElement.ChildNodes[1];
						int num2 = 0;
						foreach (System.Xml.XmlNode current in item.ChildNodes)
						{
							base.Add(num2.ToString() , current.InnerText);
							num2++;
							if (this.callbackProgress != null)
							{
								this.callbackProgress(num2);
							}
						}
						if (this.callbackStep != null)
						{
							this.callbackStep(ValueCollection.EnumStep.enumLoadEnd , 0);
						}
					}
				}
				catch (System.Xml.XmlException)
				{
				}
			}
		}
		public void WriteXML(string strXMLFile)
		{
			this.WriteXML(strXMLFile , false);
		}
		/// <summary>
		/// With bSaveLast, only the last row is written: for K = 4 that is indexes 6 to 9, four
		/// entries.
		/// </summary>
		public void WriteXML(string strXMLFile , bool bSaveLast)
		{
			try
			{
				System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
				System.Xml.XmlElement xmlElement = xmlDocument.CreateElement("DaldaVex");
				xmlDocument.AppendChild(xmlElement);
				System.Xml.XmlElement xmlElement2 = xmlDocument.CreateElement("Count");
				// The placeholder keeps Count as the first child until the real value replaces it
				// after the loop.
				xmlElement2.InnerText = "0";
				xmlDocument.ChildNodes[0].AppendChild(xmlElement2);
				System.Xml.XmlElement xmlElement3 = xmlDocument.CreateElement("VParam");
				xmlElement.AppendChild(xmlElement3);
				int num = this.KCount;
				int num2 = 0;
				if (bSaveLast)
				{
					num2 = (num - 1) * num / 2;
				}
				int num3 = num * (num + 1) / 2;
				if (this.callbackStep != null)
				{
					this.callbackStep(ValueCollection.EnumStep.enumLoadBegin , num3 - num2);
				}
				System.Xml.XmlNode documentElement = xmlDocument.DocumentElement;
				System.Xml.XmlNode item = documentElement.ChildNodes[1];
				for (int i = num2; i < num3; i++)
				{
					string name = "Param" + i.ToString();
					System.Xml.XmlElement xmlElement4 = xmlDocument.CreateElement(name);
					xmlElement4.InnerText = this[i].Data;
					item.AppendChild(xmlElement4);
					if (this.callbackProgress != null)
					{
						this.callbackProgress(i + 1 - num2);
					}
				}
				System.Xml.XmlElement xmlElement5 = xmlDocument.CreateElement("Count");
				xmlElement5.InnerText = num.ToString();
				documentElement.ReplaceChild(xmlElement5 , documentElement.FirstChild);
				if (this.callbackStep != null)
				{
					this.callbackStep(ValueCollection.EnumStep.enumLoadEnd , num);
				}
				xmlDocument.Save(strXMLFile);
			}
			catch (System.Xml.XmlException)
			{
			}
		}
		/// <summary>
		/// Each entry is packed as its length in four hex digits and then its data. Packing stops
		/// at the end of the collection or once the text reaches 16384 characters, so the last
		/// entry can push it past that limit.
		/// </summary>
		public string Pack(int nId)
		{
			int num = 0;
			string text = "";
			while (nId + num < this.Count && text.Length < 16384)
			{
				text += string.Format("{0}{1}" , ParallelData.Long2Hex4(this[nId + num].Data.Length) , this[nId + num].Data);
				num++;
			}
			return text;
		}
		/// <summary>
		/// For the even and odd requests, entries of the other parity are sent as a zero length, so
		/// the receiver keeps its place in the table.
		/// </summary>
		public string Pack(int nId , ValueCollection.enumAskType enumType)
		{
			if (enumType == ValueCollection.enumAskType.enumEvenData || enumType == ValueCollection.enumAskType.enumOddData)
			{
				int num = this.GetKValuefromCount((long)nId);
				// Turns nId into its row and its offset within the row; num becomes the row's
				// length, e.g. nId 7 gives row 3, offset 1, length 4.
				int num2 = nId - num * (num + 1) / 2;
				int num3 = 0;
				string text = "";
				num++;
				while (nId + num3 < this.Count && text.Length < 16384)
				{
					// Parity is measured from the end of the row, not from its start.
					int num4 = num - num2 - 1;
					if (enumType == ValueCollection.enumAskType.enumEvenData && num4 % 2 == 0 || enumType == ValueCollection.enumAskType.enumOddData && num4 % 2 == 1)
					{
						text += string.Format("{0}{1}" , ParallelData.Long2Hex4(this[nId + num3].Data.Length) , this[nId + num3].Data);
					}
					else
					{
						text += "0000";
					}
					num3++;
					num2++;
					if (num2 >= num)
					{
						num++;
						num2 = 0;
					}
				}
				return text;
			}
			return this.Pack(nId);
		}
		public override void RemoveAll()
		{
			base.RemoveAll();
		}
		/// <summary>
		/// Inverts n = K*(K+1)/2, so K = (sqrt(8n+1) - 1) / 2, rounded down.
		/// </summary>
		private int GetKValuefromCount(long lCount)
		{
			return (int)((System.Math.Sqrt((double)(lCount * 8L + 1L)) - 1.0) / 2.0);
		}
		public ValueCollection()
		{
		}
	}
}
