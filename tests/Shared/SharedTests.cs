/*
 * Checks the shared types: Card name splitting, copying, identity comparison and expiry;
 * CardHelper's number encryption and masking; serial port settings with their property grid
 * metadata; EnumUtil's description lookups; and the Log singleton's listeners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using SELVARIA.Shared;
using SELVARIA.Shared.Utils;
using Xunit;

namespace SELVARIA.Tests.Shared
{
    public class SharedTests
    {
        [Fact]
        public void Card_NamesCopyCompareAndExpiry()
        {
            // A full name is read as last, then first, and everything left over is the middle
            // name.
            var fromFull = new Card { FullName = "SAMPLE JANE QUINN ANN" };
            Assert.Equal("SAMPLE", fromFull.LastName);
            Assert.Equal("JANE", fromFull.FirstName);
            Assert.Equal("QUINN ANN", fromFull.MiddleName);
            // When FullName is built from parts, the last name comes first and the middle name is
            // kept as given.
            Assert.Equal("SAMPLE JANE Q", new Card { FirstName = "JANE", LastName = "SAMPLE", MiddleName = "Q" }.FullName);

            var copy = new Card();
            // Copy fills the name parts from FullName and also carries over comments and the
            // membership expiry.
            Card.Copy(new Card { Number = "N1", JurisdictionCode = "TX", FullName = "SAMPLE JANE", Comments = "hi", MembershipExpirationDate = DateTime.Today }, copy);
            Assert.Equal("JANE", copy.FirstName);
            Assert.Equal("hi", copy.Comments);
            Assert.Equal(DateTime.Today, copy.MembershipExpirationDate);

            // CompareUID matches on number and jurisdiction together, and two nulls are not a
            // match.
            Assert.True(Card.CompareUID(new Card { Number = "N1", JurisdictionCode = "TX" }, copy));
            Assert.False(Card.CompareUID(new Card { Number = "N1", JurisdictionCode = "OK" }, copy));
            Assert.False(Card.CompareUID(null, null));

            Assert.True(new Card { ExpirationDate = DateTime.Now.AddDays(-1) }.IsExpired());
            Assert.False(new Card { ExpirationDate = DateTime.Now.AddDays(1) }.IsExpired());
            // A card with no expiry date set does not count as expired, and the same holds for
            // membership.
            Assert.False(new Card().IsExpired());
            Assert.True(new Card { MembershipExpirationDate = DateTime.Now.AddDays(-1) }.IsMembershipExpired());
            Assert.False(new Card().IsMembershipExpired());

            // The equality comparer uses number and IIN, so Distinct folds two cards with the same
            // number and no IIN into one.
            var comparer = new CardEqualityComparer();
            Assert.True(comparer.Equals(new Card { Number = "N1", IIN = "636015" }, new Card { Number = "N1", IIN = "636015" }));
            Assert.False(comparer.Equals(new Card { Number = "N1", IIN = "636015" }, new Card { Number = "N1", IIN = "636014" }));
            Assert.False(comparer.Equals(new Card(), null));
            Assert.Single(new[] { new Card { Number = "N1" }, new Card { Number = "N1" } }.Distinct(comparer));
        }

        [Fact]
        public void CardHelper_EncryptsAndMasks()
        {
            // An encrypted number carries a leading # before 32 hex digits, and a null number
            // stays null.
            Assert.Equal("#e10adc3949ba59abbe56e057f20f883e", CardHelper.EncryptNumber("123456"));
            Assert.Null(CardHelper.EncryptNumber(null));
            var card = new Card { Number = CardHelper.EncryptNumber("123456") };
            // A card holding an encrypted number reports it as encrypted and shows ten asterisks,
            // while a plain number is shown as is.
            Assert.True(card.IsIdEncrypted());
            Assert.Equal("**********", card.GetDisplayNumber());
            Assert.False(new Card { Number = "123456" }.IsIdEncrypted());
            Assert.Equal("123456", new Card { Number = "123456" }.GetDisplayNumber());
        }

        [Fact]
        public void SerialPortSettings_DefaultsCloneTextAndGridLists()
        {
            var settings = SerialPortSettings.CreateDefault();
            // The defaults print as semicolon-separated Name:Value pairs.
            Assert.Equal("BaudRate:9600;DataBits:8;Parity:None;StopBits:One;Handshake:None", settings.ToString());
            // The clone is independent: changing its baud rate leaves the original at 9600.
            var clone = settings.Clone();
            clone.BaudRate = 19200;
            Assert.Equal(9600, settings.BaudRate);
            Assert.Equal(19200, clone.BaudRate);

            // The property grid gets a spaced display name and a converter that allows only its
            // fixed list of rates.
            var baud = TypeDescriptor.GetProperties(settings)["BaudRate"];
            Assert.Equal("Baud Rate", baud.DisplayName);
            Assert.True(baud.Converter.GetStandardValuesExclusive());
            Assert.Equal(new[] { 4800, 7200, 9600, 14400, 19200, 38400, 57600, 115200, 128000 }, baud.Converter.GetStandardValues().Cast<int>());
            Assert.Equal(new[] { 5, 6, 7, 8 }, TypeDescriptor.GetProperties(settings)["DataBits"].Converter.GetStandardValues().Cast<int>());
        }

        enum Sample
        {
            [Description("First one")] First,
            Second,
        }

        [Fact]
        public void EnumUtil_DescriptionsBothWays()
        {
            Assert.Equal("First one", EnumUtil.GetDescription(Sample.First));
            // A member without a Description falls back to its name, and an unmatched description
            // gives null.
            Assert.Equal(new[] { "First one", "Second" }, EnumUtil.GetDescriptions(typeof(Sample)));
            Assert.Equal(Sample.Second, EnumUtil.ParseFromDescription(typeof(Sample), "Second"));
            Assert.Null(EnumUtil.ParseFromDescription(typeof(Sample), "Third"));
        }

        class Listener : ILogListener
        {
            public readonly List<LogRecord> Records = new List<LogRecord>();
            public void Write(LogRecord logRecord) { Records.Add(logRecord); }
        }

        [Fact]
        public void Log_ReachesEveryListener()
        {
            Listener first = new Listener(), second = new Listener();
            Log.Instance.AddListener(first);
            Log.Instance.AddListener(second);
            // Log.Instance is shared across tests, so the listeners are removed in finally even
            // when an assertion fails.
            try
            {
                var error = new InvalidOperationException("broken");
                // The first error carries an exception and the second has none. Both reach each
                // listener in order.
                Log.Instance.Error("Cannot read", error);
                Log.Instance.Error("Plain");
                Assert.Equal(new[] { "Cannot read", "Plain" }, first.Records.Select(r => r.Message));
                Assert.Same(error, second.Records[0].Exception);
                Assert.Null(second.Records[1].Exception);
            }
            finally
            {
                Log.Instance.RemoveListener(first);
                Log.Instance.RemoveListener(second);
            }
        }
    }
}
