/*
 * Checks DeviceID against device files written through StubTest: the serial and its cache, the
 * start flags, and the identity values. Each test starts with a new device file and with the
 * library's cache files removed. A test can therefore rewrite the device between calls to show
 * which source a value came from. The registry test creates keys under HKEY_LOCAL_MACHINE and
 * removes them itself.
 */
using System;
using System.IO;
using Evvitor.PCCarer.Client.Framework.Nsp;
using Microsoft.Win32;
using Xunit;

namespace Evvitor.PCCarer.Client.Framework.Nsp.Tests
{
    public class DeviceIDTests : StubTest
    {
        [Fact]
        public void SerialComesFromTheDeviceThenFromTheCache()
        {
            // While the device has a PSN line, GetPsn returns that value directly.
            WriteDevice("PSN=AB1234");
            Assert.Equal("AB1234", DeviceID.GetPsn());

            // Without a PSN line, and with no cache written yet in this test, the serial is empty.
            // After SetCachePsn the cached value is returned instead.
            WriteDevice("UUID=0F1E2D3C");
            Assert.Equal(string.Empty, DeviceID.GetPsn());
            Assert.True(DeviceID.SetCachePsn("CD5678"));
            Assert.Equal("CD5678", DeviceID.GetPsn());
        }

        [Fact]
        public void SetCachePsnReplacesTheCache()
        {
            Assert.True(DeviceID.SetCachePsn("AB1111"));
            Assert.True(DeviceID.SetCachePsn("CD2222"));
            // The cache holds a single line after two writes, so each SetCachePsn overwrites the
            // file rather than appending to it.
            Assert.Equal(new[] { "CD2222" }, File.ReadAllLines(DeviceID.SnCachePath));
        }

        [Fact]
        public void SetPsnNeedsTheInstallersRegistryKey()
        {
            WriteDevice("UUID=0F1E2D3C");
            // Without the SOFTWARE\Evritra key, SetPSN returns false and the serial stays unset.
            Assert.False(DeviceID.SetPSN("AB1234"));
            Assert.Equal(string.Empty, DeviceID.GetPsn());

            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Evritra").Close();
            try
            {
                // With the key present, the new serial reads back, the device's UUID is unchanged,
                // and the key gains a PSNFrom value of 1.
                Assert.True(DeviceID.SetPSN("AB1234"));
                Assert.Equal("AB1234", DeviceID.GetPsn());
                Assert.Equal("0F1E2D3C", DeviceID.GetUUID());
                Assert.Equal(1, Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra").GetValue("PSNFrom"));
            }
            finally
            {
                // The test's key is always removed, and SOFTWARE is deleted too, but only when
                // nothing is left in it.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Evritra", false);
                RegistryKey software = Registry.LocalMachine.OpenSubKey("SOFTWARE");
                if (software.SubKeyCount == 0 && software.ValueCount == 0)
                {
                    Registry.LocalMachine.DeleteSubKey("SOFTWARE", false);
                }
            }
        }

        [Fact]
        public void StartFlagsAreSetReadAndDeleted()
        {
            DeviceID.SetAutoFlag("first");
            DeviceID.SetAutoFlag("second");
            string[] flags = DeviceID.GetAutoFlags();
            // GetAutoFlags returns the flags in no fixed order, so they are sorted before the
            // comparison.
            Array.Sort(flags);
            Assert.Equal(new[] { "first", "second" }, flags);

            // A flag file that someone else holds open, sharing it for reading only, is still read.
            string cache = Path.GetDirectoryName(DeviceID.SnCachePath) + @"\Cache";
            // The flag files are taken to be the files in the Cache folder beside the serial
            // cache, and the first one listed is the one held open.
            using (new FileStream(Directory.GetFiles(cache)[0], FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.Equal(2, DeviceID.GetAutoFlags().Length);
            }

            Assert.True(DeviceID.DeleteAutoFlags());
            Assert.Empty(DeviceID.GetAutoFlags());
        }

        [Fact]
        public void IdentityComesFromTheDeviceAndIsNullWithoutIt()
        {
            WriteDevice("UUID=0F1E2D3C", "PCNAME=DESKTOP-01", "PRODUCTVERSION=Model 20AN", "PNLIST=20ANCTO1WW");
            Assert.Equal("0F1E2D3C", DeviceID.GetUUID());
            Assert.Equal("DESKTOP-01", DeviceID.GetPCName());
            Assert.Equal("Model 20AN", DeviceID.GetProductVersion());
            Assert.Equal("20ANCTO1WW", DeviceID.GetPNList());

            // With no UUID line in the device, GetUUID returns null, while GetPsn returns an empty
            // string when its line is missing.
            WriteDevice("PSN=AB1234");
            Assert.Null(DeviceID.GetUUID());
        }
    }
}
