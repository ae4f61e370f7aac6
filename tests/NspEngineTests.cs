/*
 * Checks NspEngine's IP lookup, registration and user-info reads. What the calls see is set by
 * StubTest's environment: NSP_IPINFO holds the IP answer, the store file holds the registered
 * record as UserDetail text, and UserInfoCachePath is the engine's XML cache. By deleting the
 * store or the cache between calls, a test shows which source a record was read from. One test
 * runs the engine in its own AppDomain without libNsp.so to check the result codes in that case.
 */
using System;
using System.IO;
using Evvitor.PCCarer.Client.Framework.Nsp;
using Xunit;

namespace Evvitor.PCCarer.Client.Framework.Nsp.Tests
{
    public class NspEngineTests : StubTest
    {
        /// <summary>
        /// xUnit makes a new test class instance for each test, so no test shares this engine with
        /// another.
        /// </summary>
        readonly NspEngine engine = new NspEngine();

        /// <summary>
        /// Builds an owner record in which only the name varies; AssertOwner checks every field it
        /// sets.
        /// </summary>
        static UserDetail Owner(string name)
        {
            UserDetail user = new UserDetail();
            user.CustomerName = name;
            user.Phone = "010-12345678";
            user.Email = "owner@example.com";
            user.County = "海淀";
            user.Gender = Gender.Female;
            user.PurchaseDate = new DateTime(2008, 3, 5);
            return user;
        }

        static void AssertOwner(string name, UserDetail user)
        {
            Assert.Equal(name, user.CustomerName);
            Assert.Equal("010-12345678", user.Phone);
            Assert.Equal("owner@example.com", user.Email);
            Assert.Equal("海淀", user.County);
            Assert.Equal(Gender.Female, user.Gender);
            Assert.Equal(new DateTime(2008, 3, 5), user.PurchaseDate);
        }

        [Fact]
        public void IpInfoComesFromTheServer()
        {
            IpInfo ipInfo;
            // StubTest has cleared NSP_IPINFO, so the lookup fails with ServerFailure.
            Assert.Equal(NspOperationResult.ServerFailure, engine.GetIPInfo(out ipInfo));

            // The value is split on '|' into province, city and county, in that order.
            Environment.SetEnvironmentVariable("NSP_IPINFO", "北京|北京|海淀");
            Assert.Equal(NspOperationResult.Success, engine.GetIPInfo(out ipInfo));
            Assert.Equal("北京", ipInfo.Province);
            Assert.Equal("北京", ipInfo.City);
            Assert.Equal("海淀", ipInfo.County);
        }

        [Fact]
        public void RegisterThenUpdate()
        {
            WriteDevice("PSN=AB1234");
            Assert.Equal(NspOperationResult.Success, engine.RegisterUser(Owner("张三")));
            // Registering a second time for the same serial also succeeds and replaces the stored
            // record. The store then holds one line of UserDetail text, which is read back below.
            Assert.Equal(NspOperationResult.Success, engine.RegisterUser(Owner("李四")));

            UserDetail stored = new UserDetail();
            stored.FromString(File.ReadAllText(StorePath).Trim());
            AssertOwner("李四", stored);
        }

        [Fact]
        public void RegisterNeedsACustomerName()
        {
            WriteDevice("PSN=AB1234");
            // A record with no customer name fails with InvalidParameters, and no store file is
            // written.
            Assert.Equal(NspOperationResult.InvalidParameters, engine.RegisterUser(new UserDetail()));
            Assert.False(File.Exists(StorePath));
        }

        [Fact]
        public void WithoutTheNspLibraryTheResultsStillComeBack()
        {
            WriteDevice("PSN=AB1234");
            // A copy of the output folder without libNsp.so, run in a domain of its own, where
            // Mono looks for the library beside the copied assemblies.
            string bare = Path.Combine(Path.GetDirectoryName(DevicePath), "no-nsp");
            Directory.CreateDirectory(bare);
            // Every file in the test assembly's folder is copied except libNsp.so.
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(typeof(NspEngineTests).Assembly.Location)))
            {
                if (Path.GetFileName(file) != "libNsp.so")
                {
                    File.Copy(file, Path.Combine(bare, Path.GetFileName(file)));
                }
            }
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = bare;
            AppDomain domain = AppDomain.CreateDomain("no-nsp", null, setup);
            // DoCallBack runs the static method inside the new domain, which hands its two results
            // back through SetData for GetData to read here.
            domain.DoCallBack(GetUserInfoAndRegister);
            // The two calls fail in different ways: GetUserInfo returns NoSp's code NoNsp, while
            // RegisterUser returns OperationFailure.
            Assert.Equal(NspOperationResult.NoNsp, domain.GetData("userinfo"));
            Assert.Equal(NspOperationResult.OperationFailure, domain.GetData("register"));
            AppDomain.Unload(domain);
        }

        static void GetUserInfoAndRegister()
        {
            UserDetail user;
            AppDomain.CurrentDomain.SetData("userinfo", new NspEngine().GetUserInfo(out user));
            AppDomain.CurrentDomain.SetData("register", new NspEngine().RegisterUser(Owner("张三")));
        }

        [Fact]
        public void UserInfoNeedsASerial()
        {
            UserDetail user;
            // No device file has been written, so no serial is found and GetUserInfo returns NoSN.
            Assert.Equal(NspOperationResult.NoSN, engine.GetUserInfo(out user));
        }

        [Fact]
        public void UserInfoComesFromTheServerThenFromTheCache()
        {
            WriteDevice("PSN=AB1234");
            engine.RegisterUser(Owner("张三"));
            // With the XML cache deleted, the record can only come from the store.
            File.Delete(UserInfoCachePath);
            UserDetail user;
            Assert.Equal(NspOperationResult.Success, engine.GetUserInfo(out user));
            AssertOwner("张三", user);

            engine.RegisterUser(Owner("张三"));
            // With the store deleted after registering again, the same record must now come from
            // the cache.
            File.Delete(StorePath);
            Assert.Equal(NspOperationResult.Success, engine.GetUserInfo(out user));
            AssertOwner("张三", user);
        }

        [Fact]
        public void RecordTooLongForTheBufferIsReadAsStructAndCached()
        {
            WriteDevice("PSN=AB1234");
            Environment.SetEnvironmentVariable("NSP_IPINFO", "北京|北京|海淀");
            // The 1100-character address makes the stored line too long for the buffer, as the
            // test name puts it. The line has no province or county, so those two values are
            // expected to come from NSP_IPINFO.
            File.WriteAllText(StorePath, "customername=王五&email=w@example.com&purchasedate=2009-04-06&address=" + new string('x', 1100) + "\n");
            UserDetail user;
            Assert.Equal(NspOperationResult.Success, engine.GetUserInfo(out user));
            Assert.Equal("王五", user.CustomerName);
            Assert.Equal("w@example.com", user.Email);
            Assert.Equal(new DateTime(2009, 4, 6), user.PurchaseDate);
            Assert.Equal("北京", user.Province);
            Assert.Equal("海淀", user.County);

            // With the store gone, the same values, including the county taken from the IP answer,
            // come back from the cache written by the previous call.
            File.Delete(StorePath);
            Assert.Equal(NspOperationResult.Success, engine.GetUserInfo(out user));
            Assert.Equal("王五", user.CustomerName);
            Assert.Equal("海淀", user.County);
        }
    }
}
