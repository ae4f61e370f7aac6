/*
 * Gives each derived test its own temporary folder, named by a new GUID, and points MIDLIB_DEVICE
 * and NSP_STORE at files inside it. It also clears NSP_IPINFO, so a test sees an IP answer only
 * when it sets one. xUnit runs the constructor before each test and Dispose after it, so the
 * library's files are removed on both sides of the test.
 */
using System;
using System.IO;
using System.Reflection;
using Evvitor.PCCarer.Client.Framework.Nsp;
using Xunit;

// The tests share the stand-ins' environment variables and the library's files under /usr/share.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Evvitor.PCCarer.Client.Framework.Nsp.Tests
{
    /// <summary>
    /// Points the Midlib and Nsp stand-ins at files of the test's own, and removes what the
    /// library writes under /usr/share before and after each test.
    /// </summary>
    public abstract class StubTest : IDisposable
    {
        protected readonly string DevicePath;
        protected readonly string StorePath;
        /// <summary>
        /// The engine's private static dir field is read through reflection so the tests use the
        /// engine's own cache folder. If that field is renamed, this initializer throws and every
        /// derived test fails.
        /// </summary>
        protected static readonly string UserInfoCachePath = (string)typeof(NspEngine)
            .GetField("dir", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) + @"\UserInfo.xml";
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        protected StubTest()
        {
            Directory.CreateDirectory(folder);
            DevicePath = Path.Combine(folder, "device.txt");
            StorePath = Path.Combine(folder, "store.txt");
            Environment.SetEnvironmentVariable("MIDLIB_DEVICE", DevicePath);
            Environment.SetEnvironmentVariable("NSP_STORE", StorePath);
            // Setting the variable to null removes it from the process environment.
            Environment.SetEnvironmentVariable("NSP_IPINFO", null);
            RemoveLibraryFiles();
        }

        protected void WriteDevice(params string[] lines)
        {
            // Each call replaces the whole device file with the given lines.
            File.WriteAllLines(DevicePath, lines);
        }

        public void Dispose()
        {
            RemoveLibraryFiles();
            Directory.Delete(folder, true);
        }

        static void RemoveLibraryFiles()
        {
            // The flags are deleted first so the Cache folder can be empty by the time the folders
            // are checked.
            DeviceID.DeleteAutoFlags();
            File.Delete(DeviceID.SnCachePath);
            File.Delete(UserInfoCachePath);
            string snFolder = Path.GetDirectoryName(DeviceID.SnCachePath);
            // The folders are checked innermost first, Cache before its parent, because each can
            // be deleted only once it is empty. Any folder that still holds other entries is left
            // in place.
            foreach (string dir in new[] { snFolder + @"\Cache", snFolder, Path.GetDirectoryName(UserInfoCachePath), Path.GetDirectoryName(snFolder) })
            {
                if (Directory.Exists(dir) && Directory.GetFileSystemEntries(dir).Length == 0)
                {
                    Directory.Delete(dir);
                }
            }
        }
    }
}
