/*
 * Checks how IdentityCardPresenter turns a dictionary of raw field names and values into card
 * properties. It covers splitting names in several layouts, restoring licence letters per
 * jurisdiction, choosing a postal code, converting height and weight, resolving the country and
 * exporting to a dictionary. Most cases build a presenter straight from pairs through Card. The
 * expiry cases instead run whole stripe text through CommonParser, so they also cover the parser's
 * date handling.
 */
using System;
using System.Collections.Generic;
using SELVARIA;
using Xunit;

namespace SELVARIA.Tests.Parser
{
    public class IdentityCardPresenterTests
    {
        /// <summary>
        /// Takes alternating keys and values, so Card("JC", "TX") gives one field JC = TX. A
        /// repeated key overwrites the earlier value, and an odd count throws
        /// IndexOutOfRangeException on pairs[i + 1].
        /// </summary>
        static IdentityCardPresenter Card(params string[] pairs)
        {
            var fields = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
                fields[pairs[i]] = pairs[i + 1];
            return new IdentityCardPresenter(fields);
        }

        [Fact]
        public void Names_LayoutsAndSuffixes()
        {
            // With $ separators the order is last, first, middle, and the trailing JR is split off
            // the middle part as the suffix.
            var delimited = Card("Name", "SAMPLE$JOHN$QUINN JR");
            Assert.Equal("SAMPLE", delimited.LastName);
            Assert.Equal("JOHN", delimited.FirstName);
            Assert.Equal("QUINN", delimited.MiddleName);
            Assert.Equal("JR", delimited.NameSuffix);

            // Without separators the same parts read first, middle, last, and the trailing III is
            // still taken as the suffix.
            var spaced = Card("Name", "JOHN QUINN SAMPLE III");
            Assert.Equal("JOHN", spaced.FirstName);
            Assert.Equal("QUINN", spaced.MiddleName);
            Assert.Equal("SAMPLE", spaced.LastName);
            Assert.Equal("III", spaced.NameSuffix);

            // With separate LastName and GivenName fields, the comma in the given name splits
            // first from middle, and FullName is rebuilt in first-middle-last order.
            var given = Card("LastName", "SAMPLE", "GivenName", "JANE,ANN");
            Assert.Equal("JANE", given.FirstName);
            Assert.Equal("ANN", given.MiddleName);
            Assert.Equal("JANE ANN SAMPLE", given.FullName);
            // The literal NONE in a middle name field becomes empty.
            Assert.Equal("", Card("MiddleName", "NONE").MiddleName);

            // The Alabama layout: first, middle, prefix, last, suffix.
            var alabama = Card("Name", "JOHN,Q,DR,SAMPLE,SR", "JC", "AL");
            Assert.Equal("JOHN", alabama.FirstName);
            Assert.Equal("SAMPLE", alabama.LastName);
            Assert.Equal("DR", alabama.NamePrefix);
            Assert.Equal("SR", alabama.NameSuffix);
        }

        [Fact]
        public void Schemas_RestoreLicenceLetters()
        {
            // A stripe stores leading letters as two digits, 01 = A ... 26 = Z.
            Assert.Equal("D1234567", Card("LicenseNumber", "041234567", "JC", "CA").LicenseNumber);
            // Two letter pairs: 01 is A and 02 is B, so the ten-digit stripe value 0102123456
            // becomes AB123456.
            Assert.Equal("AB123456", Card("LicenseNumber", "0102123456", "JC", "OH").LicenseNumber);
            // For WI the code 19 is S, and the remaining twelve digits are kept as they are.
            Assert.Equal("S123456789012", Card("LicenseNumber", "19123456789012", "JC", "WI").LicenseNumber);
            // A barcode number already has its letters, and the length tells the two apart.
            Assert.Equal("AB123456", Card("LicenseNumber", "AB123456", "JC", "OH").LicenseNumber);
            Assert.Equal("12345678", Card("LicenseNumber", "12345678", "JC", "TX").LicenseNumber);
            // The jurisdiction may come from the IIN.
            Assert.Equal("D1234567", Card("LicenseNumber", "041234567", "IIN", "636014").LicenseNumber);
        }

        [Fact]
        public void PostalCode_FallsBackToResidenceAndAddressLine()
        {
            Assert.Equal("78701", Card("MailingPostalCode", "78701", "ResidencePostalCode", "99999").PostalCode);
            // A mailing code of only three digits is passed over in favour of the residence code.
            Assert.Equal("99999", Card("MailingPostalCode", "787", "ResidencePostalCode", "99999").PostalCode);
            // With no postal code field, the code is taken from the end of the mailing address
            // line, which also holds the city and state.
            Assert.Equal("78701", Card("MailingAddress", "100 TEST ROAD AUSTIN TX 78701", "MailingCity", "AUSTIN", "JC", "TX").PostalCode);
        }

        [Fact]
        public void HeightAndWeight()
        {
            // HeightFT holds feet then inches, so 511 is 5 feet 11 inches.
            Assert.Equal("5'11\"", Card("HeightFT", "511").Height);
            Assert.Equal("180cm", Card("HeightCM", "180").Height);
            // A ready-made Height field is returned as it is, ahead of HeightFT.
            Assert.Equal("070 IN", Card("Height", "070 IN", "HeightFT", "511").Height);
            // Weight converts both ways: 80 kg times about 2.2 is 176 lb, and 180 lb is about 81.6
            // kg, which is expected as 82.
            Assert.Equal("176", Card("WeightKG", "80").WeightLBS);
            Assert.Equal("82", Card("WeightLBS", "180").WeightKG);
            // A weight range code gives a band rather than a number: code 2 is 101-130 in pounds,
            // and code 9 is 146+ in kilograms.
            Assert.Equal("101-130", Card("WeightRange", "2").WeightLBS);
            Assert.Equal("146+", Card("WeightRange", "9").WeightKG);
            // A weight that is not a number yields an empty conversion rather than an error.
            Assert.Equal("", Card("WeightLBS", "HEAVY").WeightKG);
        }

        [Fact]
        public void Country_FromCodeNameOrJurisdiction()
        {
            // The country resolves from a three-letter code, from a Canadian province's
            // jurisdiction code, or from a full or short name. An unknown jurisdiction gives an
            // empty code.
            Assert.Equal("Canada", Card("CountryCode", "CAN").Country);
            Assert.Equal("CAN", Card("JC", "QC").CountryCode);
            Assert.Equal("USA", Card("Country", "United States").CountryCode);
            Assert.Equal("USA", Card("Country", "USA").CountryCode);
            Assert.Equal("", Card("JC", "ZZ").CountryCode);
        }

        [Fact]
        public void ToDictionary_DataMembersWithUsDates()
        {
            // ToDictionary exports data properties by name. Dates are written month/day/year
            // without leading zeros, IssuedBy is spelled out from the jurisdiction, and the
            // parser's bookkeeping properties are left out.
            var dict = Card("Name", "SAMPLE$JOHN", "Birthdate", "19850704", "JC", "TX").ToDictionary();
            Assert.Equal("7/4/1985", dict["Birthdate"]);
            Assert.Equal("SAMPLE", dict["LastName"]);
            Assert.Equal("Texas", dict["IssuedBy"]);
            Assert.False(dict.ContainsKey("ParsedFields"));
            Assert.False(dict.ContainsKey("ParserType"));
        }

        [Fact]
        public void StripeExpiry_SpecialMonths()
        {
            // 77: never expires; 88: the last day of the birth month.
            var never = CommonParser.Parse(CardText.Stripe.Replace("=3007", "=3077")).IdentityCardPresenter;
            // 77 in the month place maps to the largest date, so the card never counts as expired.
            Assert.Equal(DateTime.MaxValue.Date, never.ExpirationDate);
            var endOfMonth = CommonParser.Parse(CardText.Stripe.Replace("=3007", "=3088")).IdentityCardPresenter;
            // The two-digit year 30 is placed in the current century, so a year in the 2000s gives
            // 2030, and birth month 07 gives its last day, the 31st.
            Assert.Equal(new DateTime(DateTime.Now.Year / 100 * 100 + 30, 7, 31), endOfMonth.ExpirationDate);
            // 019 stripe (a separator after the IIN), 88: the birth month is 07.
            var stripe019 = CommonParser.Parse(CardText.Stripe019.Replace("=3007", "=3088")).IdentityCardPresenter;
            Assert.Equal(new DateTime(DateTime.Now.Year / 100 * 100 + 30, 7, 31), stripe019.ExpirationDate);
            // A month that is no month and no code is a failed expiry date.
            Assert.Contains("ExpirationDate", CommonParser.Parse(CardText.Stripe.Replace("=3007", "=3013")).FailedFields);
        }
    }
}
