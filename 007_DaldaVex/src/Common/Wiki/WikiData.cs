/*
 * Parses wiki markup into a flat list of sections and renders it back as HTML or as wiki text. The
 * text-taking constructor splits the input on runs of two or more '=' into one untitled level-0
 * preface followed by one WikiItem per heading, whose level is the length of its '=' run; every
 * output reads that list. The HTML outputs combine a nested table of contents with each section
 * body passed through Section2Html, which handles quote pairs, bracket links, rules and line-start
 * blocks. Author, title and point id, set through Param or the setters, feed the Location and
 * PointId values in generated edit, show and upload links, so they must be set before those
 * outputs are read.
 */
using System;
using System.Collections;
using System.Web;

namespace DaldaVex.Common.Wiki
{
	public class WikiData
	{
		/// <summary>
		/// Point id written into the PointId query value of edit and upload links; SetParam resets
		/// it to 0 on a one-part value or an unparsable third part.
		/// </summary>
		private int nPointId;
		/// <summary>
		/// One parsed section: nLevel is 0 for the preface and the '=' run length, two or more, for
		/// a heading; strContext is the body up to the next heading.
		/// </summary>
		public class WikiItem
		{
			public int nLevel;
			public string strTitle;
			public string strContext;
			/// <summary>
			/// Serializes this section alone with nLevel '=' on each side of the title, so level 2,
			/// title A, body x gives ==A==, CRLF, x; the level-0 preface gives just a CRLF and its
			/// body.
			/// </summary>
			public string WikiData
			{
				get
				{
					string strResult="";
					for(int i=0;i<nLevel;i++)
					{
						strResult+="=";
					}
					strResult+=strTitle;
					for(int i=0;i<nLevel;i++)
					{
						strResult+="=";
					}
					strResult+=string.Format("\r\n{0}",this.strContext);
					return strResult;
				}
			}
		}

		/// <summary>
		/// Which line-start block Section2Html has open: none, a space-indented pre block, a '#'
		/// numbered list or a '*' bullet list.
		/// </summary>
		private enum enumSectionMethod
		{
			enumNull,
			enumSpace,
			enumWell,
			enumStar,
		}

		/// <summary>
		/// Sections in document order, filled only by MakeDocStruct from the constructor; when text
		/// was given, item 0 is always the level-0 preface.
		/// </summary>
		private ArrayList list;
		private char[] trimChars=new char[]{'\r','\t','\n'};
		/// <summary>
		/// Line separator for Section2Html, used after CRLF has been folded to a lone CR.
		/// </summary>
		private char[] splitChars=new char[]{'\r'};
		private string strAuthor="";
		private string strTitle="";


		public WikiData()
		{
			list=new ArrayList();
		}
		public WikiData(string strContext)
		{
			list=new ArrayList();
			MakeDocStruct(strContext);
		}

		/// <summary>
		/// Table of contents, a rule only when that contents list is non-empty, then the rendered
		/// sections without edit links.
		/// </summary>
		public string HtmlData
		{
			get
			{

				string strResult=MakeCatalogData();
				if(strResult.Length>0)
					strResult+="<hr>";
				strResult+=MakeContextData(false);
				return strResult;
			}
		}
		/// <summary>
		/// Rendered sections only, with no contents list and no edit links.
		/// </summary>
		public string HtmlDataforHep
		{
			get
			{
				
				string strResult=MakeContextData(false);
				return strResult;
			}
		}
		/// <summary>
		/// Like HtmlData, but each heading links to WikiEdit.aspx carrying its list position as
		/// Section, the position ReplaceSegText compares against.
		/// </summary>
		public string HtmlDataWithEdit
		{
			get
			{
				string strResult=MakeCatalogData();
				if(strResult.Length>0)
					strResult+="<hr>";
				strResult+=MakeContextData(true);
				return strResult;
			}
		}
		public string WikiText
		{
			get
			{
				return MakeWikiText();
			}
		}

		/// <summary>
		/// Counts headings only; the preface is not a segment.
		/// </summary>
		public int SegCount
		{
			get
			{
				return GetSegCount();
			}
		}

		/// <summary>
		/// The index counts headings only and skips the preface, so for parsed text index n is list
		/// position n+1. Out of range the getter returns null and the setter changes nothing.
		/// </summary>
		public WikiItem this[int nIndex]
		{get
			{
				for(int i=0;i<list.Count;i++)
				{
					WikiItem xxxx=(WikiItem)list[i];
					if(xxxx.nLevel>1)
					{
						if(nIndex==0)
							return xxxx;
						else
							nIndex--;
					}
				}
				return null;
			}
			set
			{
				for(int i=0;i<list.Count;i++)
				{
					WikiItem xxxx=(WikiItem)list[i];
					if(xxxx.nLevel>1)
					{
						if(nIndex==0)
						{
							list[i]=value;
							break;
						}
						else
							nIndex--;
					}
				}
			}
		}
		public string Param
		{
			set
			{
				SetParam(value);
			}
		}
		/// <summary>
		/// Expects author:title or author:title:pointId. Split always yields at least one part, so
		/// a value with no colon clears all three fields; two parts set author and title and keep
		/// the old point id; a third part is parsed, falling back to 0 if it is not an integer.
		/// Extra parts are ignored, so a:b:7:x sets a, b and 7.
		/// </summary>
		private void SetParam(string strParam)
		{
			string[] xxx=strParam.Split(new Char[] {':'});
			if(xxx.Length>0)
			{
				if(xxx.Length<2)
				{
					strAuthor="";
					strTitle="";
					nPointId=0;
				}
				else if(xxx.Length>=2)
				{
					strAuthor=xxx[0];
					strTitle=xxx[1];
				}
				if(xxx.Length>=3)
				{
					try
					{
						nPointId=int.Parse(xxx[2]);
					}
					catch
					{
						nPointId=0;
					}
				}
			}
		}
		public string Author
		{
			set{strAuthor=value;}
		}
		public string Title
		{
			set{strTitle=value;}
		}
		/// <summary>
		/// Author and title joined by ':', the form SetParam splits.
		/// </summary>
		public string Location
		{
			get{
				return string.Format("{0}:{1}",this.strAuthor,this.strTitle);
			}
		}
		public int PointId
		{
			set{this.nPointId=value;}
		}
		/// <summary>
		/// Builds the nested contents list from the headings, opening at most one ul per heading as
		/// the level rises and closing one per level as it falls. Only entries at level 2 get a
		/// running number. Example: levels 2, 3, 2 for A, B, C give ul, 1.A, ul, B, close, 2.C,
		/// close. Anchors use the same String2Base64 value of the title as the name written by
		/// MakeContextData, so each entry jumps to its heading.
		/// </summary>
		private string MakeCatalogData()
		{
			string strResult="";
			if(list.Count>0)
			{
				int nCurrentLevel=1;
				int nInt=0;
				for(int i=0;i<list.Count;i++)
				{
					WikiItem xxxx=(WikiItem)list[i];
					if(xxxx.nLevel>1)
					{
						if(xxxx.nLevel>nCurrentLevel)
						{
							strResult+="<ul>";
							nCurrentLevel++;
						}
						else if(xxxx.nLevel<nCurrentLevel)
						{
							for(int j=xxxx.nLevel;j<nCurrentLevel;j++)
							{
								strResult+="</ul>";
							}
							nCurrentLevel=xxxx.nLevel;
						}
						if(nCurrentLevel==2)
						{
							nInt++;
							strResult+=string.Format("<li><a href=#{2}>{1}.{0}</a></li>",HttpUtility.HtmlEncode(xxxx.strTitle),nInt,CommonFunction.String2Base64(xxxx.strTitle));
						}
						else
						{
							strResult+=string.Format("<li><a href=#{1}>{0}</a></li>",HttpUtility.HtmlEncode(xxxx.strTitle),CommonFunction.String2Base64(xxxx.strTitle));
						}
					}
				}
				// Closes the lists still open, one for each level above 1.
				for(int k=1;k<nCurrentLevel;k++)
				{
					strResult+="</ul>";
				}
				return strResult;
			}
			return "";
		}
		/// <summary>
		/// Renders each heading as a list item wrapped in nCurrentLevel-1 UL pairs that open and
		/// close around that item alone, then appends the section body; the preface contributes
		/// only its body.
		/// </summary>
		private string MakeContextData(bool bEdit)
		{
			if(list.Count>0)
			{
				string strResult="";
				int nCurrentLevel=1;
				for(int i=0;i<list.Count;i++)
				{
					WikiItem xxxx=(WikiItem)list[i];
					if(xxxx.nLevel>1)
					{
						// A heading more than one level deeper than the previous one is placed
						// just one level deeper; otherwise its own level is used. Example: levels
						// 2 then 5 are shown at 2 then 3.
						if(xxxx.nLevel>nCurrentLevel+1)
							nCurrentLevel++;
						else if(xxxx.nLevel>0)
							nCurrentLevel=xxxx.nLevel;
						else
							nCurrentLevel=1;
						for(int j=1;j<nCurrentLevel;j++)
						{
							strResult+="<UL>";
						}
						if(bEdit)
						{
							// Section is the list position i, which counts the preface, not the
							// heading index used by the indexer.
							strResult+=string.Format("<LI><a name='{1}' href=WikiEdit.aspx?Location={2}&PointId={3}&Section={4}>{0}</a></LI>",
								HttpUtility.HtmlEncode(xxxx.strTitle),
								CommonFunction.String2Base64(xxxx.strTitle),
								new Convert().String2UTF8(this.Location),
								nPointId,i);
						}
						else
						{
							strResult+=string.Format("<LI><a name='{1}'></a>{0}</LI>",HttpUtility.HtmlEncode(xxxx.strTitle),CommonFunction.String2Base64(xxxx.strTitle));
						}
						for(int j=1;j<nCurrentLevel;j++)
						{
							strResult+="</UL>";
						}
					}
					strResult+=Section2Html(xxxx.strContext,bEdit);
				}
				return strResult;
			}
			return "";
		}
		/// <summary>
		/// Rebuilds wiki source from the list. Headings are written at the clamped level, not
		/// nLevel, so levels 2 then 5 come back with two and three '='; the preface body is written
		/// with no heading line.
		/// </summary>
		private string MakeWikiText()
		{
			if(list.Count>0)
			{
				string strResult="";
				int nCurrentLevel=1;
				for(int i=0;i<list.Count;i++)
				{
					WikiItem xxxx=(WikiItem)list[i];
					if(xxxx.nLevel>1)
					{
						if(xxxx.nLevel>nCurrentLevel+1)
							nCurrentLevel++;
						else if(xxxx.nLevel>0)
							nCurrentLevel=xxxx.nLevel;
						else
							nCurrentLevel=1;
						for(int j=0;j<nCurrentLevel;j++)
						{
							strResult+="=";
						}
						strResult+=xxxx.strTitle;
						for(int j=0;j<nCurrentLevel;j++)
						{
							strResult+="=";
						}
						strResult+="\r\n";
					}
					strResult+=string.Format("{0}\r\n",xxxx.strContext);
				}
				return strResult;
			}
			return "";
		}
		/// <summary>
		/// Rebuilds wiki source like MakeWikiText, but the heading at list position nSectionId is
		/// replaced, along with its body, by strSeg. A position holding no heading, such as 0 for
		/// the preface, matches nothing and the text is only rebuilt. With an empty list the result
		/// is strSeg alone.
		/// </summary>
		public string ReplaceSegText(int nSectionId,string strSeg)
		{
			if(list.Count>0)
			{
				string strResult="";
				int nCurrentLevel=1;
				for(int i=0;i<list.Count;i++)
				{
					WikiItem xxxx=(WikiItem)list[i];
					if(xxxx.nLevel>1)
					{
						if(xxxx.nLevel>nCurrentLevel+1)
							nCurrentLevel++;
						else if(xxxx.nLevel>0)
							nCurrentLevel=xxxx.nLevel;
						else
							nCurrentLevel=1;
						if(nSectionId==i)
						{
							strResult+=strSeg;
							strResult+="\r\n";
							// continue skips the old body, since strSeg stands for the whole
							// section.
							continue;
						}
						else
						{
							for(int j=0;j<nCurrentLevel;j++)
							{
								strResult+="=";
							}
							strResult+=xxxx.strTitle;
							for(int j=0;j<nCurrentLevel;j++)
							{
								strResult+="=";
							}
							strResult+="\r\n";							
						}
					}
					strResult+=string.Format("{0}\r\n",xxxx.strContext);
				}
				return strResult;
			}
			return strSeg;
		}
		private int GetSegCount()
		{
			int nResult=0;
			for(int i=0;i<list.Count;i++)
			{
				WikiItem xxxx=(WikiItem)list[i];
				if(xxxx.nLevel>1)
					nResult++;
			}
			return nResult;
		}

		/// <summary>
		/// Renders one section body in four passes: quote pairs, then bracket pairs, then ---- to a
		/// rule, then line-start blocks. Each pass scans the output of the one before, so brackets
		/// inside italic text still become links.
		/// </summary>
		private string Section2Html(string strText,bool bEdit)
		{
			// The author's text is shown as text: markup characters are escaped before the wiki
			// forms below add their own tags ('' and the other wiki marks are left as they are).
			strText=strText.Replace("&","&amp;").Replace("<","&lt;").Replace(">","&gt;").Replace("\"","&quot;");
			int nIndex=0;
			int nPos1,nPos2;
			int nCount;
			string s1="";
			while(nIndex<strText.Length)
			{
				// Runs of two or more apostrophes form a pair and the shorter run sets nCount: two
				// gives italics, three or more gives bold inside pre. Example: a ''b'' c becomes
				// a, italic b, c. An opening run without a closing one ends the pass and the rest
				// is copied unchanged.
				if(FindQuotoPairPos(strText,nIndex,out nPos1,out nPos2,out nCount))
				{
					s1+=strText.Substring(nIndex,nPos1-nIndex);
					if(nCount>2)
					{
						s1+="<pre><b>";
						s1+=strText.Substring(nPos1+nCount,nPos2-nPos1-nCount);
						s1+="</b></pre>";
					}
					else if(nCount==2)
					{
						s1+="<FONT style=\"FONT-STYLE: italic\">";
						s1+=strText.Substring(nPos1+nCount,nPos2-nPos1-nCount);
						s1+="</FONT>";
					}
					// Resume just past the first nCount characters of the closing run.
					nIndex=nPos2+nCount;
				}
				else
				{
					s1+=strText.Substring(nIndex);
					break;
				}
			}

			nIndex=0;
			strText="";
			while(nIndex<s1.Length)
			{
				// Bracket runs of any length pair up: a count of exactly two makes an internal
				// link, one or three or more an outside link, using the shorter run.
				if(FindSquarePairPos(s1,nIndex,out nPos1,out nPos2,out nCount))
				{
					strText+=s1.Substring(nIndex,nPos1-nIndex);
					if(nCount==2)
						strText+=Text2Link(s1.Substring(nPos1+nCount,nPos2-nPos1-nCount),true);
					else
						strText+=Text2Link(s1.Substring(nPos1+nCount,nPos2-nPos1-nCount),false);
					nIndex=nPos2+nCount;
				}
				else
				{
					strText+=s1.Substring(nIndex);
					break;
				}
			}
			s1=strText.Replace("----","<hr>");
			// Folding CRLF to CR first means each line break splits exactly once.
			string[] sss=s1.Replace("\r\n","\r").Split(splitChars);
			enumSectionMethod em=enumSectionMethod.enumNull;
			s1="";
			for(int i=0;i<sss.Length;i++)
			{
				// A marked line of a different kind than the open block closes that block first,
				// so moving from * lines to # lines ends the ul before the ol opens.
				if(sss[i].StartsWith(" ")&&em!=enumSectionMethod.enumSpace&&em!=enumSectionMethod.enumNull
					||sss[i].StartsWith("#")&&em!=enumSectionMethod.enumWell&&em!=enumSectionMethod.enumNull
					||sss[i].StartsWith("*")&&em!=enumSectionMethod.enumStar&&em!=enumSectionMethod.enumNull)
				{
					switch(em)
					{
						case enumSectionMethod.enumSpace:
							s1+="</pre>";
							break;
						case enumSectionMethod.enumWell:
							s1+="</ol>";
							break;
						case enumSectionMethod.enumStar:
							s1+="</ul>";
							break;
					}
				}
				if(sss[i].StartsWith(" "))
				{
					if(em!=enumSectionMethod.enumSpace)
					{
						s1+="<pre>";
						em=enumSectionMethod.enumSpace;
					}
				}
				else if(sss[i].StartsWith("#"))
				{
					if(em!=enumSectionMethod.enumWell)
					{
						s1+="<ol>";
						em=enumSectionMethod.enumWell;
					}
				}
				else if(sss[i].StartsWith("*"))
				{
					if(em!=enumSectionMethod.enumStar)
					{
						s1+="<ul>";
						em=enumSectionMethod.enumStar;
					}
				}
				else
				{
					// An unmarked line closes any open block and resets em, so the next marked
					// line opens a fresh one.
					switch(em)
					{
						case enumSectionMethod.enumSpace:
							s1+="</pre>";
							break;
						case enumSectionMethod.enumWell:
							s1+="</ol>";
							break;
						case enumSectionMethod.enumStar:
							s1+="</ul>";
							break;
					}
					em=enumSectionMethod.enumNull;
				}
				// Inside a block the marker character is dropped and list lines start a new li.
				switch(em)
				{
					case enumSectionMethod.enumSpace:
						s1+=sss[i].Substring(1);
						break;
					case enumSectionMethod.enumWell:
						s1+=string.Format("<li>{0}",sss[i].Substring(1));
						break;
					case enumSectionMethod.enumStar:
						s1+=string.Format("<li>{0}",sss[i].Substring(1));
						break;
					default:
						s1+=sss[i];
						break;
				}
				// Lines are joined with br, inside pre and list blocks too, but not after the last
				// line.
				if(i!=sss.Length-1)
					s1+="<br>";
			}
			// Closes a block still open at the end of the body.
			switch(em)
			{
				case enumSectionMethod.enumSpace:
					s1+="</pre>";
					break;
				case enumSectionMethod.enumWell:
					s1+="</ol>";
					break;
				case enumSectionMethod.enumStar:
					s1+="</ul>";
					break;
			}
			return s1;
		}
		/// <summary>
		/// Turns bracket content into HTML. With bNormal (double brackets) the text needs a ':'
		/// after its first character; without one it falls through to the italic bold text at the
		/// end.
		/// </summary>
		private string Text2Link(string strText,bool bNormal)
		{
			if(bNormal)
			{
				int nIndex=strText.IndexOf(":");
				if(nIndex>0)
				{
					string s=strText.Substring(0,nIndex).Trim().ToUpper();
					// IMAGE and MEDIA prefixes match in any case after trimming. Without '!' the
					// result links to WikiUploadFile.aspx for the whole text; with one, the part
					// before it is the file under ../File/ and, for images, the part after is the
					// title. Example: Image:x.png!Logo shows x.png titled Logo.
					if(s.Equals("IMAGE")||s.Equals("MEDIA"))
					{
						string s2=strText.Substring(nIndex+1);
						string[] ss=s2.Split(new char[] {'!'});
						if(ss.Length==1)
						{
							return string.Format("<a href=\"WikiUploadFile.aspx?Location={3}&PointId={1}&File={2}\">[[{0}]]</a>",strText,nPointId,new Convert().String2UTF8(strText),new Convert().String2UTF8(this.Location));
						}
						else
						{
							if(s.Equals("IMAGE"))
								return string.Format("<image title=\"{1}\" src=\"../File/{0}\">",ss[0],ss[1]);
							else
								return string.Format("<EMBED src=\"../File/{0}\" hidden=\"true\" LOOP=\"TRUE\" AUTOSTART=\"TRUE\">",ss[0]);
						}
					}
					else
					{
						// Any other prefix names a page Location. Without '!' the whole text is
						// both target and label; with one, the target is the prefix plus the part
						// before the first '!' and the label is the part after it.
						string s2=strText.Substring(nIndex+1);
						string[] ss=s2.Split(new char[] {'!'});
						if(ss.Length==1)
						{
							return string.Format("<a href=WikiShow.aspx?Location={0}>{1}</a>",new Convert().String2UTF8(strText),strText);
						}
						else
						{
							return string.Format("<a href=WikiShow.aspx?Location={0}:{1}>{2}</a>",strText.Substring(0,nIndex),new Convert().String2UTF8(ss[0]),ss[1]);
						}
					}
				}
			}
			// An outside link is made only for a web or mail address, or a relative one; any other
			// scheme, such as javascript:, is shown as text below.
			else if(System.Text.RegularExpressions.Regex.IsMatch(strText,@"^((https?|ftp|mailto):|[^:/?#!]*([/?#!]|$))",System.Text.RegularExpressions.RegexOptions.IgnoreCase))
			{
				// A '!' after the first character splits address from label, so page.aspx!Home
				// links page.aspx labelled Home; otherwise the address is its own label.
				int nIndex=strText.IndexOf("!");
				if(nIndex>0)
				{
					return string.Format("<a href=\"{0}\" target=_black>{1}</a>",strText.Substring(0,nIndex),strText.Substring(nIndex+1));
				}
				else
				{
					return string.Format("<a href=\"{0}\" target=_black>{0}</a>",strText);
				}
			}
			return string.Format("<FONT style=\"FONT-STYLE: italic\"><b>{0}</b></FONT>",strText);
		}

		/// <summary>
		/// Splits the text into sections and returns how many it added; empty text adds none and
		/// returns 0. The first item is always the level-0 preface, holding the trimmed text before
		/// the first heading, or the whole text when there is none. Example: intro, CRLF, ==A==,
		/// CRLF, body gives preface intro and a level-2 item A with body body.
		/// </summary>
		private int MakeDocStruct(string strData)
		{
			int nResult=0;
			if(strData.Length==0)return nResult;
			int nPosStart=0;
			int nPos1,nPos2;
			int nCount;
			if(!FindEqualPairPos(strData,nPosStart,out nPos1,out nPos2,out nCount))
			{
				WikiItem wikiItem=new WikiItem();
				wikiItem.nLevel=0;
				wikiItem.strTitle="";
				wikiItem.strContext=strData;
				list.Add(wikiItem);
				nResult++;
			}
			else
			{
				WikiItem wikiItem=new WikiItem();
				wikiItem.nLevel=0;
				wikiItem.strTitle="";
				// nPos1 of 0 means the text opens with a heading, so the preface is empty.
				if(nPos1>0)
					wikiItem.strContext=strData.Substring(nPosStart,nPos1-nPosStart).Trim();
				else
					wikiItem.strContext="";
				list.Add(wikiItem);
				nResult++;
				nPosStart=nPos2+nCount;
				// <= so that a heading at the very end of the text is still added.
				while(nPosStart<=strData.Length)
				{
					int nPos1_New,nPos2_New;
					int nCount_New;
					// The pair found last round (nPos1, nPos2, nCount) is stored only once the
					// next pair is known, since its body ends where that pair starts; the new pair
					// then becomes the pending one.
					if(FindEqualPairPos(strData,nPosStart,out nPos1_New,out nPos2_New,out nCount_New))
					{
						wikiItem=new WikiItem();
						wikiItem.nLevel=nCount;
						wikiItem.strTitle=strData.Substring(nPos1+nCount,nPos2-nPos1-nCount).Trim();
						wikiItem.strContext=strData.Substring(nPos2+nCount,nPos1_New-nPos2-nCount).Trim();
						list.Add(wikiItem);
						nResult++;
						nPosStart=nPos2_New+nCount_New;
						nPos1=nPos1_New;
						nPos2=nPos2_New;
						nCount=nCount_New;
					}
					else
					{
						// No further pair: the pending heading takes all remaining text as its
						// body.
						wikiItem=new WikiItem();
						wikiItem.nLevel=nCount;
						wikiItem.strTitle=strData.Substring(nPos1+nCount,nPos2-nPos1-nCount).Trim();
						wikiItem.strContext=strData.Substring(nPos2+nCount).Trim();
						list.Add(wikiItem);
						nResult++;
						break;
					}
				}
			}
			return nResult;
		}
		private bool FindNoWikiPairPos(string strData,int nPosStart,out int nPosBeg1,out int nPosBeg2)
		{
			strData=strData.ToLower();
			nPosBeg1=strData.IndexOf("<nowiki>",nPosStart);
			if(nPosBeg1>0)
			{
				nPosBeg2=strData.IndexOf("</nowiki>",nPosBeg1+8);
				return nPosBeg2>0;
			}
			nPosBeg2=0;
			return false;
		}
		/// <summary>
		/// Finds a run of two or more '=' and the next such run after it, with nCount set to the
		/// shorter length; false if either run is missing.
		/// </summary>
		private bool FindEqualPairPos(string strData,int nPosStart,out int nPosBeg1,out int nPosBeg2,out int nCount)
		{
			if(FindEqualPos(strData,nPosStart,out nPosBeg1,out nCount))
			{
				int nCount2;
				if(FindEqualPos(strData,nPosBeg1+nCount,out nPosBeg2,out nCount2))
				{
					if(nCount2<nCount)
						nCount=nCount2;
					return true;
				}
			}
			else
				nPosBeg2=0;
			return false;
		}
		/// <summary>
		/// Same pairing as FindEqualPairPos, for runs of two or more apostrophes.
		/// </summary>
		private bool FindQuotoPairPos(string strData,int nPosStart,out int nPosBeg1,out int nPosBeg2,out int nCount)
		{
			if(FindQuotePos(strData,nPosStart,out nPosBeg1,out nCount))
			{
				int nCount2;
				if(FindQuotePos(strData,nPosBeg1+nCount,out nPosBeg2,out nCount2))
				{
					if(nCount2<nCount)
						nCount=nCount2;
					return true;
				}
			}
			else
				nPosBeg2=0;
			return false;
		}
		/// <summary>
		/// Pairs a run of '[' with the next run of ']', where a single character counts as a run;
		/// nCount is the shorter length.
		/// </summary>
		private bool FindSquarePairPos(string strData,int nPosStart,out int nPosBeg1,out int nPosBeg2,out int nCount)
		{
			if(FindSpecialCharPosA(strData,'[',nPosStart,out nPosBeg1,out nCount))
			{
				int nCount2;
				if(FindSpecialCharPosA(strData,']',nPosBeg1+nCount,out nPosBeg2,out nCount2))
				{
					if(nCount2<nCount)
						nCount=nCount2;
					return true;
				}
			}
			else
				nPosBeg2=0;
			return false;
		}
		private bool FindSpecialPairPos(string strData,char chLeftSpecial,char chRightSpecial,int nPosStart,out int nPosBeg1,out int nPosBeg2,out int nCount)
		{
			if(FindSpecialCharPos(strData,chLeftSpecial,nPosStart,out nPosBeg1,out nCount))
			{
				int nCount2;
				if(FindSpecialCharPos(strData,chRightSpecial,nPosBeg1+nCount,out nPosBeg2,out nCount2))
				{
					if(nCount2<nCount)
						nCount=nCount2;
					return true;
				}
			}
			else
				nPosBeg2=0;
			return false;
		}
		private bool FindSpecialPairPosA(string strData,char chLeftSpecial,char chRightSpecial,int nPosStart,out int nPosBeg1,out int nPosBeg2,out int nCount)
		{
			if(FindSpecialCharPosA(strData,chLeftSpecial,nPosStart,out nPosBeg1,out nCount))
			{
				int nCount2;
				if(FindSpecialCharPosA(strData,chRightSpecial,nPosBeg1+nCount,out nPosBeg2,out nCount2))
				{
					if(nCount2<nCount)
						nCount=nCount2;
					return true;
				}
			}
			else
				nPosBeg2=0;
			return false;
		}
		private bool FindEqualPos(string strData,int nPosStart,out int nPosBeg,out int nCount)
		{
			return FindSpecialCharPos(strData,'=',nPosStart,out nPosBeg,out nCount);
		}
		private bool FindQuotePos(string strData,int nPosStart,out int nPosBeg,out int nCount)
		{
			return FindSpecialCharPos(strData,'\'',nPosStart,out nPosBeg,out nCount);
		}
		/// <summary>
		/// Finds the first run of two or more chSpecial by calling FindSpecialCharPosA repeatedly
		/// and stepping over single characters. The search stops one short of the end, since a run
		/// of two cannot start on the last character.
		/// </summary>
		private bool FindSpecialCharPos(string strData,char chSpecial,int nPosStart,out int nPosBeg,out int nCount)
		{
			nPosBeg=0;
			nCount=0;
			while(nPosStart<strData.Length-1)
			{
				if(FindSpecialCharPosA(strData,chSpecial,nPosStart,out nPosBeg,out nCount))
				{
					if(nCount>1)
						return true;
					else
						nPosStart=nPosBeg+2;
				}
				else
					return false;
			}
			return false;
		}
		/// <summary>
		/// Finds the first chSpecial at or after nPosStart and measures its run: in a==b from 0 it
		/// gives position 1, count 2. Both outputs are 0 when none is found.
		/// </summary>
		private bool FindSpecialCharPosA(string strData,char chSpecial,int nPosStart,out int nPosBeg,out int nCount)
		{
			nPosBeg=0;
			nCount=0;
			if(nPosStart<strData.Length)
			{
				while(nPosStart<strData.Length)
				{
					if(strData[nPosStart]!=chSpecial)
						nPosStart++;
					else
						break;
				}
				if(nPosStart<strData.Length)
				{
					nPosBeg=nPosStart;
					while(nPosStart<strData.Length)
					{
						if(strData[nPosStart]==chSpecial)
							nPosStart++;
						else
							break;
					}
					nCount=nPosStart-nPosBeg;
					return true;
				}
			}
			return false;
		}
		private bool FindSpecialPairPos(string strData,char chLeftSpecial,char chRightSpecial,int nPosStart,out int nPosBeg,out int nCount)
		{
			nPosBeg=0;
			nCount=0;
			if(nPosStart<strData.Length)
			{
				while(nPosStart<strData.Length)
				{
					if(strData[nPosStart]!=chLeftSpecial)
						nPosStart++;
					else
						break;
				}
				if(nPosStart<strData.Length)
				{
					nPosBeg=nPosStart;
					while(nPosStart<strData.Length)
					{
						if(strData[nPosStart]!=chRightSpecial)
							nPosStart++;
						else
							break;
					}
					nCount=nPosStart-nPosBeg;
					return true;
				}
			}
			return false;
		}
	}
}
