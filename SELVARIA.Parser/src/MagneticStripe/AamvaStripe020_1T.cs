/*
 * Parses an AAMVA magnetic stripe read that holds only track 2, taking the whole normalized text
 * as that track. After Init clears state and ValidateFormat checks the text, Parse calls the
 * license number, birthdate, IIN and expiration date parsers. Each adds a field or records a
 * failure, and CreateResult builds the result. Any exception is logged, and Parse returns null.
 */
using System;

using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Text.RegularExpressions;
using SELVARIA.aamva_parser;

namespace SELVARIA.MagneticStripe
{
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 3, Guid = "{8838BE87-228A-40C3-A537-47F78549E794}")]
    sealed class AamvaStripe020_1T : AamvaStipeBase, IParser
    {

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            #region Contract

            Contract.Requires(!String.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
            #endregion

            Init();
            try
            {
                _track2 = normalizedText;

                if(ValidateFormat(new string[] { null, _track2, null }) == false)
                {
                    return null;
                }

                ParseLicenseNumber();
                ParseBirthdate();
                ParseIIN();
                ParseExpirationDate();

                return CreateResult();
            }


            #region Handle Exceptions

            catch (Exception ex)
            {
                Error(Debug.IndentLevel, ex);
                return null;
            }
            #endregion
        }

        protected override bool ValidateFormat(string[] tracks)
        {

            //_track2
            if (tracks[1][1] != '6')
            {
                return false;
            }
            return true;
        }
        protected override void ParseLicenseNumber()
        {
            // Matches ';', six digits, then 1 to 13 digits (group 1) up to '=', 12 characters,
            // '=', and any digits (group 2) before the next '='. The number is group 2 followed by
            // group 1: ';636000123456789=XXXXXXXXXXXX=01=' gives 01123456789.
            var match_track_2 =
                Regex.Match(_track2, @"^;\d{6}(\d{1,13})=.{12}=(\d*)=");
            if (match_track_2.Success)
            {
                var licenseNumber = (match_track_2.Groups[2].Value + match_track_2.Groups[1].Value).Trim();
                if (!String.IsNullOrEmpty(licenseNumber))
                {
                    _fields.Add(AamvaFields.LicenseNumber, licenseNumber);
                    return;
                }
            }
            AddFailed(AamvaFields.LicenseNumber);
        }



    }
}
