/*
 * Reads one magnetic-stripe track of an Australian licence. After a format check, it takes the
 * name and licence number from caret-delimited fields and adds Australia as the country. Parse
 * resets the field and failure lists on each call, and each extraction either adds its field or
 * records it as failed. A format mismatch or any exception gives null; otherwise a result is
 * returned even if both extractions failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    [MagneticStripeParser("Australian DL", Priority = 1,
        Guid = "{3A00C27C-D864-4E57-B484-1F9CFA472619}", CountryCode = "AUS")]
    sealed class AustralianStripe01_1T : IParser
    {
        private string _track1 = string.Empty;
        private List<string> _failed;
        private Dictionary<string, string> _fields;
        private int _offset;

        #region IParser Members

        /// <summary>
        /// This only restores the debug indent level; the exception is not used.
        /// </summary>
        static void Error(int indent, Exception ex)
        { System.Diagnostics.Debug.IndentLevel = indent; }

        private void Init()
        {
            _fields = new Dictionary<string, string>();
            _failed = new List<string>();
        }

        void AddFailed(string field)
        {
            _failed.Add(field);
            System.Diagnostics.Contracts.Contract.Ensures(_failed != null);
        }

        /// <summary>
        /// The track is accepted when it starts with '%' followed by a digit. A one-character track
        /// throws on index 1, and Parse turns that into null.
        /// </summary>
        bool ValidateFormat(string track)
        {
            // SS - State ID (2)
            // L - lic num (10)
            // D - dob (6)
            // S - Surname (30)
            // N - given names (31)
            if (track[0] != '%') return false;
            if (!char.IsDigit(track[1])) return false;
            return true;
        }
        void ParseName()
        {
            // ParseName and ParseLicenseNumber use the same pattern: a caret, 1-30 name
            // characters, a caret, 1-10 digits or spaces, and a caret. For "%5...^SMITH
            // JOHN^12345678  ^", name is "SMITH JOHN" and lic, after Trim, is "12345678".
            Match m = Regex.Match(_track1, @"\^(?<name>[-a-zA-Z0-9,\$\s'\.\\/]{1,30})\^(?<lic>[\d\s]{1,10})\^");
            if (m.Success)
            {
                // A name made only of whitespace trims to empty and is recorded as failed.
                string value = m.Groups["name"].Value.Trim();
                if (!string.IsNullOrEmpty(value))
                {
                    _fields.Add(AamvaFields.Name, value);
                    return;
                }
            }
            AddFailed(AamvaFields.Name);
        }
        void ParseLicenseNumber()
        {
            Match m = Regex.Match(_track1, @"\^(?<name>[-a-zA-Z0-9,\$\s'\.\\/]{1,30})\^(?<lic>[\d\s]{1,10})\^");
            if (m.Success)
            {
                string value = m.Groups["lic"].Value.Trim();
                if (!string.IsNullOrEmpty(value))
                {
                    _fields.Add(AamvaFields.LicenseNumber, value);
                    return;
                }
            }
            AddFailed(AamvaFields.LicenseNumber);
        }
        ParserResult CreateResult()
        {
            IdentityCardPresenter i = new IdentityCardPresenter( _fields);
            string[] parced = _fields.Keys.ToArray();
            string[] failed = _failed.ToArray();

            return new ParserResult(i,
                parced,
                failed);
        }


        public ParserResult Parse(string normalizedText, string scannedText)
        {
            System.Diagnostics.Contracts.Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
            // Init runs before the try, so both lists exist even if a later step throws.
            Init();

            try
            {
                _track1 = normalizedText;
                var track = _track1;
                if (!ValidateFormat(track))
                    return null;
                ParseLicenseNumber();
                ParseName();
                AddCountry();
                // A result is returned here even when both extractions failed; Country is the only
                // field certain to be set.
                return CreateResult();
            }
            catch (Exception ex)
            {
                AustralianStripe01_1T.Error(System.Diagnostics.Debug.IndentLevel, ex);
                return null;
            }
        }


        void AddCountry()
        {
            _fields.Add(AamvaFields.Country, "Australia");
        }

        #endregion
    }
}
