/*
 * Parses a two-track AAMVA magnetic stripe read that holds track 1 and track 3 in one string.
 * Parse resets state through Init, splits the text into the two tracks and checks track 1 with
 * ValidateFormat. Only after that check does it run each field parser, which either adds its value
 * to _fields or records the field through AddFailed. CreateResult then builds the result. Any
 * exception, including one thrown by a field parser, is logged, and Parse returns null.
 */
using System;

using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Text.RegularExpressions;
using SELVARIA.aamva_parser;

namespace SELVARIA.MagneticStripe
{
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 3, Guid = "{A135477F-75A7-48DC-A9F1-82843CF97FC6}")]
    sealed class AamvaStripe017_2T : AamvaStipeBase, IParser
    {

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            #region Contract

            Contract.Requires(!String.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
            #endregion

            Init();
            try
            {
                // Line breaks are removed so the pattern can match the whole read. Track 1 is the
                // text after the leading '%' up to the last '?' that is followed by ';'. Track 3
                // runs from that ';' to the end, and track 2 is passed as null.
                normalizedText = normalizedText.Replace("\n", "");
                var tracks = Regex.Match(normalizedText, @"^%(?<track1>.+)\?(?<track3>;.+)$", RegexOptions.Compiled);
                if (tracks.Success == false)
                {
                    return null;
                }
                _track1 = tracks.Groups["track1"].Value;
                _track3 = tracks.Groups["track3"].Value;

                if (ValidateFormat(new string[] { _track1, null, _track3 }) == false)
                {
                    return null;
                }

                ParseLicenseNumber();
                ParseName();
                ParseGender();
                ParseAddress();
                ParseJurisdictionCode();
                ParseCity();
                ParsePostalCode();
                ParseEndorsements();
                ParseClass();
                ParseRestrictions();
                ParseHeight();
                ParseWeight();
                ParseEyeColor();
                ParseHairColor();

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
            //_track1
            var match = Regex.Match(tracks[0], @"^[A-Za-z]{2}");
            // Track 1 must start with two letters; ParseJurisdictionCode later stores these same
            // two characters.
            if (match.Success == false)
            {
                return false;
            }
            match = Regex.Match(tracks[0], @"^%B\d");
            if (match.Success)
            {
                return false;
            }
            return true;
        }

        protected override void ParseLicenseNumber()
        {
            // The greedy '.*' stops at the last '+', '%' or '#' in track 3, 13 more characters are
            // skipped, and the rest forms the fixed part. The number is the 12 characters at index
            // 41 + _offset, taken only if the fixed part is long enough; with _offset 0 that means
            // indexes 41 to 52.
            var match_track_3 = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
            if (match_track_3.Success)
            {
                var fixed_part = match_track_3.Groups["fixed"].Value;
                var start = 41 + _offset;
                if (fixed_part.Length >= start + 12)
                {
                    var number = fixed_part.Substring(start, 12);
                    if (!String.IsNullOrEmpty(number))
                    {
                        _fields.Add(AamvaFields.LicenseNumber, number);
                        return;
                    }
                }
            }
            AddFailed(AamvaFields.LicenseNumber);
        }

        protected override void ParsePostalCode()
        {
            // Uses the first '%' in track 3, skips two characters and reads 5 to 9 digits. A
            // nine-digit code such as 123456789 is stored as 12345-6789.
            var match_track_3 = Regex.Match(_track3, @"%.{2}(?<postalcode>\d{5,9})");
            if (match_track_3.Success)
            {
                var postal_code = match_track_3.Groups["postalcode"].Value.Trim();
                if (!String.IsNullOrEmpty(postal_code))
                {
                    if (postal_code.Length == 9)
                    {
                        postal_code = postal_code.Insert(5, "-");
                    }
                    _fields.Add(AamvaFields.MailingPostalCode, postal_code);
                    return;
                }
            }
            AddFailed(AamvaFields.MailingPostalCode);
        }

        protected override void ParseGender()
        {
            // The gender is the single character at index 16 of the same fixed part
            // ParseLicenseNumber uses; a blank there counts as missing.
            var match_track_3 = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
            if (match_track_3.Success)
            {
                var fixed_part = match_track_3.Groups["fixed"].Value;
                if (fixed_part.Length > 16)
                {
                    var gender = fixed_part.Substring(16, 1).Trim();
                    if (!String.IsNullOrEmpty(gender))
                    {
                        _fields.Add(AamvaFields.Gender, gender);
                        return;
                    }
                }
            }
            AddFailed(AamvaFields.Gender);
        }

        protected override void ParseJurisdictionCode()
        {
            // \w also matches digits and '_', but ValidateFormat has already required two letters
            // at the start of track 1.
            var match_track_1 = Regex.Match(_track1, @"^(\w{2})");
            if (match_track_1.Success)
            {
                var code = match_track_1.Groups[1].Value.Trim();
                if (!String.IsNullOrEmpty(code))
                {
                    _fields.Add(AamvaFields.MailingJurisdictionCode, code);
                    return;
                }
            }
            AddFailed(AamvaFields.MailingJurisdictionCode);
        }

    }
}
