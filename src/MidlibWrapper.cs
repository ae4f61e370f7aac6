/*
 * Declares the native Midlib.dll identity calls used by DeviceID. The string getters fill a
 * STRINGPARAM passed by ref and return an int, which DeviceID treats as success only when it is 1.
 */
using System.Runtime.InteropServices;

namespace Evvitor.PCCarer.Client.Framework.Nsp
{
	abstract class MidlibWrapper
	{
		[DllImport("Midlib.dll")]
		public extern static int MID_GetPSN(ref STRINGPARAM StringParam);

		[DllImport("Midlib.dll")]
		public extern static int MID_GetUUID(ref STRINGPARAM StringParam);

		[DllImport("Midlib.dll")]
		public extern static int MID_GetMID(ref STRINGPARAM sType, ref STRINGPARAM StringParam);
		
		/// <summary>
		/// The managed name differs from the exported name, which is MID_HWID.
		/// </summary>
		[DllImport("Midlib.dll", EntryPoint = "MID_HWID")]
		public extern static int MID_GetHWID(ref int hHWType, ref STRINGPARAM StringParam);

		[DllImport("Midlib.dll")]
		public extern static int MID_GetPCName(ref STRINGPARAM StringParam);

		[DllImport("midlib.dll")]
		public extern static int MID_GetProductVersion(ref STRINGPARAM StringParam);

		[DllImport("midlib.dll")]
		public extern static int MID_GetPNList(ref STRINGPARAM StringParam);

		[DllImport("midlib.dll")]
        public extern static bool MID_SetPSN(ref STRINGPARAM psn);
    }
}
