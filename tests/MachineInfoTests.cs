/*
 * Checks MachineInfo.GetMachineInfo for four cases: a serial whose type is cut out, one with no
 * type, one the server does not know, and an empty serial that cannot be read. Each test writes
 * the device file first, so the serial passed in matches the device's own.
 */
using System.IO;
using System.Net;
using Evvitor.PCCarer.Client.Framework.Nsp;
using Xunit;

namespace Evvitor.PCCarer.Client.Framework.Nsp.Tests
{
    public class MachineInfoTests : StubTest
    {
        [Fact]
        public void TypeOfTheSerialIsCutByTheParser()
        {
            WriteDevice("PSN=AB1234");
            Assert.Equal("20A", MachineInfo.GetMachineInfo("AB1234"));

            WriteDevice("PSN=EF9012");
            // NOTYPE comes back as ordinary result text, not as an error.
            Assert.Equal("NOTYPE", MachineInfo.GetMachineInfo("EF9012"));
        }

        [Fact]
        public void UnknownSerialEndsInTheServersNotFound()
        {
            WriteDevice("PSN=ZZ0000");
            // A not-found reply is not caught, so the WebException reaches the caller with the
            // HTTP response still attached.
            WebException ex = Assert.Throws<WebException>(() => MachineInfo.GetMachineInfo("ZZ0000"));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)ex.Response).StatusCode);
        }

        [Fact]
        public void UnreadableSerialGivesError()
        {
            WriteDevice("UUID=0F1E2D3C");
            // The device has no serial, and the cache file is emptied after SetCachePsn creates
            // it. The call therefore has no serial to use and returns text starting with "error:"
            // instead of throwing.
            DeviceID.SetCachePsn(string.Empty);
            File.WriteAllText(DeviceID.SnCachePath, string.Empty);
            Assert.StartsWith("error:", MachineInfo.GetMachineInfo(string.Empty));
        }
    }
}
