/*
 * Holds a user's contact, purchase and location details, mostly as plain strings, and converts
 * them to and from web-form-style text of key=value pairs joined by '&'. Gender and purchase date
 * are exposed as Gender and DateTime but stored as the text that goes into that form, so the typed
 * properties convert on each get and set. ToString writes thirteen fixed keys and FromString reads
 * the same keys back into the fields. A string from ToString therefore restores those fields,
 * provided no value is empty or contains '&' or '='.
 */
using System;

namespace Evvitor.PCCarer.Client.Framework.Nsp
{
    /// <summary>
    /// 用户详细信息（用于用户注册）
    /// </summary>
    [Serializable]
    public class UserDetail
    {
        public UserDetail()
        { 
        }

        /// <summary>
        /// Every field starts as an empty string rather than null, so ToString on a new instance
        /// emits each key with an empty value.
        /// </summary>
        private string sn = string.Empty;
        private string customerName = string.Empty;
        /// <summary>
        /// Kept as the numeric text "1", "0" or "-1", matching the Gender enum values, so ToString
        /// can write it out as is.
        /// </summary>
        private string gender = string.Empty;
        private string phone = string.Empty;
        private string mobilePhone = string.Empty;
        private string email = string.Empty;
        private string purchaseDate = string.Empty;
        private string companyName = string.Empty;
        private string postCode = string.Empty;
        private string purchaseAdd = string.Empty;
        private string province = string.Empty;
        private string city = string.Empty;
        private string county = string.Empty;
        private string address = string.Empty;
        /// <summary>
        /// sn and psn are neither written by ToString nor read by FromString, so they are lost when
        /// an instance is rebuilt from its string form.
        /// </summary>
        private string psn = string.Empty;


        /// <summary>
        /// 优盾sn 与NSP SN有区别
        /// </summary>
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

        public string CustomerName
        {
            get
            {
                return customerName;
            }
            set
            {
                customerName = value;
            }
        }

        public Gender Gender
        {
            get
            {
                // Stored gender text other than "1", "0" or "-1", including the initial empty
                // string, reads back as Male.
                Gender g = Gender.Male;
                if (gender == "1")
                {
                    g = Gender.Male;
                }
                else if (gender == "0")
                {
                    g = Gender.Female;
                }
                else if (gender == "-1")
                {
                    g = Gender.Unknown;
                }
                return g;
            }
            set
            {
                // Any value other than Male or Female, including an int cast to Gender that the
                // enum does not name, is stored as "-1" and reads back as Unknown.
                if (value == Gender.Male)
                    gender = "1";
                else if (value == Gender.Female)
                    gender = "0";
                else
                    gender = "-1";//未知
            }
        }

        public string Phone
        {
            get
            {
                return phone;
            }
            set
            {
                phone = value;
            }
        }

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

        public DateTime PurchaseDate
        {
            get
            {
                // An empty or unparsable stored date, as on a new instance, comes back as
                // DateTime.MinValue.
                return string2Date(purchaseDate);
            }
            set
            {
                // Only the date is kept; the time of day is dropped, so reading back gives the
                // same day at midnight.
                purchaseDate = date2String(value);
            }
        }//塔块购买日期，dateTime类型

        /// <summary>
        /// 将DateTime转换为NSP格式的字符串
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        string date2String(DateTime d)
        {
            // Gives a four-digit year, two-digit month and two-digit day joined by hyphens, the
            // text ToString then sends under purchasedate.
            return d.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// 从npsdetail获取的purchasedate 转化为DateTime
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        DateTime string2Date(string s)
        {
            DateTime t = DateTime.MinValue;
            // TryParse follows the current culture and on failure writes default(DateTime), which
            // equals DateTime.MinValue. The result is therefore MinValue for bad input regardless
            // of the initial assignment; the bool it returns is ignored.
            DateTime.TryParse(s, out t);
            return t;
        }

        public string CompanyName
        {
            get
            {
                return companyName;
            }
            set
            {
                companyName = value;
            }
        }

        public string PostCode
        {
            get
            {
                return postCode;
            }
            set
            {
                postCode = value;
            }
        }

        public string PurchaseAdd
        {
            get
            {
                return purchaseAdd;
            }
            set
            {
                purchaseAdd = value;
            }
        }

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

        public string Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
            }
        }

        /// <summary>
        /// 转换为字符串形式 用"&"来分隔 采用WEB提交类似的格式
        /// </summary>
        /// <returns></returns>
        public string ToString()
        {
            // Values are joined without escaping, so a value holding '&' or '=' changes how
            // FromString splits the text. Key order does not matter to FromString, which matches
            // each key by name.
            string expression = "customername=" + customerName + "&gender=" + gender + "&phone=" + phone + "&mobilephone="
                + mobilePhone + "&email=" + email + "&purchasedate=" + purchaseDate + "&companyname=" + companyName
                + "&postcode=" + postCode + "&purchaseadd=" + purchaseAdd + "&province=" + province + "&city=" + city
                + "&county=" + county + "&address=" + address;
            return expression;
        }

        /// <summary>
        /// 从字符串生成实例 
        /// </summary>
        /// <param name="expression">如果字符串为NULL 或者不合法 则生成空的 实例</param>
        public void FromString(string expression)
        {
            // A null string leaves the instance unchanged. Otherwise only fields whose key is
            // found are overwritten and the rest are never cleared, so earlier values survive.
            if (expression == null)
                return;
            // RemoveEmptyEntries skips empty segments, such as the one between a doubled "&&".
            string[] pairs = expression.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string pair in pairs)
            {
                string[] keyValue = pair.Split(new char[] { '=' },StringSplitOptions.RemoveEmptyEntries);
                // Only pairs that split into exactly two non-empty parts are used. "phone=" splits
                // to one part and is skipped, keeping the old phone; "email=a=b" splits to three
                // parts and is skipped too.
                if (keyValue.Length == 2)
                {
                    // Keys match case-sensitively against the lower-case names ToString writes;
                    // unknown keys reach the default branch and are ignored.
                    switch (keyValue[0])
                    {
                        case "customername":
                            customerName = keyValue[1];
                            break;
                        case "gender":
                            // The raw text is kept as given; the Gender getter does the mapping
                            // later, and ToString writes this text back unchanged.
                            gender = keyValue[1];
                            break;
                        case "phone":
                            phone = keyValue[1];
                            break;
                        case "mobilephone":
                            mobilePhone = keyValue[1];
                            break;
                        case "email":
                            email = keyValue[1];
                            break;
                        case "purchasedate":
                            // The date text is also kept raw; PurchaseDate parses it only when
                            // read.
                            purchaseDate = keyValue[1];
                            break;
                        case "companyname":
                            companyName = keyValue[1];
                            break;
                        case "postcode":
                            postCode = keyValue[1];
                            break;
                        case "purchaseadd":
                            purchaseAdd = keyValue[1];
                            break;
                        case "province":
                            province = keyValue[1];
                            break;
                        case "city":
                            city = keyValue[1];
                            break;
                        case "county":
                            county = keyValue[1];
                            break;
                        case "address":
                            address = keyValue[1];
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
}
