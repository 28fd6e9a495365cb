/*
 * Describes one processing machine: its name, whether it is enabled, its CPU and thread counts and
 * its memory limits, all written as XML attributes when serialized. Setting Name also decides
 * IsRemote. The name is checked against the local machine name, "localhost", loopback addresses
 * and the addresses of local adapters, which are read once through WMI and cached in a static
 * list. Memory is stored in whole megabytes and exposed both in megabytes and in bytes. Equality
 * and hashing use the name alone.
 */
using System;
using System.Collections;
using System.Management;
using System.Net;
using System.Xml.Serialization;

namespace Sollavo.Util.Threading
{
	/// <summary>
	/// MachineDescriptor describes the details of a machine on which processing is conducted.
	/// </summary>
	[Serializable]
	public class MachineDescriptor
		: IComparable<MachineDescriptor>
	{
		/// <summary>
		/// Bytes per megabyte (2^20), used to convert between the two memory views.
		/// </summary>
		private const long ONE_MEG = 1048576;

		private string	m_name = String.Empty;
		private bool		m_isRemote;
		private bool		m_isEnabled = true;

		/// <summary>
		/// With these defaults an unconfigured machine gets 1 * 2 = 2 general threads and 2 file
		/// threads.
		/// </summary>
		private int		m_CPUCount = 1;
		private int		m_threadsPerCPU = 2;
		private int		m_threadsForFile = 2;
		private int		m_memoryAvailable;
		private int		m_maxProcessMemory;

		public MachineDescriptor()
		{
		}

		[XmlAttribute("Name")]
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				// The name is stored first and counts as remote until one of the local checks
				// below matches.
				m_name = value;
				m_isRemote = true;
				// Matching is by prefix and ignores case, so any name that begins with the local
				// machine name counts as local.
				if (value.StartsWith(Environment.MachineName,StringComparison.OrdinalIgnoreCase)
					||String.Compare(value,"localhost",true)==0)
				{
					m_isRemote = false;
				}
				else
				{
					// A name that is not an IP address makes Parse throw; the exception is
					// swallowed and the machine stays remote.
					try
					{
						IPAddress address = IPAddress.Parse(value);
						if (IPAddress.IsLoopback(address)
							||isLocalIPAddress(address))
						{
							m_isRemote = false;
						}
					}
					catch(Exception)
					{
					}
				}
			}
		}

		static MachineDescriptor()
		{
		}
		
		[XmlIgnore]
		static private IList LocalIPAddresses
		{
			get
			{
				// The list is assigned before getLocalIPAddresses fills this same field, so the
				// WMI query runs only on the first read.
				if (s_localIPAddresses == null)
				{
					s_localIPAddresses = new ArrayList();
					getLocalIPAddresses();
				}
				return s_localIPAddresses;
			}
		}
		static private ArrayList s_localIPAddresses;

		[XmlAttribute("IsEnabled")]
		public bool IsEnabled
		{
			get
			{
				return m_isEnabled;
			}
			set
			{
				m_isEnabled = value;
			}
		}

		[XmlAttribute("MemoryAvailable")]
		public Int32 MemoryAvailableMegaBytes
		{
			get
			{
				return m_memoryAvailable;
			}
			set
			{
				m_memoryAvailable = value;
			}
		}

		[XmlAttribute("MaxProcessMemory")]
		public Int32 MaxProcessMemoryMegaBytes
		{
			get
			{
				return m_maxProcessMemory;
			}
			set
			{
				m_maxProcessMemory = value;
			}
		}

		[XmlAttribute("CPUCount")]
		public Int32 CPUCount
		{
			get
			{
				return m_CPUCount;
			}
			set
			{
				m_CPUCount = value;
			}
		}

		[XmlAttribute("ThreadsPerCPU")]
		public Int32 ThreadsPerCPU
		{
			get
			{
				return m_threadsPerCPU;
			}
			set
			{
				m_threadsPerCPU = value;
			}
		}

		[XmlAttribute("ThreadsForFile")]
		public Int32 ThreadsForFile
		{
			get
			{
				return m_threadsForFile;
			}
			set
			{
				m_threadsForFile = value;
			}
		}

		/// <summary>
		/// Not serialized; it is rebuilt when deserialization sets Name.
		/// </summary>
		[XmlIgnore]
		public bool IsRemote
		{
			get
			{
				return m_isRemote;
			}
		}

		[XmlIgnore]
		public Int64 MemoryAvailable
		{
			get
			{
				// The int is widened to long before the multiply, e.g. 512 MB gives 536870912
				// bytes.
				return m_memoryAvailable * ONE_MEG;
			}
			set
			{
				// Integer division truncates, so 1500000 bytes stores 1 MB and reads back as
				// 1048576.
				m_memoryAvailable = (int)(value / ONE_MEG);
			}
		}

		[XmlIgnore]
		public Int64 MaxProcessMemory
		{
			get
			{
				return m_maxProcessMemory * ONE_MEG;
			}
			set
			{
				m_maxProcessMemory = (int) (value / ONE_MEG);
			}
		}

		/// <summary>
		/// Hash and Equals both use only the name, compared case-sensitively, so two descriptors
		/// with the same name and different settings are equal.
		/// </summary>
		public override int GetHashCode()
		{
			return m_name.GetHashCode();
		}

		public override bool Equals(Object other)
		{
			// Types must match exactly, so a subclass instance never equals a base instance with
			// the same name.
			return other != null
				&& GetType() == other.GetType()
				&& m_name == ((MachineDescriptor) other).m_name;
		}

		static private bool isLocalIPAddress(IPAddress ipAddress)
		{
			foreach (string localAddress in LocalIPAddresses)
			{
				if (String.Compare(localAddress,ipAddress.ToString(),true) == 0)
				{
					return true;
				}
			}
			return false;
		}

		static private void getLocalIPAddresses()
		{
			// Only IP-enabled adapters are queried.
			string query = "SELECT IPAddress,DefaultIPGateway from Win32_NetworkAdapterConfiguration " +
				"WHERE IPEnabled=true";
			ManagementObjectSearcher searcher =
				new ManagementObjectSearcher(query);

			foreach (System.Management.ManagementObject queryObj in searcher.Get())
			{
				PropertyData ipAddress = queryObj.Properties["IPAddress"];
				PropertyData defaultGateway = queryObj.Properties["DefaultIPGateway"];
				// Addresses are recorded only for adapters that report a default gateway; an array
				// value adds one entry per address.
				if (ipAddress.IsLocal
					&& defaultGateway.Value != null)
				{
					if (ipAddress.IsArray)
					{
						foreach (string address in ((string[]) ipAddress.Value))
						{
							s_localIPAddresses.Add(address);
						}
					}
					else
					{
						s_localIPAddresses.Add(ipAddress.Value.ToString());
					}
				}
			}
		}

		#region IComparable<MachineDescriptor> Members

		/// <summary>
		/// Orders by Name with the string's own CompareTo, which is culture-sensitive, unlike the
		/// ordinal comparison in Equals.
		/// </summary>
		public int CompareTo(MachineDescriptor other)
		{
			return Name.CompareTo(other.Name);
		}

		#endregion
	}
}
