/*
 * Reads and registers the owner details of this machine through the native Nsp wrapper, keyed by
 * the serial from DeviceID.GetPsn. Each public operation runs a session in a fixed order: set the
 * server URL, connect, log in, make the data calls, and disconnect in a finally block. GetUserInfo
 * first tries a local XML cache and goes to the server only when that misses. The structured
 * fallback of GetUserInfo and a successful RegisterUser both write the cache through saveUserInfo.
 * Native results arrive as int and are cast to NspOperationResult.
 */
using System;
using System.Text;
using System.IO;
using System.Configuration;
using System.Xml.Serialization;
using Evvitor.PCCarer.Client.Framework.Object;

namespace Evvitor.PCCarer.Client.Framework.Nsp
{
    /// <summary>
    /// NSP interface routines implementation
    /// </summary>
    public sealed class NspEngine
    {
        /// <summary>
        /// Folder holding UserInfo.xml, shared by the cache reader and the cache writer.
        /// </summary>
        static string dir = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Lenovo\PCCarer";

        /// <summary>
        /// An empty URL is replaced by the NspServerUrl app setting, or by a built-in address when
        /// that setting is empty or absent. This must run before Connect in each session.
        /// </summary>
        private NspOperationResult SetServerURL(string serverURL)
        {
            try
            {
                if (string.IsNullOrEmpty(serverURL))
                {
                    serverURL = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["NspServerUrl"]) ? ConfigurationManager.AppSettings["NspServerUrl"] : "http://nsp.example/client/nsbmid.do";
                }
                return (NspOperationResult)NspWrapper.NSP_SetServerURL(serverURL);
            }
            catch (Exception ex)
            {
                throw new Exception("Nsp is not completely installed", ex);
            }
        }

        /// <summary>
        /// Empty arguments fall back to the same values both public methods pass anyway. Any
        /// exception, such as the library failing to load, is rethrown wrapped.
        /// </summary>
        private NspOperationResult Connect(string clientType, string clientVersion)
        {
            try
            {
                if (string.IsNullOrEmpty(clientType))
                {
                    clientType = "DMP";
                }
                if (string.IsNullOrEmpty(clientVersion))
                {
                    clientVersion = "1.0.0.0";
                }
                return (NspOperationResult)NspWrapper.NSP_Connect(clientType, clientVersion);
            }
            catch (Exception ex)
            {

                throw new Exception("Nsp is not completely installed", ex);
            }
        }

        private NspOperationResult Disconnect()
        {
            try
            {
                return (NspOperationResult)NspWrapper.NSP_Disconnect();
            }
            catch (Exception)
            {
                // Disconnect runs only in finally blocks, so a missing library is answered as a
                // result rather than thrown over the caller's own result.
                return NspOperationResult.NoNsp;
            }
        }

        /// <summary>
        /// The Login result steers RegisterUser: Success means an existing registration to update,
        /// and NotRegister means one to create.
        /// </summary>
        private NspOperationResult Login()
        {
            try
            {
                return (NspOperationResult)NspWrapper.NSP_Login2();
            }
            catch (Exception)
            {
                throw new Exception("Nsp is not completely installed");
            }
        }
        /// <summary>
        /// GetCachedUserInfo
        /// </summary>
        /// <param name="userDetail"></param>
        /// <returns></returns>
        private NspOperationResult GetCachedUserInfo(ref UserDetail userDetail)
        {
            // Returns Success and fills userDetail when the file's SN equals userDetail.Sn and the
            // record has a real name. Returns NotRegister when the SN matches but the name is
            // empty, and OperationFailure when the file is absent. A file for another serial, or
            // one that fails to deserialize, is deleted and also yields OperationFailure.
            if (!System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }
            string path = dir + @"\UserInfo.xml";
            if (System.IO.File.Exists(path))
            {
                try
                {
                    UserInfoObject userInfo = null;
                    XmlSerializer serializer = new XmlSerializer(typeof(UserInfoObject));

                    using (FileStream file = new FileStream(path, FileMode.Open))
                    {
                        userInfo = (UserInfoObject)serializer.Deserialize(file);
                        file.Close();
                    }
                    // A cached record with a name is returned only for the current serial.
                    if (userInfo.SN == userDetail.Sn && !string.IsNullOrEmpty(userInfo.RealName))
                    {
                        // This mapping mirrors saveUserInfo: Provence maps to Province, Street to
                        // Address and ProductName to PurchaseAdd. Renaming a field on one side
                        // means changing both methods.
                        userDetail.CustomerName = userInfo.RealName;
                        userDetail.Phone = userInfo.Telephone;
                        userDetail.MobilePhone = userInfo.MobilePhone;
                        userDetail.PurchaseDate = userInfo.BuyDate;
                        userDetail.Email = userInfo.Email;
                        userDetail.City = userInfo.City;
                        userDetail.County = userInfo.County;
                        userDetail.Gender = (Gender)userInfo.Gender;
                        userDetail.PurchaseAdd = userInfo.ProductName;
                        userDetail.Province = userInfo.Provence;
                        userDetail.Psn = userInfo.Psn;
                        userDetail.Address = userInfo.Street;
                        return NspOperationResult.Success;
                    }
                    else if (userInfo.SN == userDetail.Sn)
                    {
                        return NspOperationResult.NotRegister;
                    }
                    else
                    {
                        try
                        {
                            System.IO.File.Delete(path);
                        }
                        catch { }
                    }
                }
                catch
                {
                    try
                    {
                        System.IO.File.Delete(path);
                    }
                    catch { }
                }
            }
            return NspOperationResult.OperationFailure;
        }
        /// <summary>
        /// saveUserInfo
        /// </summary>
        /// <param name="userDetail"></param>
        /// <returns></returns>
        private bool saveUserInfo(UserDetail userDetail)
        {
            // The old cache is deleted before anything else, so a save that then fails leaves no
            // cache rather than a stale one.
            string path = dir + @"\UserInfo.xml";
            if (System.IO.File.Exists(path))
            {
                try
                {
                    System.IO.File.Delete(path);
                }
                catch { }
            }
            // The cache is keyed by serial. If the caller gives none, the device serial is
            // fetched, and an empty or failing lookup aborts the save with false.
            if (string.IsNullOrEmpty(userDetail.Sn))
            {
                try
                {
                    userDetail.Sn = DeviceID.GetPsn();
                    if (userDetail.Sn == "")
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }
            //save
            try
            {
                UserInfoObject userInfo = new UserInfoObject();
                userInfo.RealName = userDetail.CustomerName;
                userInfo.Telephone = userDetail.Phone;
                userInfo.MobilePhone = userDetail.MobilePhone;
                userInfo.BuyDate = userDetail.PurchaseDate;
                userInfo.Email = userDetail.Email;
                userInfo.City = userDetail.City;
                userInfo.County = userDetail.County;
                userInfo.Gender = (int)userDetail.Gender;
                userInfo.ProductName = userDetail.PurchaseAdd;
                userInfo.Provence = userDetail.Province;
                userInfo.Psn = userDetail.Psn;
                userInfo.Street = userDetail.Address;
                userInfo.SN = userDetail.Sn;
                XmlSerializer serializer = new XmlSerializer(typeof(UserInfoObject));

                using (FileStream file = new FileStream(path, FileMode.OpenOrCreate))
                {
                    serializer.Serialize(file, userInfo);
                    file.Close();
                }
                return true;
            }
            catch
            {
                // A partly written file is removed so that partial XML is not left behind as
                // cache. Both callers ignore the false result.
                try
                {
                    System.IO.File.Delete(path);
                }
                catch { }
                return false;
            }
        }
        /// <summary>
        /// GetIPInfo
        /// </summary>
        /// <param name="ipInfo"></param>
        /// <returns></returns>
        public NspOperationResult GetIPInfo(out IpInfo ipInfo)
        {
            // Only a throwing wrapper call raises an exception. A non-success code still returns
            // an IpInfo built from whatever the struct holds, so callers check the result before
            // reading ipInfo, as GetUserInfo does.
            IPINFO info = new IPINFO();

            NspOperationResult ret;
            try
            {
                ret = (NspOperationResult)NspWrapper.NSP_GetIPInfo(ref info);
            }
            catch (Exception)
            {
                throw new Exception("Nsp is not completely installed");
            }
            ipInfo = new IpInfo(info);
            return ret;
        }

        private static bool byteEqualZero(byte arg)
        {
            if (arg == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// GetUserInfo
        /// </summary>
        /// <param name="userDetail">userInfo</param>
        /// <returns></returns>
        public NspOperationResult GetUserInfo(out UserDetail userDetail)
        {
            // Returns NoSN without any native call when no serial is found, and Success when the
            // cache hits; otherwise it runs a server session. On that path the extended text call
            // is tried first. Only if it fails does the structured call run, adding location from
            // GetIPInfo when available and saving the cache. Any exception, including the wrapped
            // missing-library errors from SetServerURL, Connect or Login, becomes NoNsp.
            UserDetail userInfo = new UserDetail();
            //get sn
            try
            {

                userInfo.Sn = DeviceID.GetPsn();

                if (string.IsNullOrEmpty(userInfo.Sn))
                {
                    userDetail = userInfo;
                    return NspOperationResult.NoSN;
                }
                NspOperationResult ret = NspOperationResult.OperationFailure;
                //GetCachedUserInfo
                if (GetCachedUserInfo(ref userInfo) == NspOperationResult.Success)
                {
                    ret = NspOperationResult.Success;
                }
                else
                {
                    //设置服务器IP地址
                    ret = SetServerURL("");
                    userDetail = userInfo;
                    if (ret != NspOperationResult.Success)
                        return ret;

                    //连接服务器，告知类型和版本
                    ret = Connect("DMP", "1.0.0.0");
                    if (ret != NspOperationResult.Success)
                        return ret;
                    //Login 
                    ret = Login();
                    if (ret == NspOperationResult.Success)
                    {
                        //NSP_GetUserInfoEx
                        byte[] userInfoExArray = new byte[1024];
                        // The text call fills a 1024-byte buffer. If it throws, that is taken as a
                        // plain failure so the structured fallback still runs.
                        try
                        {
                            ret = (NspOperationResult)NspWrapper.NSP_GetUserInfoEx(userInfoExArray, userInfoExArray.Length);
                        }
                        catch
                        {
                            ret = NspOperationResult.OperationFailure;
                        }
                        if (ret == NspOperationResult.Success)
                        {
                            // The bytes are decoded with code page 936 and cut at the first NUL.
                            // If the buffer holds no NUL, IndexOf returns -1, Substring throws,
                            // and the outer catch reports NoNsp.
                            string retString = Encoding.GetEncoding(936).GetString(userInfoExArray);
                            // Unlike the structured fallback below, this path does not write the
                            // cache.
                            userInfo.FromString(retString.Substring(0, retString.IndexOf("\0")));
                            ret = NspOperationResult.Success;
                        }
                        else
                        {
                            //NSP_GetUserInfo
                            USERINFO_EX info = new USERINFO_EX();
                            int isDefaultInfo = 0;
                            // The default-info flag filled by the library is not read afterwards.
                            ret = (NspOperationResult)NspWrapper.NSP_GetUserInfo(ref info, ref isDefaultInfo);
                            if (ret == NspOperationResult.Success)
                            {
                                UserInfo user = new UserInfo(info);
                                userInfo.CustomerName = user.RealName;
                                userInfo.Phone = user.Telephone;
                                userInfo.MobilePhone = user.MobilePhone;
                                userInfo.PurchaseDate = user.BuyDate;
                                userInfo.Email = user.Email;
                                IpInfo ipInfo;
                                if (GetIPInfo(out ipInfo) == NspOperationResult.Success)
                                {
                                    userInfo.Province = ipInfo.Province;
                                    userInfo.City = ipInfo.City;
                                    userInfo.County = ipInfo.County;
                                }
                                // The save result is ignored, so a failed cache write still leaves
                                // the result as Success.
                                saveUserInfo(userInfo);
                                //success
                                ret = NspOperationResult.Success;
                            }
                            else
                            {
                                ret = NspOperationResult.OperationFailure;
                            }
                        }
                    }
                }

                return ret;
            }
            catch
            {
                return NspOperationResult.NoNsp;
            }
            finally
            {
                // Runs on every exit, including a cache hit where no session was opened, and hands
                // back userInfo as the out value whichever path returned.
                Disconnect();
                userDetail = userInfo;
            }
        }

        /// <summary>
        /// RegisterUser
        /// </summary>
        /// <param name="userDetail"></param>
        /// <returns></returns>
        public NspOperationResult RegisterUser(UserDetail userDetail)
        {
            // Opens a session and lets the Login result choose between an update (Success) and a
            // new registration (NotRegister); any other Connect or Login result leaves ret at
            // OperationFailure. Each branch first tries the text call with userDetail.ToString().
            // It then falls back to the structured call with the name, phones, email and purchase
            // date formatted yyyy-MM-dd. Only a successful outcome writes the local cache.
            try
            {
                NspOperationResult ret = NspOperationResult.OperationFailure;

                //set server 
                NspOperationResult status = SetServerURL("");
                // Returning here still runs the finally block, so Disconnect is called although
                // Connect never ran.
                if (status != NspOperationResult.Success)
                    return status;

                //connect
                status = Connect("DMP", "1.0.0.0");
                if (status == NspOperationResult.Success)
                {
                    //login 
                    status = Login();
                    //register
                    if (status == NspOperationResult.Success)
                    {
                        //Update
                        try
                        {
                            //NSP_CheckMIDStatus
                            SNSTATUS midStatus = new SNSTATUS();
                            // Neither the return code nor the filled status is used afterwards;
                            // only the call itself comes before the extended update.
                            NspWrapper.NSP_CheckMIDStatus(ref midStatus);
                            //NSP_UpdateUserInfoEx
                            ret = (NspOperationResult)NspWrapper.NSP_UpdateUserInfoEx(userDetail.ToString());
                        }
                        catch
                        {
                            ret = NspOperationResult.OperationFailure;
                        }

                        if (ret != NspOperationResult.Success)
                        {
                            //NSP_UpdateUserInfo
                            USERINFO_EX info = new USERINFO_EX();
                            info.RealName = userDetail.CustomerName;
                            info.Telephone = userDetail.Phone;
                            info.MobilePhone = userDetail.MobilePhone;
                            info.Email = userDetail.Email;
                            info.BuyDate = userDetail.PurchaseDate.ToString("yyyy-MM-dd");
                            ret = (NspOperationResult)NspWrapper.NSP_UpdateUserInfo(ref info);
                        }

                    }
                    else if (status == NspOperationResult.NotRegister)
                    {
                        //Register
                        try
                        {
                            SNSTATUS midStatus = new SNSTATUS();
                            NspWrapper.NSP_CheckMIDStatus(ref midStatus);
                            ret = (NspOperationResult)NspWrapper.NSP_RegisterUserEx(userDetail.ToString());
                        }
                        catch
                        {
                            ret = NspOperationResult.OperationFailure;
                        }
                        if (ret != NspOperationResult.Success)
                        {
                            //Register
                            USERINFO_EX info = new USERINFO_EX();
                            info.RealName = userDetail.CustomerName;
                            info.Telephone = userDetail.Phone;
                            info.MobilePhone = userDetail.MobilePhone;
                            info.Email = userDetail.Email;
                            info.BuyDate = userDetail.PurchaseDate.ToString("yyyy-MM-dd");
                            ret = (NspOperationResult)NspWrapper.NSP_RegisterUser2(ref info);
                        }
                    }
                }
                if (ret == NspOperationResult.Success)
                {
                    saveUserInfo(userDetail);
                }
                return ret;
            }
            catch (Exception)
            {
                // Unlike GetUserInfo, an exception here is reported as OperationFailure rather
                // than NoNsp.
                return NspOperationResult.OperationFailure;

            }
            finally
            {
                Disconnect();
            }
        }

    }
}
