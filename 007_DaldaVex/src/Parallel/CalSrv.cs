/*
 * Runs two blocking server loops, each meant for its own thread. StatusBroadCastThread answers
 * every UDP datagram on port 9009 with this host's IPv4 address and TCP port as "addr:port", which
 * lets clients locate the server. ListenThread accepts TCP clients one at a time and reads one
 * command per connection through the inherited Receive. It passes the stream, command and payload
 * to the CalDeal callback, then closes the connection. CodePos, when set, receives stage numbers 0
 * to 8 as each connection moves through those steps.
 */
using System;
using System.Net ;
using System.Net.Sockets ;
using System.Threading ;

namespace DaldaVex.Parallel
{
	public class CalSrv : ParallelData
	{	
		public delegate void  CodePosCallBack ( int nPos );
		public delegate void CalDealCallBack (NetworkStream stream , enumCommand cmd ,  string strData );

		private CalDealCallBack deal ;
		private CodePosCallBack cpos ;

		private int nPort = 8888 ;
		private int nUDPPort = 9009 ;
		private bool bLogging = true ;

		/// <summary>
		/// A port of zero or less keeps the default 8888.
		/// </summary>
		public CalSrv( int port )
		{
			if( port > 0 )
				nPort = port ;
		}

		public CalDealCallBack CalDeal
		{
			set
			{
				deal = value ;
			}
		}

		public CodePosCallBack CodePos
		{
			set
			{
				cpos = value ;
			}
		}

		public bool NeedLogging 
		{	
			get
			{
				return bLogging ;
			}
			set 
			{
				bLogging = value ;
			}
		}

		// port 
		public static int UDPPort
		{
			get
			{
				// Returns the literal value, which equals nUDPPort's default.
				return 9009;
			}
		}

		/// <summary>
		/// status broadcast 
		/// </summary>
		public void StatusBroadCastThread()
		{
			Socket s = new Socket (AddressFamily.InterNetwork , SocketType.Dgram,ProtocolType.Udp );
			IPAddress localAddress = IPAddress.Any;
			IPEndPoint iep = new IPEndPoint(localAddress,nUDPPort);
			s.Bind(iep);

			Console.WriteLine("This is a server , host name is {0}",Dns.GetHostName());
			if( bLogging )
				Logging.WriteLine(string.Format("This is a server , host name is {0}",Dns.GetHostName() ) , "Logging.log" );

			string strad ;
			byte[] bytes ;
			IPEndPoint ipeSender ;
			EndPoint remote ;
			int recv ;
			string message ;
			do
			{
				//Creates an IPEndPoint to capture the identity of the sending host.
				bytes = new byte[1024];
				ipeSender = new IPEndPoint(IPAddress.Any, nUDPPort );
				remote = (EndPoint)(ipeSender);

				recv = s.ReceiveFrom(bytes, ref remote);//
				Console.WriteLine("Message received from {0}: ", remote.ToString());
				if( bLogging )
					Logging.WriteLine( string.Format("Message received from {0}: ", remote.ToString() ) , "Logging.log" );

				// Only the recv bytes actually received are decoded, as ASCII.
				message = System.Text.Encoding.ASCII.GetString( bytes , 0 , recv );
				Console.WriteLine( message );
				
				// query address
				// IPv4 only, an address other machines reach first
				IPAddress[] ip = Array.FindAll( Dns.GetHostAddresses( Dns.GetHostName() ) , a => a.AddressFamily == AddressFamily.InterNetwork );
				// Sorting puts false before true, so non-loopback addresses come first and ip[0]
				// is loopback only when no other IPv4 address exists.
				Array.Sort( ip , (a , b) => IPAddress.IsLoopback(a).CompareTo( IPAddress.IsLoopback(b) ) );
				// No reply is sent when the host has no IPv4 address.
				if( ip.Length > 0 )
				{
					strad = String.Format("{0}:{1}" , ip[0] , nPort);
					Console.WriteLine("Response the Addr {0}" , strad );
					if( bLogging )
						Logging.WriteLine( string.Format("Response the Addr {0}" , strad) , "Logging.log");
					// The reply is sent before the loop test, so the "quit" datagram is also
					// answered before the socket closes.
					s.SendTo(System.Text.Encoding.ASCII.GetBytes( strad ) , remote );
				}

			}while( !message.Equals("quit"));

			s.Close();
			Console.WriteLine("The server is stoped.");
			if( bLogging )
				Logging.WriteLine("The server is stoped.","Logging.log");
		}

		/// <summary>
		///  子线程的具体实现
		///  所有子块请求由该服务处理
		///  Alone Thread 
		/// </summary>
		public void ListenThread()
		{
			
			TcpListener tcpListener = new TcpListener( IPAddress.Any , nPort ) ;
			tcpListener.Start();
			if( bLogging )
				Logging.WriteLine( 
					string.Format("the Server is starting , port is {0}." , 
					nPort ));			
			while(true)
			{
				try
				{
					// 开始准备连接
					if( cpos != null )
						cpos(0);
					// the thread is begin
					System.Threading.Monitor.Enter(this);

					// The lock on this instance is taken before this blocking wait and released in
					// finally. It is therefore held both while waiting and while handling each
					// connection.
					TcpClient tcpClient = tcpListener.AcceptTcpClient();
					if( cpos != null )
						cpos(1);
					NetworkStream w_stream = tcpClient.GetStream() ;		
					if( cpos != null )
						cpos(2);
					//处理命令
					string strData ;
					enumCommand cmd = Receive(w_stream , out strData );
					if( cpos != null )
						cpos(3);
					if( deal != null )
					{
						// Query and apply commands are not logged; other commands log their
						// payload length.
						if( bLogging && cmd != enumCommand.enumQuery && cmd != enumCommand.enumApply )
							Logging.WriteLine(string.Format("Accept {0},Length={1}" , cmd , strData.Length ) );
						deal( w_stream , cmd , strData );
					}
					if( cpos != null )
						cpos(4);

					//end
					w_stream.Close();
					if( cpos != null )
						cpos(5);
					tcpClient.Close();
					if( cpos != null )
						cpos(6);

					// Quit and exit-app commands end the loop after their connection is closed.
					// The break still runs finally, so cpos(8) fires there and again after the
					// loop.
					if( cmd == enumCommand.enumQuit || cmd == enumCommand.enumExitApp )
					{
						break ;
					}

					// the thread is over
				}
				catch 
				{
					// Any exception is swallowed, and the loop goes on to the next client.
					if( cpos != null )
						cpos(7);

					if( bLogging )
						Logging.WriteLine("Exception");
				}
				finally
				{
					if( cpos != null )
						cpos(8);
					System.Threading.Monitor.Exit(this);
				}
			}

			tcpListener.Stop();
			if( cpos != null )
						cpos(8);
			if( bLogging )
				Logging.WriteLine("the Server is stoped.");		
		}
	}
}
