/*
 * Reads and writes machine identity through the native Midlib wrapper. The serial (PSN) falls back
 * to a one-line text file under the common application data folder, which SetCachePsn rewrites,
 * while SetPSN pushes a new serial into the library. The remaining getters return the library's
 * string when it reports 1 and null otherwise. Flag strings are kept as separate one-line files in
 * a cache folder, one file per SetAutoFlag call, and are read back and deleted as a group.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Evvitor.PCCarer.Client.Framework.Nsp
{
	public abstract class DeviceID
	{
		/// <summary>
		/// Relative to the common application data folder; this is the file GetPsn falls back to
		/// and SetCachePsn replaces.
		/// </summary>
		private const string snCachePath = @"\Lenovo\Sn\Sn.txt";
		/// <summary>
		/// Format string whose {0} SetAutoFlag fills with a new GUID; GetAutoFlags and
		/// DeleteAutoFlags use only its folder part.
		/// </summary>
		private const string startCachePath = @"\Lenovo\Sn\Cache\{0}.txt";
		public static string SnCachePath
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + snCachePath;              
			}
		}

		/// <summary>
		/// StartCachePath
		/// </summary>
		private static string StartCachePath
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + startCachePath;
			}
		}

		/// <summary>
		/// Tries three sources in order and returns the first usable serial, trimmed: the library's
		/// answer when it reports 1, then any text the library left in the buffer if it looks like
		/// a serial, then the first line of the cache file. Returns string.Empty when none applies,
		/// and NspEngine treats that as no serial.
		/// </summary>
		public static string GetPsn()
		{
			try
			{
				STRINGPARAM stringparam = new STRINGPARAM();
				int openResult = MidlibWrapper.MID_GetPSN(ref stringparam);
				if (openResult == 1)
				{
					return stringparam.StringParam.Trim();
				}
                // Accepts two ASCII letters followed by any number of digits: "AB1234" and "AB"
                // pass, while "A1234" and "AB12C" do not.
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("^[a-zA-Z]{2}\\d*$");
                if (!string.IsNullOrEmpty(stringparam.StringParam.Trim()) && reg.IsMatch(stringparam.StringParam.Trim()))
                {
                    return stringparam.StringParam.Trim();
                }

                if (System.IO.File.Exists(SnCachePath))
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(SnCachePath, Encoding.Default))
                    {
                        string sn = sr.ReadLine().Trim();
                        if (!string.IsNullOrEmpty(sn))
                        {
                            return sn;
                        }
                    }
                }
                return string.Empty;
			}
			catch (Exception ex)
			{
				// Any failure above, whether the native library cannot load or the cache file
				// cannot be read, surfaces as this one exception, with the cause kept as
				// InnerException.
				throw new Exception("Midlib is not compeletly installed", ex);
			}
		}

		/// <summary>
		/// Writes the source marker to the registry first and calls the library only if that key
		/// exists and was written. If the key is absent, OpenSubKey returns null and the result is
		/// false. The result is also false when the library returns false or anything throws.
		/// </summary>
		public static bool SetPSN(string psn)
		{
			bool success = true;
			try
			{
                Microsoft.Win32.RegistryKey evritraKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra", true); 
                if (evritraKey != null)
                {
                    evritraKey.SetValue("PSNFrom", 1, Microsoft.Win32.RegistryValueKind.DWord);
                    evritraKey.Close();
                }
                else
                {
                    success = false;
                }
                if (success)
                {
                    STRINGPARAM stringparam = new STRINGPARAM();
                    stringparam.StringParam = psn;
                    success = MidlibWrapper.MID_SetPSN(ref stringparam);

                }
               
			}
			catch
			{
				success = false;
			}
			return success;
		}

        /// <summary>
        /// Replaces the file GetPsn falls back to with the given serial as a single line, creating
        /// the folder if needed, and returns false on any I/O error.
        /// </summary>
        public static bool SetCachePsn(string psn)
        {
            bool result = true;
            try
            {

                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(SnCachePath)))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(SnCachePath));
                }

                if (System.IO.File.Exists(SnCachePath))
                {
                    System.IO.File.Delete(SnCachePath);
                }

                using (System.IO.FileStream file = new System.IO.FileStream(SnCachePath, System.IO.FileMode.Create))
                {
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(file))
                    {
                        sw.WriteLine(psn);
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

		/// <summary>
		/// 设置自动开机标志
		/// </summary>
		/// <param name="startExt"></param>
		public static void SetAutoFlag(string startExt)
		{
			try
			{
				// A fresh GUID per call gives each flag its own file, so repeated calls add flags
				// rather than overwrite them; any error is swallowed and that flag is not stored.
				string fileNewName = string.Format(StartCachePath, Guid.NewGuid());
	
				if (!System.IO.File.Exists(fileNewName))
				{
					if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(fileNewName)))
					{
						System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileNewName));
					}
					using (System.IO.FileStream file = new System.IO.FileStream(fileNewName, System.IO.FileMode.Create))
					{
						using (System.IO.StreamWriter sw = new System.IO.StreamWriter(file))
						{
							sw.WriteLine(startExt);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Get Flags
		/// </summary>
		/// <returns></returns>
		public static string[] GetAutoFlags()
		{
			// Collects the first line of every file in the flag folder and skips empty ones. A
			// missing folder or a read error ends the scan, and the method returns what was
			// gathered so far, possibly an empty array.
			List<string> flags = new List<string>();
			try
			{
				string[] files = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(StartCachePath));
				foreach (string fileName in files)
				{
					if (System.IO.File.Exists(fileName))
					{
						using (System.IO.FileStream file = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
						{
							using (System.IO.StreamReader sr = new System.IO.StreamReader(file))
							{
								string startExt = sr.ReadLine();
								if (!string.IsNullOrEmpty(startExt))
								{
									flags.Add(startExt);
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return flags.ToArray();
		}

		/// <summary>
		/// 删除开机标志
		/// </summary>
		/// <returns></returns>
		public static bool DeleteAutoFlags()
		{
			bool success = true;
			try
			{
				// Deletes every file in the flag folder. A missing folder makes GetFiles throw, so
				// the result is then false.
				string[] files = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(StartCachePath));
				foreach (string fileName in files)
				{
					if (System.IO.File.Exists(fileName))
					{
						System.IO.File.Delete(fileName);
					}
				}
			}
			catch (Exception)
			{
				success = false;
			}
			return success;
		}

		/// <summary>
		/// Returns the library's string on 1, null on any other code, and wraps any exception.
		/// GetPCName, GetProductVersion and GetPNList below follow the same pattern; unlike GetPsn,
		/// none of them trims or falls back to a cache.
		/// </summary>
		public static string GetUUID()
		{
			try
			{
				STRINGPARAM stringparam = new STRINGPARAM();
				int openResult = MidlibWrapper.MID_GetUUID(ref stringparam);
				if (openResult == 1)
				{
					return stringparam.StringParam;
				}
				else
				{
					return null;
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Midlib is not compeletly installed", ex);
			}
		}

		public static string GetPCName()
		{
			try
			{
				STRINGPARAM stringparam = new STRINGPARAM();
				int openResult = MidlibWrapper.MID_GetPCName(ref stringparam);
				if (openResult == 1)
				{
					return stringparam.StringParam;
				}
				else
				{
					return null;
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Midlib is not compeletly installed", ex);
			}
		}

		public static string GetProductVersion()
		{
			try
			{
				STRINGPARAM stringparam = new STRINGPARAM();
				int openResult = MidlibWrapper.MID_GetProductVersion(ref stringparam);
				if (openResult == 1)
				{
					return stringparam.StringParam;
				}
				else
				{
					return null;
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Midlib is not compeletly installed", ex);
			}
		}

		public static string GetPNList()
		{
			try
			{
				STRINGPARAM stringparam = new STRINGPARAM();
				int openResult = MidlibWrapper.MID_GetPNList(ref stringparam);
				if (openResult == 1)
				{
					return stringparam.StringParam;
				}
				else
				{
					return null;
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Midlib is not compeletly installed", ex);
			}
		}
	}
}
