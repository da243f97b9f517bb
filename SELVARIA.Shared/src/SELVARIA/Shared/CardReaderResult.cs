/*
 * Wraps the raw text a card reader sent and, on each Parse call, runs it through CommonParser,
 * then copies the fields of the resulting identity card presenter into a new Card.
 */
namespace SELVARIA.Shared
{
    /// <summary>
    /// The text a card reader sent, turned into a Card through the parsers.
    /// </summary>
    public class CardReaderResult : ICardReaderResult
    {
        public CardReaderResult(string rawResult)
        {
            RawResult = rawResult;
        }

        public string RawResult { get; private set; }

        /// <summary>Null when no parser recognises the text.</summary>
        public Card Parse()
        {
            // Null and empty text skip CommonParser, so it is never called with them; a null
            // parser result is passed on as null.
            var result = string.IsNullOrEmpty(RawResult) ? null : CommonParser.Parse(RawResult);
            if (result == null)
                return null;

            var id = result.IdentityCardPresenter;
            // Some names differ between the two types: Number comes from LicenseNumber, Address
            // from Address1 and Weight from WeightLBS.
            return new Card
            {
                Number = id.LicenseNumber,
                IIN = id.IIN,
                FirstName = id.FirstName,
                MiddleName = id.MiddleName,
                LastName = id.LastName,
                Birthdate = id.Birthdate,
                Gender = id.Gender,
                Address = id.Address1,
                City = id.City,
                JurisdictionCode = id.JurisdictionCode,
                PostalCode = id.PostalCode,
                ExpirationDate = id.ExpirationDate,
                IssuedBy = id.IssuedBy,
                Height = id.Height,
                Weight = id.WeightLBS,
                EyeColor = id.EyeColor,
                HairColor = id.HairColor,
            };
        }
    }
}
