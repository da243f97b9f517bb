/*
 * Turns AAMVA DL/ID 2000 magnetic stripe text into named fields. Parse splits the text into lines,
 * drops the empty ones, trims them and checks them with the inherited ValidateFormat. It then
 * takes the first three lines as tracks and calls the inherited extractors one field at a time
 * before building the result. A rejected format or any exception returns null.
 */
using System;
using System.Linq;

namespace SELVARIA.MagneticStripe
{
    /// <summary>
    /// AAMVA DL/ID 2000
    /// </summary>  
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 1, Guid = "{9065C406-443A-4de5-A341-42DC0C1AFC21}")]  
    sealed class AamvaStripe01_3T : AamvaStipeBase, IParser
    {
        /// <summary>
        /// Разбирает данные полученные с PDF417 или MagneticStripe
        /// </summary>
        /// <param name="normalizedText">Результат распознавания</param>
        /// <param name="scannedText">Исходные данные сформированные из байт-кода в utf8 или ascii. Если scannedText является null, это значит, что данные были получены с ЗМК</param>
        /// <returns>
        /// Представление ID карточки
        /// </returns>
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            System.Diagnostics.Contracts.Contract.Requires(!String.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

            Init();

            try
            {
                // Lines are split on CRLF, a double LF, CR or LF. Entries of one character or less
                // and blank entries are dropped, and leading and trailing spaces and double quotes
                // are trimmed.
                var tracks = System.Text.RegularExpressions.Regex.Split(normalizedText, "\r\n|\n\n|\r|\n")
                    .Where(s => s.Length > 1)
                    .Where(t => !String.IsNullOrEmpty(t.Replace("\r", "").Replace("\n", "").Trim()))
                    .Select(t => t.Trim(new[] { ' ', '"' })).ToArray();
                
                if (!ValidateFormat(tracks))
                {
                    return null;
                }

                // Lines after the third are ignored; if fewer than three get past ValidateFormat,
                // the IndexOutOfRangeException is caught below and gives null.
                _track1 = tracks[0];
                _track2 = tracks[1];
                _track3 = tracks[2];

                ParseLicenseNumber();
                ParseName();
                ParseGender();
                ParseAddress();
                ParseBirthdate();
                ParseJurisdictionCode();
                ParseCity();
                ParsePostalCode();
                ParseIIN();
                ParseExpirationDate();
                ParseEndorsements();
                ParseClass();
                ParseRestrictions();
                ParseHeight();
                ParseWeight();
                ParseEyeColor();
                ParseHairColor();

                return CreateResult();
            }
            catch (Exception ex)
            {
                Error(System.Diagnostics.Debug.IndentLevel, ex);
                return null;
            }   
        }
    }
}
