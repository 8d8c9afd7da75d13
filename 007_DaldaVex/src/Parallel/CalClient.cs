/*
 * Client side of a TCP request/response exchange with a calculation server, plus a static UDP
 * probe that looks for servers on the local host's addresses. Each public operation without the
 * Opr suffix opens a fresh connection with InitializeNetwork, runs the matching Opr method over
 * the shared stream, and closes the connection again. The Opr methods therefore only work between
 * those two calls. Login stores the station id the server hands back, and Logout or Shutdown clear
 * it; while it is empty, the Private*, Apply and SynchronVariable calls send nothing. A failed
 * connect or a false Send result comes back as enumValid.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace DaldaVex.Parallel
{
    public class CalClient : ParallelData
    {
        /// <summary>
        /// Station roles. Their numeric values, 0 to 4, are sent as a single digit at login, and
        /// GetStationType maps the digits '1' to '4' back to the same members.
        /// </summary>
        public enum enumStationType
        {
            enumAskClient, enumCalClient, enumCalClient_0, enumCalClient_1, enumTestClient
        };
        /// <summary>
        /// The connection and stream are only valid between InitializeNetwork and CloseNetwork;
        /// every Opr method writes to stream and needs it open.
        /// </summary>
        TcpClient client;
        NetworkStream stream;
        /// <summary>
        /// Four-character id assigned by the server at login. It is kept across connections so
        /// later calls can reuse it, and an empty value means not logged in.
        /// </summary>
        string strStationId="";
        /// <summary>
        /// Local host name, filled in by InitializeNetwork and sent with the login request.
        /// </summary>
        string strStationName="";
        /// <summary>
        /// Role the server granted; it stays enumAskClient until a login response sets it.
        /// </summary>
        enumStationType enumRegType = enumStationType.enumAskClient;

        string strServer = "localhost";
        int nPort = 8888;

        /// <summary>
        /// An empty server name keeps "localhost", and a port of zero or below keeps 8888.
        /// </summary>
        public CalClient(string strSrv, int port)
        {
            if (strSrv.Length > 0)
                strServer = strSrv;
            if (port > 0)
                nPort = port;
        }

        public string Station
        {
            get { return strStationId; }
        }

        public enumStationType StationType
        {
            get { return enumRegType; }
        }

        /// <summary>
        /// The TcpClient constructor connects right away, so an unreachable server, a bad host name
        /// or a refused port all land in the catch and give false.
        /// </summary>
        public bool InitializeNetwork()
        {
            try 
	        { 
		        client = new TcpClient( strServer, nPort ); 
                strStationName = Dns.GetHostName();
                stream = client.GetStream();
		        return true; 
	        } 
	        catch 
	        { 
		        return false; 
	        }
        }

        /// <summary>
        /// If the network was never initialized, stream is null, the call throws inside the try,
        /// and the method returns false.
        /// </summary>
        public bool CloseNetwork()
        {
            try
            {
                stream.Close();
                client.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the role number followed by the host name, so enumCalClient on host "pc7" becomes
        /// "1pc7". A reply of four characters or more sets the station id from its first four; a
        /// fifth character, if present, picks the granted role through GetStationType, otherwise
        /// the requested role is kept. For a reply "0A1F2" the id is "0A1F" and the role
        /// enumCalClient_0. A failed send or a shorter reply returns enumValid and leaves the id
        /// unchanged, whatever Respond returned.
        /// </summary>
        public enumReturn LoginOpr(enumStationType enumType)
        {
            string str = string.Format("{0}{1}",(int)enumType , strStationName);
            if (Send(stream, enumCommand.enumLogin, str))
            {
                string strOut;
                enumReturn enumRet = Respond(stream,out strOut);
                if (strOut.Length > 3)
                {
                    strStationId = strOut.Substring(0,4);
                    if (strOut.Length > 4)
                        enumRegType = GetStationType(strOut[4]);
                    else
                        enumRegType = enumType;
                    return enumRet;
                }
            }
            return enumReturn.enumValid;
        }

        /// <summary>
        /// Only sends the logout request and reads no reply. The station id is cleared as soon as
        /// the send succeeds, so later Private* and Apply calls return enumValid until the next
        /// login.
        /// </summary>
        public enumReturn LogoutOpr()
        {
            if (Send(stream, enumCommand.enumLoginOut, strStationId))
            {
                strStationId = "";
                return enumReturn.enumOK;
            }
            return enumReturn.enumValid;
        }

        /// <summary>
        /// Same pattern as LogoutOpr with the exit command: no reply is read, and the station id is
        /// cleared on a successful send.
        /// </summary>
        public enumReturn ShutdownOpr()
        {
            if (Send(stream, enumCommand.enumExitApp, strStationId))
            {
                strStationId = "";
                return enumReturn.enumOK;
            }
            return enumReturn.enumValid;
        }

        /// <summary>
        /// Requests work for this station. On enumOK the reply is split: the first eight characters
        /// become the node id and the rest the data, so "0A1F0003xyz" gives "0A1F0003" and "xyz".
        /// Any other status, a failed send or a missing station id clears both outputs.
        /// </summary>
        public enumReturn ApplyOpr(out string strNodeId, out string strData)
        {
            if (strStationId.Length > 0)
            {
                if (Send(stream, enumCommand.enumApply, strStationId))
                {
                    enumReturn enumRet = Respond(stream, out strData);
                    if (enumRet == enumReturn.enumOK)
                    {
                        strNodeId = strData.Substring(0, 8);
                        strData = strData.Substring(8);
                    }
                    else
                    {
                        strNodeId = "";
                        strData = "";
                    }

                    return enumRet;
                }
            }
            strNodeId = "";
            strData = "";
            return enumReturn.enumValid;
        }

        /// <summary>
        /// Sends node id and data back to back with no separator, so the receiver must know the
        /// node id's length. The reply text is discarded and only the status is returned.
        /// </summary>
        public enumReturn CommitOpr(string strNodeId, string strData)
        {
            if (Send(stream, enumCommand.enumCommit, string.Format("{0}{1}", strNodeId, strData)))
            {
                enumReturn enumRet = Respond(stream, out strData);
                return enumRet;
            }
            return enumReturn.enumValid;
        }

        /// <summary>
        /// Same framing as CommitOpr under the ask command; the reply text is dropped.
        /// </summary>
        public enumReturn AskOpr(string strNodeId, string strData)
        {
            if (Send(stream, enumCommand.enumAsk, string.Format("{0}{1}", strNodeId, strData)))
            {
                enumReturn enumRet = Respond(stream, out strData);
                return enumRet;
            }
            return enumReturn.enumValid;
        }

        /// <summary>
        /// Builds the node id by putting the station id in front of the inner id, so a private
        /// request only names objects of this station. Without a station id nothing is sent.
        /// </summary>
        public enumReturn PrivateAskOpr(string strInnerId, string strData)
        {
            if (strStationId != "")
            {
                string strNodeId = string.Format("{0}{1}",strStationId,strInnerId);
                return AskOpr(strNodeId, strData);
            }
            return enumReturn.enumValid;
        }

        /// <summary>
        /// Converts the number with Long2Hex4 and forwards it to the string overload.
        /// </summary>
        public enumReturn PrivateAskOpr(int nInnerId, string strData)
        {
            string strHex4 = Long2Hex4(nInnerId);
            return PrivateAskOpr(strHex4, strData);
        }

        /// <summary>
        /// Sends the bare node id and returns the server's reply text in strData; on a failed send
        /// strData is empty.
        /// </summary>
        public enumReturn QueryResultOpr(string strNodeId, out string strData)
        {
            if (Send(stream, enumCommand.enumQuery, strNodeId))
            {
                enumReturn enumRet = Respond(stream, out strData);
                return enumRet;
            }
            strData = "";
            return enumReturn.enumValid;
        }

        /// <summary>
        /// Puts the station id in front of the inner id, as PrivateAskOpr does; returns enumValid
        /// with empty data when not logged in.
        /// </summary>
        public enumReturn PrivateQueryResultOpr(string strInnerId, out string strData)
        {
            if (strStationId != "")
            {
                string strNodeId = string.Format("{0}{1}", strStationId, strInnerId);
                return QueryResultOpr(strNodeId, out strData);
            }
            strData = "";
            return enumReturn.enumValid;
        }

        public enumReturn PrivateQueryResultOpr(int nInnerId, out string strData)
        {
            string strHex4 = Long2Hex4(nInnerId);
            return PrivateQueryResultOpr(strHex4, out strData);
        }

        /// <summary>
        /// The request carries the station id followed by the start position; nothing is sent
        /// without a station id.
        /// </summary>
        public enumReturn SynchronVariableOpr(string strStartPos, out string strData)
        {
            if (strStationId != "")
            {
                if (Send(stream, enumCommand.enumVarInPhase, string.Format("{0}{1}", strStationId, strStartPos)))
                {
                    enumReturn enumRet = Respond(stream, out strData);
                    return enumRet;
                }
            }
            strData = "";
            return enumReturn.enumValid;
        }

        /// <summary>
        /// The position is formatted with Long2Hex8, unlike the Long2Hex4 used for inner ids.
        /// </summary>
        public enumReturn SynchronVariableOpr(int nStartPos, out string strData)
        {
            string strPos = Long2Hex8(nStartPos);
            return SynchronVariableOpr(strPos, out strData);
        }

        /// <summary>
        /// The reply text is read to complete the exchange but is not returned.
        /// </summary>
        public enumReturn DeleteObjectOpr(string strNodeId)
        {
            string strData;
            if (Send(stream, enumCommand.enumDeleteObject, strNodeId))
            {
                enumReturn enumRet = Respond(stream, out strData);
                return enumRet;
            }
            return enumReturn.enumValid;
        }

        /// <summary>
        /// Sends the command with an empty payload and returns the answer text as it comes.
        /// </summary>
        public enumReturn GetMaxKValueOpr(out string strData)
        {
            if (Send(stream, enumCommand.enumMaxKValue, ""))
            {
                enumReturn enumRet = Respond(stream, out strData);
                return enumRet;
            }
            strData = "";
            return enumReturn.enumValid;
        }

        /// <summary>
        /// The node id is the station id plus the inner id; returns enumValid without sending if
        /// not logged in.
        /// </summary>
        public enumReturn PrivateDeleteObjectOpr(string strInnerId)
        {
            if (strStationId != "")
            {
                string strNodeId = string.Format("{0}{1}", strStationId, strInnerId);
                return DeleteObjectOpr(strNodeId);
            }
            return enumReturn.enumValid;
        }

        public enumReturn PrivateDeleteObjectOpr(int nInnerId)
        {
            string strNodeId = Long2Hex4(nInnerId);
            return PrivateDeleteObjectOpr(strNodeId);
        }

        /// <summary>
        /// Static, so it needs no login or TCP connection. Sends strIn as ASCII over UDP to every
        /// address of the local host on CalSrv.UDPPort and waits up to 100 ms for each answer.
        /// Distinct answers are joined with ';'. The result is enumOK if any answer arrived,
        /// otherwise enumCancel.
        /// </summary>
        static public enumReturn XUdpData(string strIn, out string strOut)
        {
            strOut = "";
	        Socket socket=new Socket(AddressFamily.InterNetwork,SocketType.Dgram, ProtocolType.Udp );
 	        byte[] aBuffer; 
	        int nLen; 
	        string str, strHostName;
	        IPAddress[] ips;

	        strHostName = Dns.GetHostName();
            Console.WriteLine("This is a Client, host name is {0}", strHostName);
            Logging.WriteLine(string.Format("This is a Client, host name is {0}", strHostName));

	        // Only this machine's own addresses are probed, one datagram each, so the loop
	        // contacts only servers listening on this host.
	        ips = Dns.GetHostAddresses(strHostName) ;


	        foreach(IPAddress ip0 in ips )
	        {
		        try
		        {
                    Console.WriteLine("Find the server by {0}", ip0);
                    Logging.WriteLine(string.Format("Find the server by {0}", ip0));
			        IPEndPoint ipEndPoint =new IPEndPoint(ip0, CalSrv.UDPPort );
			        byte[] aSend=new byte[1024];
			        aSend=System.Text.Encoding.ASCII.GetBytes(strIn);
			        socket.SendTo(aSend,aSend.Length, SocketFlags.None, ipEndPoint );

			        IPEndPoint server=new IPEndPoint(IPAddress.Any, 0);
			        EndPoint ep=(EndPoint)server;
			        aBuffer=new byte[1024];
                    // The 100 ms timeout makes ReceiveFrom throw when nothing answers. The catch
                    // turns that into a log line, and the loop moves on to the next address.
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 100);
			        nLen=socket.ReceiveFrom(aBuffer,ref ep);
                    Console.WriteLine("Message received from {0}: ", ep.ToString());
                    Logging.WriteLine(string.Format("Message received from {0}: ", ep.ToString()));
			        str=System.Text.Encoding.ASCII.GetString(aBuffer,0,nLen);

                    // Skips empty replies and any reply already contained in strOut, so answers
                    // "A", "B", "A" give "A;B". The check is by substring, so a reply that is part
                    // of an earlier one is skipped as well.
                    if (str.Length > 0 && strOut.IndexOf(str) < 0)
                    {
                        if (strOut.Length > 0)
                            strOut += ";";
                        strOut += str;
                    }
		        }
		        catch
		        {
                    Console.WriteLine("No server exist beside {0}", ip0);
                    Logging.WriteLine(string.Format("No server exist beside {0}", ip0));
		        }
	        }

	        // The single socket is closed once, after all addresses have been tried.
	        socket.Close();

            if (strOut.Length > 0)
                return enumReturn.enumOK;
            return enumReturn.enumCancel;
        }
 
        /// <summary>
        /// Opens a connection just for this call, runs LoginOpr and closes it again. The station id
        /// and role it sets stay on the object for later calls. Returns enumValid if the server
        /// cannot be reached.
        /// </summary>
        public enumReturn Login(enumStationType enumType)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = LoginOpr(enumType);
                CloseNetwork();
                return enumRet;
            }
            return enumReturn.enumValid;
        }

        /// <summary>
        /// Wrapper pattern shared by the methods below: connect, run the Opr, close, and return
        /// enumValid (with empty outputs where there are any) when connecting fails.
        /// </summary>
        public enumReturn Logout()
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = LogoutOpr();
                CloseNetwork();
                return enumRet;
            }
            return enumReturn.enumValid;
        }

        public enumReturn Shutdown()
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = ShutdownOpr();
                CloseNetwork();
                return enumRet;
            }
            return enumReturn.enumValid;
        }

        /// <summary>
        /// ApplyOpr already empties both outputs when it fails after connecting; this branch covers
        /// a failed connect.
        /// </summary>
        public enumReturn Apply(out string strNodeId, out string strData)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = ApplyOpr(out strNodeId, out strData);
                CloseNetwork();
                return enumRet;
            }
            strNodeId = "";
            strData = "";
            return enumReturn.enumValid;
        }

        public enumReturn Commit(string strNodeId, string strData)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = CommitOpr(strNodeId, strData);
                CloseNetwork();
                return enumRet;
            }
            return enumReturn.enumValid;
        }

        public enumReturn Ask(string strNodeId, string strData)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = AskOpr(strNodeId, strData);
                CloseNetwork();
                return enumRet;
            }
            return enumReturn.enumValid;
        }

        public enumReturn PrivateAsk(string strInnerId, string strData)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = PrivateAskOpr(strInnerId, strData);
                CloseNetwork();
                return enumRet;
            }
            return enumReturn.enumValid;
        }

        public enumReturn PrivateAsk(int nInnerId, string strData)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = PrivateAskOpr(nInnerId, strData);
                CloseNetwork();
                return enumRet;
            }
            return enumReturn.enumValid;
        }

        public enumReturn QueryResult(string strNodeId, out string strData)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = QueryResultOpr(strNodeId, out strData);
                CloseNetwork();
                return enumRet;
            }
            strData = "";
            return enumReturn.enumValid;
        }

        public enumReturn PrivateQueryResult(string strNodeId, out string strData)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = PrivateQueryResultOpr (strNodeId, out strData);
                CloseNetwork();
                return enumRet;
            }
            strData = "";
            return enumReturn.enumValid;
        }

        public enumReturn PrivateQueryResult(int nNodeId, out string strData)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = PrivateQueryResultOpr(nNodeId, out strData);
                CloseNetwork();
                return enumRet;
            }
            strData = "";
            return enumReturn.enumValid;
        }

        public enumReturn SynchronVariable(string strStartPos, out string strData)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = SynchronVariableOpr(strStartPos, out strData);
                CloseNetwork();
                return enumRet;
            }
            strData = "";
            return enumReturn.enumValid;
        }

        public enumReturn SynchronVariable(int nStartPos, out string strData)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = SynchronVariableOpr(nStartPos, out strData);
                CloseNetwork();
                return enumRet;
            }
            strData = "";
            return enumReturn.enumValid;
        }

        public enumReturn DeleteObject(string strNodeId)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = DeleteObjectOpr(strNodeId);
                CloseNetwork();
                return enumRet;
            }
            return enumReturn.enumValid;
        }

        public enumReturn PrivateDeleteObject(string strNodeId)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = PrivateDeleteObjectOpr(strNodeId);
                CloseNetwork();
                return enumRet;
            }
            return enumReturn.enumValid;
        }

        public enumReturn PrivateDeleteObject(int nNodeId)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = PrivateDeleteObjectOpr(nNodeId);
                CloseNetwork();
                return enumRet;
            }
            return enumReturn.enumValid;
        }

        public enumReturn GetMaxKValue(out string strData)
        {
            if (InitializeNetwork())
            {
                enumReturn enumRet = GetMaxKValueOpr(out strData);
                CloseNetwork();
                return enumRet;
            }
            strData = "";
            return enumReturn.enumValid;
        }

        /// <summary>
        /// Converts the text with Hex2Long and casts it to int. The status from the string overload
        /// is returned unchanged, so check it before relying on nData.
        /// </summary>
        public enumReturn GetMaxKValue(out int nData )
        {
            string strData;
            
            enumReturn enumRet = GetMaxKValue(out strData);
            nData = (int)Hex2Long(strData);
            return enumRet;
        }

        /// <summary>
        /// Maps the role digit in a login reply. Any other character, including '0', falls back to
        /// enumAskClient.
        /// </summary>
        public static enumStationType GetStationType(char chData)
        {
            switch (chData)
            {
                case '1': return enumStationType.enumCalClient;
                case '2': return enumStationType.enumCalClient_0;
                case '3': return enumStationType.enumCalClient_1;
                case '4': return enumStationType.enumTestClient;
                default: return enumStationType.enumAskClient;
            }
        }
    }
}
