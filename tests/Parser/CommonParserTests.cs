/*
 * Feeds synthetic card texts, mostly built by CardText, to CommonParser and HealthCardParser and
 * checks the specification recognised and the holder fields read. It covers PDF417 barcodes across
 * versions and header layouts, AAMVA magnetic stripes in their variants and cut-short forms,
 * Australian stripes, CAC records, health cards, scan normalisation, parallel use and unrecognised
 * text. The Parse helper makes every test fail at once when nothing is recognised.
 */
using System;
using System.Linq;
using System.Threading;
using SELVARIA;
using Xunit;

namespace SELVARIA.Tests.Parser
{
    public class CommonParserTests
    {
        /// <summary>
        /// Fails on a null result or a wrong specification. The two specification checks also catch
        /// a result and its presenter disagreeing.
        /// </summary>
        static IdentityCardPresenter Parse(string text, string specification)
        {
            var result = CommonParser.Parse(text);
            Assert.NotNull(result);
            Assert.Equal(specification, result.Specification);
            Assert.Equal(specification, result.IdentityCardPresenter.Specification);
            return result.IdentityCardPresenter;
        }

        /// <summary>
        /// Every card passed in is built with birth 4 July 1985 and expiry 4 July 2030, so those
        /// dates are fixed here instead of passed.
        /// </summary>
        static void AssertHolder(IdentityCardPresenter card, string first, string last, string number, string jc, string issuer, string country)
        {
            Assert.Equal(first, card.FirstName);
            Assert.Equal(last, card.LastName);
            Assert.Equal(number, card.LicenseNumber);
            Assert.Equal(new DateTime(1985, 7, 4), card.Birthdate);
            Assert.Equal(new DateTime(2030, 7, 4), card.ExpirationDate);
            Assert.Equal(jc, card.JurisdictionCode);
            Assert.Equal(issuer, card.IssuedBy);
            Assert.Equal(country, card.CountryCode);
        }

        [Fact]
        public void Pdf417_2000_AnsiAndAamvaHeaders()
        {
            // Both file types with IIN 636015 and version 01 must read as the 2000 layout for a
            // Texas holder. DBC1 maps to Male.
            foreach (var fileType in new[] { "ANSI ", "AAMVA" })
            {
                var card = Parse(CardText.Pdf417(fileType, "636015", "01", CardText.Elements2000), "AAMVA DL/ID 2000");
                AssertHolder(card, "JOHN", "SAMPLE", "12345678", "TX", "Texas", "USA");
                Assert.Equal("Q", card.MiddleName);
                Assert.Equal("100 TEST ROAD", card.Address1);
                Assert.Equal("AUSTIN", card.City);
                Assert.Equal("78701", card.PostalCode);
                Assert.Equal("Male", card.Gender);
                // A mandatory element the card lacks is reported.
                Assert.Contains("ClassificationCode", CommonParser.Parse(CardText.Pdf417(fileType, "636015", "01", CardText.Elements2000)).FailedFields);
            }
        }

        [Fact]
        public void Pdf417_2005_2009_2011()
        {
            // Version 03 must give 2005, 04 gives 2009 and 06 gives 2011, all from the same
            // element list. Its month-first dates still give 4 July, DBC2 gives Female, and
            // DAK787010000 yields 787010000.
            foreach (var version in new[] { "03", "04", "06" })
            {
                var spec = version == "03" ? "AAMVA DL/ID 2005" : version == "04" ? "AAMVA DL/ID 2009" : "AAMVA DL/ID 2011";
                var card = Parse(CardText.Pdf417("ANSI ", "636015", version + "00", CardText.Elements2009), spec);
                AssertHolder(card, "JANE", "SAMPLE", "12345678", "TX", "Texas", "USA");
                Assert.Equal("QUINN", card.MiddleName);
                Assert.Equal("787010000", card.PostalCode);
                Assert.Equal("Female", card.Gender);
                Assert.Equal(new DateTime(2022, 7, 4), card.IssueDate);
            }

            // 2009: its own element list, with every mandatory element.
            var full = CardText.Elements2009.Concat(new[] { "DCAD", "DCBNONE", "DCDNONE", "DAYBLU", "DAU070 IN", "DCF0123456789", "DDEN", "DDFN", "DDGN" }).ToArray();
            // The nine added elements complete the 2009 mandatory set, so FailedFields is empty.
            // The parser id is compared as a fixed GUID.
            var complete = CommonParser.Parse(CardText.Pdf417("ANSI ", "636015", "0400", full));
            Assert.Equal(new Guid("{993FE257-A571-49EB-930A-ECC590A5DFBB}"), complete.ParserId);
            Assert.Contains("DocumentDiscriminator", complete.ParcedFields);
            Assert.Empty(complete.FailedFields);
        }

        [Fact]
        public void Pdf417_NonStandardHeaders()
        {
            // A one-digit version at 9 and a list of designators: the segment terminator is the
            // fourth header character and ends the subfile.
            var data = "DL" + string.Join("\n", CardText.Elements2000) + "\rZAZAXYZ\r";
            // The 17 header characters, plus "DL0027" and the four-digit length, put the data at
            // offset 17 + 6 + 4 = 27, the offset the designator names. DBD20220704 must come back
            // as the issue date.
            var result = CommonParser.Parse("@\n\x1e\rAAMVA1000000117".Substring(0, 17) + "DL0027" + data.Length.ToString("0000") + data);
            Assert.Equal(new Guid("{73322AF3-15AC-4ED3-9B2B-22B89C875FF4}"), result.ParserId);
            Assert.Equal(new DateTime(2022, 7, 4), result.IdentityCardPresenter.IssueDate);
            // "AAMVA36" with the designator's offset pointing at the subfile's "DL".
            data = "DL" + string.Join("\n", "DAQ12345678", "DAASAMPLE,JOHN,Q", "DAG100 TEST ROAD", "DAIRALEIGH", "DAJNC", "DAK27601", "DBA2030-07-04", "DBB1985-07-04", "DBC1") + "\r";
            // This header is also 17 characters long, so the data again starts at 27. The dashed
            // dates 2030-07-04 and 1985-07-04 must still parse.
            result = CommonParser.Parse("@\n\x1e\rAAMVA36004001DL0027" + data.Length.ToString("0000") + data);
            Assert.Equal(new Guid("{DB544DF4-FD5E-4c16-856D-1B169414EAEB}"), result.ParserId);
            Assert.Equal("12345678", result.IdentityCardPresenter.LicenseNumber);
            Assert.Equal(new DateTime(2030, 7, 4), result.IdentityCardPresenter.ExpirationDate);
        }

        [Fact]
        public void Pdf417_Canada()
        {
            // IIN 636012 with the Canadian element list must give Ontario and CAN, and JOHN is the
            // first of DCT's comma-separated names.
            var card = Parse(CardText.Pdf417("ANSI ", "636012", "0100", CardText.ElementsCanada), "AAMVA DL/ID 2000");
            AssertHolder(card, "JOHN", "SAMPLE", "123456789", "ON", "Ontario", "CAN");
            Assert.Equal("M5V 2T6", card.PostalCode);
        }

        [Fact]
        public void Pdf417_Alberta()
        {
            // The Alberta layout: a four-letter file type and the data right after "DL" and a
            // four-digit offset, at position 26.
            var text = "@\n\x1e\rANSI604432030001DL0026DL" + string.Join("\n", CardText.ElementsCanada).Replace("TORONTO", "CALGARY").Replace("DAJON", "DAJAB") + "\r";
            // Here 4 prefix characters, 16 header characters and "DL0026" add up to 26 with no
            // length field, so the data starts where the offset says. The list lacks the vehicle
            // class, which is reported.
            var card = Parse(text, "AAMVA DL/ID 2005");
            AssertHolder(card, "JOHN", "SAMPLE", "123456789", "AB", "Alberta", "CAN");
            Assert.Equal("CALGARY", card.City);
            Assert.Contains("VehicleClass", CommonParser.Parse(text).FailedFields);
        }

        [Fact]
        public void Stripe_Standard3Track()
        {
            // The fixed part's "2508180BROBLU" must come back as Female, 5'08", 180, Brown and
            // Blue.
            var card = Parse(CardText.Stripe, "AAMVA DL/ID 2000");
            AssertHolder(card, "JANE", "SAMPLE", "AB123456", "OH", "Ohio", "USA");
            Assert.Equal("Q", card.MiddleName);
            Assert.Equal("100 TEST ROAD", card.Address1);
            Assert.Equal("COLUMBUS", card.City);
            Assert.Equal("43215", card.PostalCode);
            Assert.Equal("Female", card.Gender);
            Assert.Equal("5'08\"", card.Height);
            Assert.Equal("180", card.WeightLBS);
            Assert.Equal("Brown", card.HairColor);
            Assert.Equal("Blue", card.EyeColor);
            Assert.Equal("D", card.ClassificationCode);
            Assert.Equal(ParserType.AamvaMagneticStripe, card.ParserType);
        }

        [Fact]
        public void Stripe_Variants()
        {
            // 014 Canada: tracks ended by "?", the fixed part one further on.
            var card = Parse("%ABCALGARY^SAMPLE$JOHN^100 TEST AVE SW^?;6044320123456789=300719850704?%0 T2P1A1      5 NONE      NONE1175080BROBLU?", "AAMVA DL/ID 2000 Canada");
            AssertHolder(card, "JOHN", "SAMPLE", "0123456789", "AB", "Alberta", "CAN");
            Assert.Equal("T2P 1A1", card.PostalCode);
            // 015: track 3 starts with "#", shifting the fixed part by one.
            card = Parse("%AZPHOENIX^SAMPLE$JANE^100 TEST ROAD^?;636026123456789=300719850704?#0  850011234   D NONE      NONE2508180BROBLU?", "AAMVA DL/ID 2000");
            AssertHolder(card, "JANE", "SAMPLE", "123456789", "AZ", "Arizona", "USA");
            Assert.Equal("85001-1234", card.PostalCode);
            Assert.Equal("D", card.ClassificationCode);
            // 019: a separator between the IIN and the number.
            card = Parse(CardText.Stripe019, "AAMVA DL/ID 2000");
            AssertHolder(card, "JANE", "SAMPLE", "123456789", "AZ", "Arizona", "USA");
            // 020.1: track 2 alone, the overflow digits first.
            card = Parse(";63601512345678=300719850704=9=?", "AAMVA DL/ID 2000");
            AssertHolder(card, "", "", "912345678", "TX", "Texas", "USA");
            // Each track in a "{!|n ... |!}" wrapper; track 2 keeps its start sentinel.
            card = Parse("{!|1OHCOLUMBUS^SAMPLE$JANE$Q^100 TEST ROAD^?|!}{!|2;6360230102123456=300719850704?|!}{!|30 43215      D NONE      NONE2508180BROBLU?|!}", "AAMVA DL/ID 2000");
            AssertHolder(card, "", "", "AB123456", "OH", "Ohio", "USA");
            Assert.Equal("636023", card.IIN);
            // The Ohio single track: no sentinels, a nine-digit postal code right after the dates.
            card = Parse(OhioSingleTrack, "AAMVA DL/ID 2000");
            AssertHolder(card, "", "", "AB123456", "OH", "Ohio", "USA");
            Assert.Equal("43215-1234", card.PostalCode);
            Assert.Equal("Blue", card.EyeColor);
        }

        /// <summary>
        /// Shared by the next test, which cuts its end off at various points.
        /// </summary>
        const string OhioSingleTrack = "OHCOLUMBUS^SAMPLE$JANE$Q^100 TEST ROAD^6360230102123456=300719850704432151234  D NONE      NONE2508180BROBLU";

        [Fact]
        public void Stripe_ShortFixedPart_LeavesTheMissingFieldsOut()
        {
            // Tracks cut inside a field, as a reader trims trailing blanks: the fields before the
            // cut are read, and the rest are left out.
            foreach (var tail in new[] { 3, 10, 16, 20, 23, 26, 30 })
            {
                // The last 31 characters are the ones after the nine-digit postal code, and tail
                // counts how many survive. The class must read D from a tail of 4 on and empty
                // below that. No cut keeps all of BLU, so the eye colour is always empty.
                var card = Parse(OhioSingleTrack.Substring(0, OhioSingleTrack.Length - 31 + tail), "AAMVA DL/ID 2000");
                Assert.Equal("AB123456", card.LicenseNumber);
                Assert.Equal(tail >= 4 ? "D" : "", card.ClassificationCode);
                Assert.Equal("", card.EyeColor);
            }
            // A Canadian track 3 of 44 characters, cut to the given length and closed with "?".
            var track3 = "%0 T2P1A1      5 NONE      NONE1175080BROBLU";
            foreach (var length in new[] { 16, 26, 30, 31, 34, 37, 40, 43 })
            {
                // The class is expected as 5 only from a length of 17 on. At most 43 characters
                // are kept, so the eye colour is never complete.
                var card = Parse("%ABCALGARY^SAMPLE$JOHN^100 TEST AVE SW^?;6044320123456789=300719850704?" + track3.Substring(0, length) + "?", "AAMVA DL/ID 2000 Canada");
                Assert.Equal("0123456789", card.LicenseNumber);
                Assert.Equal(length >= 17 ? "5" : "", card.ClassificationCode);
                Assert.Equal("", card.EyeColor);
            }
        }

        [Fact]
        public void Stripe_Australian()
        {
            // The Australian layout keeps the name as one full-name string and sets AUS as the
            // country.
            var card = Parse("%3VIC^SAMPLE JOHN^1234567890^?", "Australian DL");
            Assert.Equal("1234567890", card.LicenseNumber);
            Assert.Equal("SAMPLE JOHN", card.FullName);
            Assert.Equal("AUS", card.CountryCode);
        }

        [Fact]
        public void Cac_SponsorAndDependant()
        {
            // The sponsor flag "1" comes with the name first-name-first and the dependant flag "0"
            // with it last-name-first. Either way, first and last names must land in the right
            // fields. "510180" gives 5'10" and 180.
            var sponsor = Parse(CardText.Cac("1", "JOHN Q SAMPLE"), "Common Access Card v3");
            Assert.Equal("1234567890", sponsor.LicenseNumber);
            Assert.Equal("JOHN", sponsor.FirstName);
            Assert.Equal("SAMPLE", sponsor.LastName);
            Assert.Equal("5'10\"", sponsor.Height);
            // The blood type "O+ " ends the record, so its trailing space is trimmed from the scan.
            Assert.Equal(new DateTime(1985, 7, 4), sponsor.Birthdate);
            Assert.Equal(new DateTime(2030, 1, 1), sponsor.ExpirationDate);
            Assert.Equal("180", sponsor.WeightLBS);

            var dependant = Parse(CardText.Cac("0", "SAMPLE JANE Q"), "Common Access Card v3");
            Assert.Equal("JANE", dependant.FirstName);
            Assert.Equal("SAMPLE", dependant.LastName);
            Assert.Equal("Q", dependant.MiddleName);
            Assert.Equal(new DateTime(1985, 7, 4), dependant.Birthdate);
            Assert.Equal(new DateTime(2022, 1, 1), dependant.IssueDate);
            Assert.Equal(ParserType.CommonAccessCard, dependant.ParserType);
        }

        [Fact]
        public void HealthCard()
        {
            // Read with HealthCardParser directly. The holder number follows the 610150 prefix,
            // and the expiry and issue dates both come back on the 4th of July.
            var result = HealthCardParser.Parse(CardText.HealthCard);
            Assert.Equal("Health Card", result.Specification);
            var card = result.IdentityCardPresenter;
            Assert.Equal("1234567890", card.LicenseNumber);
            Assert.Equal("JANE", card.FirstName);
            Assert.Equal("SAMPLE", card.LastName);
            Assert.Equal(new DateTime(1985, 7, 4), card.Birthdate);
            Assert.Equal(new DateTime(2030, 7, 4), card.ExpirationDate);
            Assert.Equal(new DateTime(2022, 7, 4), card.IssueDate);
            Assert.Equal("Female", card.Gender);
        }

        [Fact]
        public void Parse_FromTwoThreadsAtOnce_KeepsEachScanApart()
        {
            // Each thread parses its own text repeatedly and checks the first name it gets back,
            // so any state shared between calls would show another thread's name. Any thread may
            // set error, and only whether it stays null matters.
            var john = CardText.HealthCard.Replace("SAMPLE/JANE Q", "OTHERS/JOHN Q");
            var jane = CardText.Stripe019.Replace("JANE", "ANNA");
            string error = null;
            var threads = new[]
            {
                new Thread(() => { for (int i = 0; i < 200; i++) if (HealthCardParser.Parse(CardText.HealthCard).IdentityCardPresenter.FirstName != "JANE") error = "health card"; }),
                new Thread(() => { for (int i = 0; i < 200; i++) if (HealthCardParser.Parse(john).IdentityCardPresenter.FirstName != "JOHN") error = "health card"; }),
                new Thread(() => { for (int i = 0; i < 50; i++) if (CommonParser.Parse(CardText.Stripe).IdentityCardPresenter.FirstName != "JANE") error = "stripe"; }),
                new Thread(() => { for (int i = 0; i < 50; i++) if (CommonParser.Parse(jane).IdentityCardPresenter.FirstName != "ANNA") error = "stripe"; }),
            };
            foreach (var thread in threads)
                thread.Start();
            foreach (var thread in threads)
                thread.Join();
            Assert.Null(error);
        }

        [Fact]
        public void ParseCardOnly_GivesTheCardRecord()
        {
            // ParseCardOnly returns the card record directly. Its FullName joins track 1's name
            // parts with commas, and the city keeps its upper case.
            var card = CommonParser.ParseCardOnly(CardText.Stripe);
            Assert.Equal("AB123456", card.LicenseNumber);
            Assert.Equal("SAMPLE,JANE,Q", card.FullName);
            Assert.Equal("Columbus".ToUpper(), card.City);
            Assert.Equal("JANE", HealthCardParser.ParseCardOnly(CardText.HealthCard).FirstName);
        }

        [Fact]
        public void NormalizeScan_RepairsHeadersAndEscapes()
        {
            // CRLF, a doubled LF and a leading control character with a blank must all become the
            // standard "@", LF, RS, CR header. The [0A] and [0D] escapes turn into line feeds, and
            // a [0D][0A] pair collapses to one LF.
            Assert.Equal("@\n\x1e\rANSI X", CommonParser.NormalizeScan("@\r\n\x1e\r\nANSI X"));
            Assert.Equal("@\n\x1e\rANSI X", CommonParser.NormalizeScan("@\n\nANSI X"));
            Assert.Equal("@\n\x1e\rANSI X", CommonParser.NormalizeScan("\x02@\n \nANSI X"));
            Assert.Equal("@\nDAQ1\nDCS", CommonParser.NormalizeScan("@[0A]DAQ1[0D][0A]DCS"));
            // A whole escaped PDF417 text still parses, so Parse must normalise the text itself
            // before reading it.
            var escaped = CardText.Pdf417("ANSI ", "636015", "0400", CardText.Elements2009).Replace("\n", "[0A]").Replace("\r", "[0D]");
            Assert.Equal("SAMPLE", CommonParser.Parse(escaped).IdentityCardPresenter.LastName);
        }

        [Fact]
        public void UnrecognisedText_GivesNull()
        {
            // Text with no recognised layout gives null from both entry points rather than an
            // exception.
            Assert.Null(CommonParser.Parse("HELLO WORLD"));
            Assert.Null(CommonParser.ParseCardOnly("HELLO WORLD"));
        }
    }
}
