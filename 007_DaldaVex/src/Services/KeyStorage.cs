/*
 * Stores numbers under string keys, either through KeyService over a SQL connection or in memory
 * with one SortedList per group. Memory is used when no connection string is given or ConnectDB
 * fails. Whether the connection opened decides every later call, and group ids matter only in
 * memory.
 */
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Collections;
using System.Web.Security;

namespace DaldaVex.Services
{
    class KeyStorage
    {
        SortedList[] sl;
        KeyService service;
        bool bSQLOpened = false;
        SqlConnection conn;
		
		public KeyStorage(int nMaxSize)
		{
            // There are nMaxSize squared groups, so valid group ids run from 0 to
            // nMaxSize*nMaxSize-1; for nMaxSize 4 that is 0 to 15.
            int nArraySize = nMaxSize * nMaxSize;
            sl = new SortedList[nArraySize];
            for (int i = 0; i < nArraySize; i++)
            {
                sl[i] = new SortedList();
            }
		}
		
		public KeyStorage(int nMaxSize, string strSQLConnect)
		{
            int nArraySize = nMaxSize * nMaxSize;
            sl = new SortedList[nArraySize];
            for (int i = 0; i < nArraySize; i++)
            {
                sl[i] = new SortedList();
            }

			if(strSQLConnect != null && strSQLConnect.Length > 0)
			{
				service = new KeyService(strSQLConnect);
				if(service.ConnectDB(out conn))
				{
					bSQLOpened = true;
				}
			}
		}

		public bool GetValue(string strKeyId, out double dValue, int nGroupId)
		{
			// In database mode a found key also has its count raised and nGroupId is ignored. A
			// miss returns false without trying the in-memory lists.
			if(bSQLOpened)
			{
				if(service.GetKeyValueEx(strKeyId, out dValue, conn))
				{
					service.IncreateKeyCountEx(strKeyId, conn);
					return true;
				}
			}
			else
			{
                int i = sl[nGroupId].IndexOfKey(strKeyId);
                if (i >= 0)
                {
                    dValue = (double)sl[nGroupId].GetByIndex(i);
                    return true;
                }
            }

			dValue = 0;
			return false;
		}

		public void InsertKey(string strKeyId, double dValue, string strText, int nGroupId)
		{
			if(bSQLOpened)
			{
				service.InsertKeyValueEx(strKeyId, dValue, strText, conn);
			}
			else
			{
                // SortedList.Add throws ArgumentException when the key is already in that group.
                // strText is kept only in database mode.
                sl[nGroupId].Add(strKeyId, dValue);
			}
		}

		public void ClearKey()
		{
			if(bSQLOpened)
			{
				service.ClearKeyEx(conn);
			}
			else
			{
                for (int i = 0; i < sl.Length; i++)
                { 
                    sl[i].Clear();
                }			
			}
		}

        public string CreateKey(string strData)
        {
            // Returns the MD5 hash of the string as upper-case hexadecimal text.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(strData, "md5");
        }

        public void CloseConnect()
        {
            if (conn != null && conn.State == ConnectionState.Open)
                conn.Close();
        }

        public void WriteSortListData(string strFile)
        {
            // Appends to the file rather than overwriting it, writing group by group with keys in
            // sorted order inside each group. In database mode the lists stay empty and nothing is
            // written.
            StreamWriter sr = new StreamWriter(strFile, true, System.Text.Encoding.Default);
            for (int j = 0; j < sl.Length; j++)
            {
                if (sl[j].Count > 0)
                {
                    for (int i = 0; i < sl[j].Count; i++)
                    {
                        sr.WriteLine(string.Format("{0}={1}", sl[j].GetKey(i), sl[j].GetByIndex(i)));
                    }
                }
            }
            sr.Close();
        }
	}
}
