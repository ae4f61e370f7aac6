/*
 * Holds the location fields of a lookup result together with a serial. The IPINFO constructor
 * copies province, city and county and leaves Sn empty, while the parameterless constructor leaves
 * all four empty.
 */
namespace Evvitor.PCCarer.Client.Framework.Nsp
{
	public class IpInfo
	{
		private string sn = string.Empty;
		public string Sn
		{
			get
			{
				return sn;
			}
			set
			{
				sn = value;
			}
		}

		private string province = string.Empty;
		public string Province
		{
			get
			{
				return province;
			}
			set
			{
				province = value;
			}
		}

		private string city = string.Empty;
		public string City
		{
			get
			{
				return city;
			}
			set
			{
				city = value;
			}
		}

		private string county = string.Empty;
		public string County
		{
			get
			{
				return county;
			}
			set
			{
				county = value;
			}
		}

		public IpInfo(IPINFO ipInfo)
		{
			province = ipInfo.Province;
			city = ipInfo.City;
			county = ipInfo.County;
		}

		public IpInfo()
		{ 
		}
		  
	}
}
