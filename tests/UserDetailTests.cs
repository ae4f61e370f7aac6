/*
 * Checks UserDetail's text form on its own, with no device or store, so this class does not derive
 * from StubTest. The first test covers the round trip and the effect of a null input, and the
 * second covers the gender value.
 */
using System;
using Evvitor.PCCarer.Client.Framework.Nsp;
using Xunit;

namespace Evvitor.PCCarer.Client.Framework.Nsp.Tests
{
    public class UserDetailTests
    {
        [Fact]
        public void TextFormRoundTripsAndNullLeavesFields()
        {
            UserDetail sent = new UserDetail();
            sent.CustomerName = "Zhang San";
            sent.Phone = "010-12345678";
            sent.MobilePhone = "13800000000";
            sent.PurchaseDate = new DateTime(2008, 3, 5);
            sent.Address = "1 Main Street";
            sent.County = "Haidian";
            sent.Email = "zs@example.com";

            UserDetail back = new UserDetail();
            // Every field set above goes through ToString and back through FromString into a fresh
            // record.
            back.FromString(sent.ToString());
            Assert.Equal("Zhang San", back.CustomerName);
            Assert.Equal("010-12345678", back.Phone);
            Assert.Equal("13800000000", back.MobilePhone);
            Assert.Equal(new DateTime(2008, 3, 5), back.PurchaseDate);
            Assert.Equal("1 Main Street", back.Address);
            Assert.Equal("Haidian", back.County);
            Assert.Equal("zs@example.com", back.Email);

            // FromString with null changes nothing, so the fields filled by the earlier parse keep
            // their values.
            back.FromString(null);
            Assert.Equal("Zhang San", back.CustomerName);
            Assert.Equal("1 Main Street", back.Address);
        }

        [Fact]
        public void FemaleReadsBackAsFemale()
        {
            UserDetail sent = new UserDetail();
            sent.Gender = Gender.Female;
            // Female is checked through the property first, so a failure here points to the
            // property rather than to the text form.
            Assert.Equal(Gender.Female, sent.Gender);

            UserDetail back = new UserDetail();
            // The same value must survive the text round trip as well.
            back.FromString(sent.ToString());
            Assert.Equal(Gender.Female, back.Gender);
        }
    }
}
