/*
 * Collects the machine's network adapters once, at construction, into a list of MacItem entries
 * and a comma-separated string of their hardware addresses. Adapters whose names contain VMware or
 * Loopback, in any letter case, are skipped. The list is read through Count, a bounds-checked
 * indexer and enumeration. MacList returns the string, which holds a fixed message when no adapter
 * was kept, or the exception message when the scan failed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Net.NetworkInformation;

namespace MvcUpdate.Models
{
    public class MacInfo : IEnumerable
    {
        public class MacItem
        {
            private string _Description;  //获取描述
            private string _Name;         //获取名称
            private NetworkInterfaceType _NetworkInterfaceType;
            private OperationalStatus _OperationalStatus;
            private string _Mac;

            public string Description { get => _Description; set => _Description = value; }
            public string Name { get => _Name; set => _Name = value; }
            public NetworkInterfaceType NetworkInterfaceType { get => _NetworkInterfaceType; set => _NetworkInterfaceType = value; }
            public OperationalStatus OperationalStatus { get => _OperationalStatus; set => _OperationalStatus = value; }
            public string Mac { get => _Mac; set => _Mac = value; }

            /// <summary>
            /// Formats the address as two uppercase hex digits per byte joined by hyphens: bytes
            /// 0A, 1B, 2C give 0A-1B-2C, and an address with no bytes leaves Mac empty.
            /// </summary>
            public MacItem(NetworkInterface adapter)
            {
                Description = adapter.Description;
                Name = adapter.Name;
                NetworkInterfaceType = adapter.NetworkInterfaceType;
                OperationalStatus = adapter.OperationalStatus;
                PhysicalAddress address = adapter.GetPhysicalAddress();
                byte[] bytes = address.GetAddressBytes();
                Mac = string.Empty;
				for (int i = 0; i < bytes.Length; i++)
				{
                    Mac += bytes[i].ToString("X2");
                    if (i != bytes.Length - 1)
                    {
                        Mac += "-";
                    }                   
                    
				}                               
            }
        }

        private List<MacItem> list = new List<MacItem>();
        private	string strMacList = string.Empty;

        public	    MacInfo()
        {
            try
            {
	            NetworkInterface[]	adapters =	NetworkInterface.GetAllNetworkInterfaces();
	            foreach (NetworkInterface adapter	in adapters)
	            {
                    if ( adapter.Name.IndexOf("VMware", StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                           adapter.Name.IndexOf("Loopback", StringComparison.CurrentCultureIgnoreCase) >= 0
                        )
                        continue;
		            MacItem item = new MacItem(adapter);
		            list.Add(item);
                    // A comma goes before every address except the first, so two adapters give
                    // AA-BB,CC-DD.
                    if (strMacList.Length > 0) strMacList += ",";
                    strMacList += item.Mac;
	            }

                if (strMacList.Length == 0)
                {
                    strMacList =  "缺少网上";
                }                
            }
		    catch (Exception ex)
		    {
			    // On failure the string becomes the exception text, while any items already added
			    // stay in the list.
			    strMacList = ex.Message;
		    }
	    }

	    public	string MacList
	    {
		    get
		    {
			    return	strMacList;
		    }
	    }

	    /// <summary>
	    /// Empties only the list; MacList keeps reporting the addresses found at construction.
	    /// </summary>
	    public	void	Clear()
	    {
		    list.Clear();
	    }

	    public	int	Count
	    {
		    get
		    {
			    return	list.Count;
		    }
	    }

	    public	MacItem	this[int nIndex]
	    {
		    get
		    {
			    // Out-of-range reads return null, and the setter below ignores out-of-range
			    // writes.
			    if (nIndex>=0	&&	nIndex<list.Count)	return	list[nIndex]; else return	null;
		    }
		    set
		    {
			    if (nIndex>=0	&&	nIndex<list.Count)	list[nIndex] = value;
		    }
	    }

		public	IEnumerator	GetEnumerator()
		{
			foreach	(MacItem	item in	list)
			{
				yield	return	item;
			}
		}
    }
    
}
