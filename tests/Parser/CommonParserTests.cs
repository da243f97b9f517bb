using System;
using SELVARIA;
using Xunit;

namespace SELVARIA.Tests.Parser
{
    public class CommonParserTests
    {
        [Fact]
        public void Pdf417_2009()
        {
            var card = CommonParser.Parse(CardText.Pdf417("ANSI ", "636014", "0400", CardText.Elements2009)).IdentityCardPresenter;
            Assert.Equal("AAMVA DL/ID 2009", card.Specification);
            Assert.Equal("JANE", card.FirstName);
            Assert.Equal("SAMPLE", card.LastName);
            Assert.Equal("D1234567", card.LicenseNumber);
            Assert.Equal(new DateTime(1985, 7, 4), card.Birthdate);
            Assert.Equal(new DateTime(2030, 7, 4), card.ExpirationDate);
            Assert.Equal("Female", card.Gender);
            Assert.Equal("CA", card.JurisdictionCode);
            Assert.Equal("California", card.IssuedBy);
            Assert.Equal("USA", card.CountryCode);
        }
    }
}
