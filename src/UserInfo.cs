/*
 * Holds owner details built either from the native USERINFO_EX struct or from explicit values.
 * After NSP_GetUserInfo, NspEngine reads only the name, phones, email and buy date from it. String
 * fields start empty and the buy date starts as DateTime.MinValue.
 */
using System;

namespace Evvitor.PCCarer.Client.Framework.Nsp
{
    class UserInfo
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
		/// BuyDate has no setter; only the constructors set it.
		/// </summary>
		private DateTime buyDate = DateTime.MinValue;
		public DateTime BuyDate
		{
			get
			{
				return buyDate;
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

		private string gender = string.Empty;
        public string Gender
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

        public UserInfo()
        {

        }

        /// <summary>
        /// Stores the values as given, nulls included. SN is not a parameter here and stays empty.
        /// </summary>
        public UserInfo(string realName, string telephone, string mobilePhone, DateTime buyDate,
            string email, string gender, string provence, string city, string street
            )
        {
            this.realName = realName;
            this.telephone = telephone;
            this.mobilePhone = mobilePhone;
            this.buyDate = buyDate;
            this.email = email;
            this.gender = gender;
            this.provence = provence;
            this.city = city;
            this.street = street;
        }

		/// <summary>
		/// Copies every field except SN, which stays empty, and stores Sex through ToString(). A
		/// BuyDate string that DateTime.TryParse rejects under the current culture becomes
		/// DateTime.MinValue, the same value an unset date has.
		/// </summary>
		internal UserInfo(USERINFO_EX userInfoEx)
		{
			realName = userInfoEx.RealName;
			telephone = userInfoEx.Telephone;
			mobilePhone = userInfoEx.MobilePhone;
			email = userInfoEx.Email;
			gender = userInfoEx.Sex.ToString();
			provence = userInfoEx.Provence;
			city = userInfoEx.City;
			street = userInfoEx.Street;
			if (!DateTime.TryParse(userInfoEx.BuyDate, out buyDate))
			{
				buyDate = DateTime.MinValue;
			}
		}
    }
}
