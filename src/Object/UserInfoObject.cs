/*
 * Holds an owner's contact, address and product details as a plain mutable record. It has only
 * private fields behind public get/set properties and a parameterless constructor, which is the
 * shape XmlSerializer needs to write and read it. Every string field starts as empty rather than
 * null, so a new record, or one read from XML that leaves elements out, has no null text.
 */
using System;

namespace Evvitor.PCCarer.Client.Framework.Object
{
	/// <summary>
	/// The owner record as NspEngine caches it in UserInfo.xml through XmlSerializer.
	/// </summary>
	public class UserInfoObject
	{
		private string realName = string.Empty;
		public string RealName
		{
			get
			{
				return realName;
			}
			set
			{
				realName = value;
			}
		}

		private string telephone = string.Empty;
		public string Telephone
		{
			get
			{
				return telephone;
			}
			set
			{
				telephone = value;
			}
		}

		private string mobilePhone = string.Empty;
		public string MobilePhone
		{
			get
			{
				return mobilePhone;
			}
			set
			{
				mobilePhone = value;
			}
		}

		/// <summary>
		/// The date starts at DateTime.MinValue, so a reader can tell an unset date from a real one
		/// by that value.
		/// </summary>
		private DateTime buyDate = DateTime.MinValue;
		public DateTime BuyDate
		{
			get
			{
				return buyDate;
			}
			set
			{
				buyDate = value;
			}
		}

		private string email = string.Empty;
		public string Email
		{
			get
			{
				return email;
			}
			set
			{
				email = value;
			}
		}

		/// <summary>
		/// Gender is kept as a bare int starting at 0, and this class maps it to no enum.
		/// </summary>
		private int gender = 0;
		public int Gender
		{
			get
			{
				return gender;
			}
			set
			{
				gender = value;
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

		/// <summary>
		/// The property name Provence is also the XML element name XmlSerializer uses by default,
		/// so renaming it would stop existing cache files from filling this field.
		/// </summary>
		private string provence = string.Empty;
		public string Provence
		{
			get
			{
				return provence;
			}
			set
			{
				provence = value;
			}
		}

		private string street = string.Empty;
		public string Street
		{
			get
			{
				return street;
			}
			set
			{
				street = value;
			}
		}

		private string productName = string.Empty;
		public string ProductName
		{
			get
			{
				return productName;
			}
			set
			{
				productName = value;
			}
		}

		/// <summary>
		/// Psn and SN are two independent strings, and nothing in this class keeps them equal.
		/// </summary>
		private string psn = string.Empty;
		public string Psn
		{
			get
			{
				return psn;
			}
			set
			{
				psn = value;
			}
		}

		private string sn = string.Empty;
		public string SN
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

		public UserInfoObject()
		{
		}
	}
}
