/*
 * Defines the result codes, records and fixed-size interop layouts used by the Nsp client code,
 * plus a gender enum and a static server table. IPINFO, USERINFO_EX and STRINGPARAM are
 * sequential, one-byte-packed layouts with inline fixed-length string buffers, so each can be
 * marshaled as one flat native block. USERPASS and SNSTATUS carry no layout attributes and only
 * group fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Evvitor.PCCarer.Client.Framework.Nsp
{
    public enum NspOperationResult : int
    {
        /// <summary>
        /// Success sits at the top of the int range and every failure code is negative, so no
        /// failure can equal Success. The codes are explicit and have gaps, so casting an unlisted
        /// int gives an unnamed value rather than Unknown.
        /// </summary>
        Success = Int32.MaxValue,
        NoNsp = -1,/*没有找到合适的 nsp验证接口*/
        OperationFailure = -1001,//当前操作失败
        ServerFailure = -1002,//网监中心故障
        InvalidParameters = -1003,//参数无效
        ConnectionFailure = -1004,//连接失败
        NoSN = -1005,//服务器无此SN对应优盾
        NoUserPass = -1006,//服务器无此优盾对应的用户名和密码
        NoUserInfo = -1007,//服务器无此用户信息
        NotLogin = -1009,//未登录
        NotRegister = -1016,//未注册
        InvaildUser = -1018,//优盾对应的用户名和密码错误
        UserCancelRegister = -1019,//用户取消个人信息搜集
        RegisterFailure = -1020,//用户信息提交失败
        Unknown = -9999,//未知错误
    }

    public struct USERPASS
    {
        public string username;
        public string password;
    }

    public struct SNSTATUS
    {
        public UInt16 Validity; /*是否可用*/
        public UInt16 UserAssigned;
        public UInt16 UserApplied;
        public UInt16 UserInfoNeeded;
        public USERPASS UserPass;
        public string ExpireTime;
    }
    /// <summary>
    /// Each inline buffer holds 60 characters; with the default ANSI character set that is 60
    /// bytes, so the three fill the declared 180. Longer strings are cut to fit a terminating null.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 180)]
    public struct IPINFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 60)]
        public string Province;  //省份名
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 60)]
        public string City;  //城市名
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 60)]
        public string County;  //地区名
    }
    //搜集信息
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 204)]
    internal struct USERINFO_EX
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string RealName; //客户姓名
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string Telephone;  //联系电话
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string MobilePhone;  //联系手机
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string BuyDate;  //购买日期
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string Email;   //E－MAIL地址（约束）
        [MarshalAs(UnmanagedType.I4)]
        public int Sex;   //性别
        //匹配WEB界面
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string Provence;  //省份
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string City;  //市
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string Street;  //街道
    }
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 40)]
    internal struct STRINGPARAM
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string StringParam;
    }
    /// <summary>
    /// Female is 0, so default(Gender) is Female; UserDetail keeps these same numbers as text.
    /// </summary>
    public enum Gender :int
    {
        Male = 1,
        Female = 0,
        Unknown = -1,
    }
    internal class NspConstants
    {
        /// <summary>
        /// Has no initializer, so it is null until other code assigns a dictionary to it.
        /// </summary>
        public static Dictionary<string, int> ServersMap;
    }
}
