using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Evvitor.PCCarer.Client.Framework.Nsp
{
    /// <summary>
    /// MachineInfo
    /// </summary>
    public abstract class MachineInfo
    {

        /// <summary>
        /// GetMachineInfo
        /// </summary>
        /// <param name="psn">PSN</param>
        /// <returns></returns>
        public static string GetMachineInfo(string psn)
        {
            // The psn argument is ignored; the serial is always read again through
            // DeviceID.GetPsn.
            string url = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["MachineInfoUrl"]) ? ConfigurationManager.AppSettings["MachineInfoUrl"] : "http://172.16.134.119/SoftwareGuard1/WebPort/Servlet/Servlet_GetType.aspx";
            try
            {
                url += "?sn=" + DeviceID.GetPsn();
            }
            catch (Exception err)
            {
                // Returns the inner exception text, which is empty when the failure had no inner
                // exception.
                return "error:" + err.InnerException;
            }

            WebRequest request = WebRequest.Create(url);

            request.Credentials = CredentialCache.DefaultCredentials;

            // Network and HTTP errors are not caught here and propagate to the caller.
            String resString;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream resStream = response.GetResponseStream())
            // The response body is decoded as GB2312.
            using (StreamReader resStreamReader = new StreamReader(resStream, Encoding.GetEncoding("GB2312")))
            {
                resString = resStreamReader.ReadToEnd();
            }
            return MachineInfoParse.GetInstance().Parse(resString);
        }
    }

    abstract class MachineInfoParse
    {
        public abstract string Parse(string input);

        public static MachineInfoParse GetInstance()
        {
            return new DefaultMachineInfoParse();
        }
    }


    class DefaultMachineInfoParse : MachineInfoParse
    {
        /// <summary>
        /// Scans two-character windows for a digit followed by a letter and keeps text through that
        /// letter. For "15ABC" the match is at i=1, i becomes 2, and Remove(3) returns "15A". Input
        /// with no such pair is returned whole.
        /// </summary>
        public override string Parse(string input)
        {
            bool searching = true;
            int i = 0;
            while (searching && i < input.Length - 1)
            {
                string pair = input.Substring(i, 2);
                if (Regex.IsMatch(pair, @"^[0-9]+[a-zA-Z]"))
                {
                    searching = false;
                }
                i++;
            }
            if (searching)
                return input;
            return input.Remove(i + 1);
        }
    }
}
