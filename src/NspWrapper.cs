/*
 * Declares the entry points of the native Nsp.dll used by NspEngine. Most of them return an int
 * status, which NspEngine casts to NspOperationResult. With no CharSet given, string arguments are
 * marshalled as ANSI. NspEngine calls them in the order NSP_SetServerURL, NSP_Connect, NSP_Login2,
 * then the data calls, and finally NSP_Disconnect.
 */
using System.Runtime.InteropServices;

namespace Evvitor.PCCarer.Client.Framework.Nsp
{
	/// <summary>
	/// Summary description for NspWrapper.
	/// </summary>
	abstract class NspWrapper
	{
		[DllImport("Nsp.dll")]
		public extern static int NSP_SetServerURL(
			string serverURL
			);

		[DllImport("Nsp.dll")]
		public extern static int NSP_Connect(
			string clientType,
			string clientVersion
			);

		[DllImport("Nsp.dll")]
		public extern static int NSP_Login2();

		[DllImport("Nsp.dll")]
		public extern static int NSP_RegisterWizard();

		[DllImport("Nsp.dll")]
		public extern static int NSP_UpdateUserInfoWizard();

		[DllImport("Nsp.dll")]
		public extern static int NSP_GetUserInfo(
			ref USERINFO_EX UserInfoEx,
			ref int nIsDefaultInfo
			);

		[DllImport("Nsp.dll")]
		public extern static int NSP_Disconnect();

		[DllImport("Nsp.dll")]
		public extern static int NSP_GetIPInfo(
			ref IPINFO ipInfo
			);

		[DllImport("Nsp.dll")]
		public extern static int NSP_UpdateUserInfo(
			ref USERINFO_EX uiex
			);

		[DllImport("Nsp.dll")]
		public extern static int NSP_RegisterUser2(
			ref USERINFO_EX uiex
			);

        [DllImport("Nsp.dll")]
        public extern static int NSP_RegisterUser(
            string sn,
            ref USERINFO_EX uiex
            );

        [DllImport("Nsp.dll")]
        public extern static int NSP_RegisterUserEx(
            string userInfo
            );

        [DllImport("Nsp.dll")]
        public extern static int NSP_UpdateUserInfoEx(
            string userInfo
            );

		[DllImport("Nsp.dll")]
		public extern static string NSP_GetLastError();

        /// <summary>
        /// The caller supplies the buffer and its length; NspEngine passes 1024 bytes and reads the
        /// text up to the first NUL.
        /// </summary>
        [DllImport("Nsp.dll")]
        public extern static int NSP_GetUserInfoEx(
            byte[] userdetail,
            int bufferlength
            );

        /// <summary>
        /// NspEngine calls this just before the extended register and update calls.
        /// </summary>
        [DllImport("Nsp.dll")]
        public extern static int NSP_CheckMIDStatus(
            ref SNSTATUS status
            );
	}
}
