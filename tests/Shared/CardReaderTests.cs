/*
 * Feeds card text to the serial reader through a pseudo-terminal pair and checks that it raises
 * Loaded once with the whole scan, which then parses into a card. It also covers a reader firing
 * with no listener, a port that does not exist, and raw text that no parser recognises.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SELVARIA.Shared;
using SELVARIA.Tests.Parser;
using Xunit;

namespace SELVARIA.Tests.Shared
{
    public class CardReaderTests
    {
        [Fact]
        public void SerialReader_LoadsTheWholeScanOnce_AndItParsesIntoACard()
        {
            // This uses port 41, apart from the 44 used by the scan tests.
            using (var pair = new SerialPair(41))
            using (var reader = new CommStudioSerialReader(pair.PortName, SerialPortSettings.CreateDefault()))
            {
                Assert.True(reader.IsAvailable);
                // The reader only loads scans when enabled. Results are added and read under a
                // lock because the handler may run on another thread while the test reads the
                // list.
                reader.Enabled = true;
                var results = new List<ICardReaderResult>();
                reader.Loaded += result => { lock (results) results.Add(result); };

                var half = CardText.Stripe.Length / 2;
                // The scan is written in two halves 200 ms apart. 300 ms after the second half
                // nothing has loaded; after another second exactly one result holds the whole
                // text, so the reader waits for the input to go quiet before loading.
                pair.Write(CardText.Stripe.Substring(0, half));
                Thread.Sleep(200);
                pair.Write(CardText.Stripe.Substring(half));
                Thread.Sleep(300);
                lock (results) Assert.Empty(results);
                Thread.Sleep(1000);

                var loaded = Assert.Single(results);
                Assert.Equal(CardText.Stripe, loaded.RawResult);
                var card = loaded.Parse();
                Assert.Equal("AB123456", card.Number);
                Assert.Equal("636023", card.IIN);
                Assert.Equal("SAMPLE JANE Q", card.FullName);
                Assert.Equal(new DateTime(1985, 7, 4), card.Birthdate);
                // The stripe's expiry 3007 with the 4 July birthdate gives 4 July 2030.
                Assert.Equal(new DateTime(2030, 7, 4), card.ExpirationDate);
                Assert.Equal("Female", card.Gender);
                Assert.Equal("100 TEST ROAD", card.Address);
                Assert.Equal("COLUMBUS", card.City);
                Assert.Equal("OH", card.JurisdictionCode);
                Assert.Equal("43215", card.PostalCode);
                Assert.Equal("Ohio", card.IssuedBy);
                Assert.Equal("5'08\"", card.Height);
                Assert.Equal("180", card.Weight);
                Assert.Equal("Blue", card.EyeColor);
                Assert.Equal("Brown", card.HairColor);
            }
        }

        /// <summary>A reader that nobody listens to, loading a scan as a serial reader's timer does.</summary>
        sealed class UnheardReader : global::Shared.CardReader
        {
            /// <summary>
            /// Supplies only the members a CardReader subclass must provide; Load raises Loaded as
            /// a real reader does.
            /// </summary>
            public override string ID { get { return "unheard"; } }
            public override bool IsAvailable { get { return true; } }
            public override void Dispose() { }
            public void Load(string text) { FireLoaded(new CardReaderResult(text)); }
        }

        [Fact]
        public void Reader_WithNoListener_DropsTheScan()
        {
            // There is no assertion: the test passes as long as loading with no Loaded handler
            // does not throw.
            new UnheardReader().Load(CardText.Stripe);
        }

        [Fact]
        public void SerialReader_OnAMissingPort_IsNotAvailable()
        {
            // A port name with nothing behind it makes IsAvailable false rather than throwing at
            // construction.
            using (var reader = new CommStudioSerialReader("/dev/ttyUSB99", SerialPortSettings.CreateDefault()))
                Assert.False(reader.IsAvailable);
        }

        [Fact]
        public void CardReaderResult_UnrecognisedText_GivesNull()
        {
            // Parse returns null for text no parser accepts, empty text included.
            Assert.Null(new CardReaderResult("HELLO WORLD").Parse());
            Assert.Null(new CardReaderResult("").Parse());
        }
    }
}
