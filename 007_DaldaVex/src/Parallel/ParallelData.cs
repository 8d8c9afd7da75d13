using System;
using System.Text;
using System.Net.Sockets;


namespace DaldaVex.Parallel
{
	/// <summary>
	/// 用于Tcp网络通讯的数据协议，该类维护数据通讯的协议
	/// </summary>
	public class ParallelData
	{
		/// <summary>
		/// 枚举：命令定义
		/// </summary>
		public enum enumCommand
		{
			/// <summary>
			/// 空命令
			/// </summary>
			enumNull=0,
			/// <summary>
			/// 关闭此连接
			/// </summary>
			enumQuit=1,
			/// <summary>
			/// 关闭服务端
			/// </summary>
			enumExitApp=2,
			/// <summary>
			/// 用户登录
			/// </summary>
			enumLogin=3,
			/// <summary>
			/// 用户登出
			/// </summary>
			enumLoginOut=4,
			/// <summary>
			/// 请求分配下载计算对象
			/// </summary>
			enumAsk=5,
			/// <summary>
			/// 查询费控变量数据
			/// </summary>
			enumQuery=6,
			/// <summary>
			/// 申请费控需计算的K值
			/// </summary>
			enumApply=7,
			/// <summary>
			/// 上传费控计算的K值
			/// </summary>
			enumCommit=8,
			/// <summary>
			/// 查询变量的内存工作区
			/// </summary>
			enumVarInPhase=9,
			/// <summary>
			/// 查询费控变量是否正确
			/// </summary>
			enumValidQuery=10,
			/// <summary>
			/// 删除费控对象
			/// </summary>
			enumDeleteObject=11,		// 删除费控对象
			/// <summary>
			/// 检索最大的值的变量
			/// </summary>
			enumMaxKValue=12
		}

		/// <summary>
		/// 枚举：返回状态的定义
		/// </summary>
		public enum enumReturn
		{
			/// <summary>
			/// 正常返回
			/// </summary>
			enumOK=0,
			/// <summary>
			/// 请求被取消
			/// </summary>
			enumCancel=1,
			/// <summary>
			/// 请求被忽略
			/// </summary>
			enumValid=2
		}

		/// <summary>
		/// 获取命令
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		protected ParallelData.enumCommand GetCommand(string str)
		{
			// Wire codes are two ASCII digits and differ from the enum values: enumQuit is 1 in
			// the enum but "99" on the wire. Any other string, including one of the wrong length,
			// yields enumNull. Keep this table the exact inverse of the one below.
			if(str.Equals("98"))
				return ParallelData.enumCommand.enumExitApp;
			if(str.Equals("99"))
				return ParallelData.enumCommand.enumQuit;
			if(str.Equals("00"))
				return ParallelData.enumCommand.enumLogin;
			if(str.Equals("01"))
				return ParallelData.enumCommand.enumLoginOut;
			if(str.Equals("02"))
				return ParallelData.enumCommand.enumAsk;
			if(str.Equals("03"))
				return ParallelData.enumCommand.enumQuery;
			if(str.Equals("04"))
				return ParallelData.enumCommand.enumApply;
			if(str.Equals("05"))
				return ParallelData.enumCommand.enumCommit;
			if(str.Equals("06"))
				return ParallelData.enumCommand.enumValidQuery;
			if(str.Equals("07"))
				return ParallelData.enumCommand.enumDeleteObject;
			if(str.Equals("08"))
				return ParallelData.enumCommand.enumVarInPhase;
			if(str.Equals("09"))
				return ParallelData.enumCommand.enumMaxKValue;
			return ParallelData.enumCommand.enumNull;
		}

		/// <summary>
		/// 获取命令
		/// </summary>
		/// <param name="cmd"></param>
		/// <returns></returns>
		protected static string GetCommand(ParallelData.enumCommand cmd)
		{
			// enumNull has no wire code and returns an empty string, so a message sent with it
			// starts straight with the length field.
			switch(cmd)
			{
				case ParallelData.enumCommand.enumExitApp:
					return "98";
				case ParallelData.enumCommand.enumQuit:
					return "99";
				case ParallelData.enumCommand.enumLogin:
					return "00";
				case ParallelData.enumCommand.enumLoginOut:
					return "01";
				case ParallelData.enumCommand.enumAsk:
					return "02";
				case ParallelData.enumCommand.enumQuery:
					return "03";
				case ParallelData.enumCommand.enumApply:
					return "04";
				case ParallelData.enumCommand.enumCommit:
					return "05";
				case ParallelData.enumCommand.enumValidQuery:
					return "06";
				case ParallelData.enumCommand.enumDeleteObject:
					return "07";
				case ParallelData.enumCommand.enumVarInPhase:
					return "08";
				case ParallelData.enumCommand.enumMaxKValue:
					return "09";
			}
			return "";
		}

		/// <summary>
		/// 获取返回命令状态串
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		protected ParallelData.enumReturn GetRespondCommand(string str)
		{
			// Only "00" and "01" are recognised; "02" and every unknown code both come back as
			// enumValid.
			if(str.Equals("00"))
				return ParallelData.enumReturn.enumOK;
			if(str.Equals("01"))
				return ParallelData.enumReturn.enumCancel;
			return ParallelData.enumReturn.enumValid;
		}

		/// <summary>
		/// 获取返回命令状态串
		/// </summary>
		/// <param name="cmd"></param>
		/// <returns></returns>
		protected static string GetRespondCommand(ParallelData.enumReturn cmd)
		{
			// Mirrors the parser above: every value other than enumOK and enumCancel is sent as
			// "02".
			switch(cmd)
			{
				case ParallelData.enumReturn.enumOK:
					return "00";
				case ParallelData.enumReturn.enumCancel:
					return "01";
			}
			return "02";
		}

		/// <summary>
		/// 接收命令，并返回结果数据，包含大小验证
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="strData">数据内容或错误信息</param>
		/// <returns></returns>
		protected ParallelData.enumCommand Receive(NetworkStream stream,out string strData,bool bSafe)
		{
			// Frame layout is a two-character code, then in safe mode four uppercase hex digits
			// giving the data length, then the data. Any exception, including a closed or failing
			// stream, is reported as enumNull with an empty strData.
			try
			{
				int nReadNumber;
				// Reads of at most 32768 bytes; in safe mode a frame split over several reads is read
				// on until its header and the data its length field gives have arrived.
				byte[] readValue = new byte[32768];

				// 接收请求命令
				nReadNumber=stream.Read(readValue,0,32768);
				// ASCII gives one character per byte, so the lengths below count bytes. A read of
				// 0 bytes leaves an empty message and ends at enumNull.
				string strMessage=Encoding.ASCII.GetString(readValue,0,nReadNumber);
				while( bSafe && (nReadNumber>0) && ((strMessage.Length<6) || (ParallelData.Hex2Long(strMessage.Substring(2,4))>(strMessage.Length-6))) )
				{
					nReadNumber=stream.Read(readValue,0,32768);
					strMessage+=Encoding.ASCII.GetString(readValue,0,nReadNumber);
				}
				// In safe mode a message of 2 to 5 characters still passes here through the second
				// test; Substring(2,4) then throws and the catch returns enumNull.
				if( ((bSafe) && (strMessage.Length>=6)) || (strMessage.Length>=2) )
				{
					// The length field counts only the data after the 6-character header:
					// "05000Aabcdefghij" carries 10 characters and passes. Hex2Long does not
					// reject non-hex characters, so a corrupt field simply fails to match.
					if( bSafe && (ParallelData.Hex2Long(strMessage.Substring(2,4))!=(strMessage.Length-6)))
					{
						// 总长度与数据长度不一致
						strData="";
						return ParallelData.enumCommand.enumNull;
					}

					if(bSafe)
						strData=strMessage.Substring(6);
					else
						strData=strMessage.Substring(2);
					return GetCommand(strMessage.Substring(0,2));
				}

				// 总长度与数据长度不一致或小于
				strData="";
				return ParallelData.enumCommand.enumNull;
			}
			catch
			{
				strData="";
				return ParallelData.enumCommand.enumNull;
			}
		}

		/// <summary>
		/// 接收命令，并返回结果数据，包含大小验证
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="strData"></param>
		/// <returns></returns>
		protected ParallelData.enumCommand Receive(NetworkStream stream,out string strData)
		{
			return this.Receive(stream,out strData,true);
		}

		/// <summary>
		/// 接收请求后的返回结果，并继续接收后续数据。
		/// </summary>
		/// <param name="stream">通讯流</param>
		/// <param name="strData">后续接收的数据</param>
		/// <param name="bSafe">是否开启安全验证</param>
		/// <returns></returns>
		protected ParallelData.enumReturn Respond(NetworkStream stream,out string strData,bool bSafe)
		{
			// Same framing and single-read rule as Receive, but here a bad length, a short message
			// or any exception maps to enumCancel rather than enumValid.
			try
			{
				int nReadNumber;
				byte[] readValue = new byte[32768];

				// 接收请求命令
				nReadNumber=stream.Read(readValue,0,32768);
				string strMessage=System.Text.Encoding.ASCII.GetString(readValue,0,nReadNumber);
				if( ((bSafe) && (strMessage.Length>=6)) || (strMessage.Length>=2) )
				{
					if( bSafe && (ParallelData.Hex2Long(strMessage.Substring(2,4))!=(strMessage.Length-6)))
					{
						// 总长度与数据长度不一致
						strData="";
						return ParallelData.enumReturn.enumCancel;
					}

					if(bSafe)
						strData=strMessage.Substring(6);
					else
						strData=strMessage.Substring(2);
					return this.GetRespondCommand(strMessage.Substring(0,2));
				}

				// 总长度与数据长度不一致或小于
				strData="";
				return ParallelData.enumReturn.enumCancel;
			}
			catch
			{
				strData="";
				return ParallelData.enumReturn.enumCancel;
			}
		}

		/// <summary>
		/// 接收请求后的返回结果，并继续接收后续数据。
		/// </summary>
		/// <param name="stream">通讯流</param>
		/// <param name="strData">后续接收的数据</param>
		/// <returns></returns>
		protected ParallelData.enumReturn Respond(NetworkStream stream,out string strData)
		{
			return this.Respond(stream,out strData,true);
		}

		/// <summary>
		/// 发送数据，包含大小验证
		/// </summary>
		/// <param name="stream">通讯流</param>
		/// <param name="cmd">发送的命令</param>
		/// <param name="strData">请求时附带的数据内容</param>
		/// <returns></returns>
		public static bool Send(NetworkStream stream,ParallelData.enumCommand cmd,string strData,bool bSafe)
		{
			// Safe frames encode the data length with Long2Hex4, so only lengths 0 to 65535 are
			// represented, and the receiver's single 32768-byte read further limits the data to
			// 32762 characters. A null strData in safe mode throws inside the try and returns
			// false, as does any write failure.
			try
			{
				string strMessage;
				if(bSafe)
					strMessage=String.Format("{0}{1}{2}",GetCommand(cmd),ParallelData.Long2Hex4(strData.Length),strData);
				else
					strMessage=String.Format("{0}{1}",GetCommand(cmd),strData);

				// 发送请求命令
				byte[] writeValue=Encoding.ASCII.GetBytes(strMessage);
				// Encoding.ASCII writes '?' for non-ASCII characters, one byte each, so the byte
				// count still equals the length sent in the header.
				stream.Write(writeValue,0,writeValue.Length);
				return true;
			}
			catch
			{}
			return false;
		}

		/// <summary>
		/// 发送请求命令
		/// </summary>
		/// <param name="stream">通讯流</param>
		/// <param name="cmd">发送的命令</param>
		/// <param name="bSafe">是否安全发送</param>
		/// <returns></returns>
		public static bool Send(NetworkStream stream,ParallelData.enumCommand cmd,bool bSafe)
		{
			return ParallelData.Send(stream,cmd,"",bSafe);
		}

		/// <summary>
		/// 发送数据，包含大小验证
		/// </summary>
		/// <param name="stream">通讯流</param>
		/// <param name="cmd">发送的命令</param>
		/// <param name="strData">请求时附带的数据内容</param>
		/// <returns></returns>
		public static bool Send(NetworkStream stream,ParallelData.enumCommand cmd,string strData)
		{
			return ParallelData.Send(stream,cmd,strData,true);
		}

		/// <summary>
		/// 发送请求命令
		/// </summary>
		/// <param name="stream">通讯流</param>
		/// <param name="cmd">发送的命令</param>
		/// <returns></returns>
		public static bool Send(NetworkStream stream,ParallelData.enumCommand cmd)
		{
			return ParallelData.Send(stream,cmd,"",true);
		}

		/// <summary>
		/// 发送返回数据，包含大小验证
		/// </summary>
		/// <param name="stream">通讯流</param>
		/// <param name="cmd">返回的结果</param>
		/// <param name="strData">返回时附带的数据内容</param>
		/// <param name="bSafe">是否开启安全验证</param>
		/// <returns></returns>
		public static bool Send(NetworkStream stream,ParallelData.enumReturn cmd,string strData,bool bSafe)
		{
			// Same frame as the command Send, with the two-character return code first.
			try
			{
				string strMessage;
				if(bSafe)
					strMessage=String.Format("{0}{1}{2}",GetRespondCommand(cmd),ParallelData.Long2Hex4(strData.Length),strData);
				else
					strMessage=String.Format("{0}{1}",GetRespondCommand(cmd),strData);

				// 发送返回命令
				byte[] writeValue=Encoding.ASCII.GetBytes(strMessage);
				stream.Write(writeValue,0,writeValue.Length);
				return true;
			}
			catch
			{}
			return false;
		}

		/// <summary>
		/// 发送回复命令
		/// </summary>
		/// <param name="stream">通讯流</param>
		/// <param name="cmd">发送的命令</param>
		/// <param name="bSafe">是否安全发送</param>
		/// <returns></returns>
		public static bool Send(NetworkStream stream,ParallelData.enumReturn cmd,bool bSafe)
		{
			return ParallelData.Send(stream,cmd,"",bSafe);
		}

		/// <summary>
		/// 发送返回数据，包含大小验证
		/// </summary>
		/// <param name="stream">通讯流</param>
		/// <param name="cmd">返回的结果</param>
		/// <param name="strData">返回时附带的数据内容</param>
		/// <returns></returns>
		public static bool Send(NetworkStream stream,ParallelData.enumReturn cmd,string strData)
		{
			return ParallelData.Send(stream,cmd,strData,true);
		}

		/// <summary>
		/// 发送回复命令
		/// </summary>
		/// <param name="stream">通讯流</param>
		/// <param name="cmd">发送的命令</param>
		/// <returns></returns>
		public static bool Send(NetworkStream stream,ParallelData.enumReturn cmd)
		{
			return ParallelData.Send(stream,cmd,"",true);
		}

		/// <summary>
		/// Long值转4位Hex
		/// </summary>
		/// <param name="lValue"></param>
		public static string Long2Hex4(long lValue)
		{
			// Emits exactly four uppercase hex digits, most significant first: 300 gives "012C".
			// Higher digits are dropped, so 65546 also gives "000A". Only 0 to 65535 round-trip
			// through Hex2Long.
			int[] tmpRG=new int[4];
			for(int i=0;i<4;i++)
			{
				tmpRG[i]=(int)(lValue%16);
				// Adding 55 moves 10..15 onto 'A'..'F'; adding 48 moves 0..9 onto '0'..'9'.
				if(tmpRG[i]>9)
					tmpRG[i]+=55;
				else
					tmpRG[i]+=48;
				lValue/=16;
			}
				
			// Digits were collected least significant first, so the format indices are reversed.
			return String.Format("{3}{2}{1}{0}",(char)tmpRG[0],
				(char)tmpRG[1],(char)tmpRG[2],(char)tmpRG[3]);
		}

		/// <summary>
		/// Long转8位Hex
		/// </summary>
		/// <param name="lValue"></param>
		public static string Long2Hex8(long lValue)
		{
			// Eight-digit form of the same encoding: 300 gives "0000012C", and values of 2^32 or
			// more keep only their low 32 bits.
			int[] tmpRG=new int[8];
			for(int i=0;i<8;i++)
			{
				tmpRG[i]=(int)(lValue%16);
				if(tmpRG[i]>9)
					tmpRG[i]+=55;
				else
					tmpRG[i]+=48;
				lValue/=16;
			}

			return String.Format("{7}{6}{5}{4}{3}{2}{1}{0}",(char)tmpRG[0],
				(char)tmpRG[1],(char)tmpRG[2],(char)tmpRG[3],
				(char)tmpRG[4],(char)tmpRG[5],(char)tmpRG[6],(char)tmpRG[7]);
		}

		public static long Hex2Long(string strHex)
		{
			// Parses uppercase hex only: '0'..'9' give 0..9, and 'A'..'F' give 10..15 through the
			// extra -7. Other characters, lowercase included, are not rejected and produce
			// arbitrary values. An empty string gives 0.
			long lValue=0;
			for(int i=0;i<strHex.Length;i++)
			{
				lValue*=16;
				int lChar=(int)strHex[i]-48;
				if(lChar>9)
					lValue+=lChar-7;
				else
					lValue+=lChar;
			}
			return lValue;
		}
	}

}
