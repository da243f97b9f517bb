/*
 * Parses health card text whose fields sit at fixed character offsets, using the base class only
 * for its field dictionary, failure list and result building. The layout is '@' at 0, jurisdiction
 * at 1-2, 'HC' at 4-5, license at 20-29, name at 30-57, birth date at 58-65, gender at 66, issue
 * date at 67-74 and expiry at 75-82. Parse checks the header, copies the scanned text into
 * _track1, then reads each field with Substring. Any exception that escapes a field method makes
 * Parse return null, including one from a header check or name read on text that is too short.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;

namespace SELVARIA.HealthCard
{
    [HealthCardParser("Health Card", Priority = 1, Guid = "{3F05EA55-033E-4AE6-8BF0-05DE24DF5E32}")]
    internal sealed class HealthCardStripe01_2D : HealthCardStipeBase, IParser
    {
        #region Public Methods

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            // Only normalizedText is checked here; the fields are read from scannedText.
            Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

            Init();
            try
            {
                // An invalid header returns null rather than a result listing failures.
                if (!ValidateFormat(scannedText))
                    return null;
                _track1 = scannedText;

                ParseLicenseNumber();
                ParseName();
                ParseGender();
                ParseBirthdate();
                ParseExpirationDate();
                ParseIssueDate();
                ParseJurisdictionCode();

                return CreateResult();
            }
            catch (Exception ex)
            {
                Error(Debug.IndentLevel, ex);
                return null;
            }
        }

        /// <summary>
        /// Requires '@' at index 0 and 'HC' at index 4, compared case-insensitively. Null or
        /// too-short text throws here, and Parse turns that into null.
        /// </summary>
        private bool ValidateFormat(string scanned_text)
        {
            if (scanned_text[0] != '@')
                return false;

            if (!"HC".Equals(scanned_text.Substring(4,2), StringComparison.CurrentCultureIgnoreCase))
                return false;

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Ten characters from index 20; a text shorter than 30 characters throws and is recorded
        /// as failed.
        /// </summary>
        protected override void ParseLicenseNumber()
        {
            try
            {
                var val = _track1.Substring(20, 10);
                _fields.Add(AamvaFields.LicenseNumber, val);
            }
            catch
            {
                AddFailed(AamvaFields.LicenseNumber);
            }
        }

        protected override void ParseJurisdictionCode()
        {
            try
            {
                // The two characters right after '@'.
                var val = _track1.Substring(1, 2);
                if (!string.IsNullOrEmpty(val))
                    _fields.Add(AamvaFields.MailingJurisdictionCode, val);
            }
            catch
            {
                AddFailed(AamvaFields.MailingJurisdictionCode);
            }
        }

        /// <summary>
        /// This method has no try of its own, so a text shorter than 58 characters throws out to
        /// Parse, which then returns null. Spaces and NUL padding are trimmed, and '/' becomes '$'.
        /// </summary>
        protected override void ParseName()
        {
            var name = _track1.Substring(30, 28);
            var aName = name.Trim(' ', '\0');
            if (!string.IsNullOrEmpty(aName))
                _fields.Add(AamvaFields.Name, aName.Replace("/", "$"));
            else
                AddFailed(AamvaFields.Name);
        }

        /// <summary>
        /// Reads yyyyMMdd from indexes 75 to 82. A short text is recorded as failed, while eight
        /// characters that do not parse as a date leave the field neither stored nor failed.
        /// </summary>
        protected override void ParseExpirationDate()
        {
            try
            {
                DateTime val;
                var year = _track1.Substring(75, 4);
                var month = _track1.Substring(79, 2);
                var day = _track1.Substring(81, 2);
                var date = year + month + day;
                if (DateTimeExtension.TryParseExact(date, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out val))
                    _fields.Add(AamvaFields.ExpirationDate, val.ToString("yyyyMMdd"));
            }
            catch
            {
                AddFailed(AamvaFields.ExpirationDate);
            }
        }

        /// <summary>
        /// Same scheme as the expiry date, from indexes 58 to 65.
        /// </summary>
        protected override void ParseBirthdate()
        {
            try
            {
                DateTime val;
                var year = _track1.Substring(58, 4);
                var month = _track1.Substring(62, 2);
                var day = _track1.Substring(64, 2);
                var date = year + month + day;
                if (DateTimeExtension.TryParseExact(date, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out val))
                    _fields.Add(AamvaFields.Birthdate, val.ToString("yyyyMMdd"));
            }
            catch
            {
                AddFailed(AamvaFields.Birthdate);
            }
        }

        /// <summary>
        /// Substring returns one character whenever it succeeds, so only a text shorter than 67
        /// characters is recorded as failed.
        /// </summary>
        protected override void ParseGender()
        {
            try
            {
                var gender = _track1.Substring(66, 1);
                if (!string.IsNullOrEmpty(gender))
                {
                    _fields.Add(AamvaFields.Gender, gender);
                    return;
                }
            }
            catch
            {
                AddFailed(AamvaFields.Gender);
            }
        }

        /// <summary>
        /// Indexes 67 to 74 as yyyyMMdd, handled like the other dates.
        /// </summary>
        private void ParseIssueDate()
        {
            try
            {
                DateTime val;
                var year = _track1.Substring(67, 4);
                var month = _track1.Substring(71, 2);
                var day = _track1.Substring(73, 2);
                var date = year + month + day;
                if (DateTimeExtension.TryParseExact(date, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out val))
                    _fields.Add(AamvaFields.IssueDate, val.ToString("yyyyMMdd"));
            }
            catch
            {
                AddFailed(AamvaFields.IssueDate);
            }
        }

        #endregion Private Methods

    }
}
