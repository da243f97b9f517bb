/*
 * Extracts identity fields from card track text, using regular expressions or fixed offsets. Each
 * found value goes into a shared dictionary keyed by AamvaFields names, and each missing one goes
 * into a failure list. A derived parser calls Init first, assigns the raw tracks to _track1,
 * _track2 and _track3, runs the Parse methods that fit its layout, then calls CreateResult to wrap
 * the dictionary in an IdentityCardPresenter. Most Parse methods either add their field or record
 * its name as failed, but the height and weight parsers record nothing when the value is absent.
 * Fields are added with Dictionary.Add, so a second successful call for the same key after one
 * Init throws an ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.HealthCard
{
    internal abstract class HealthCardStipeBase
    {
        #region Protected Methods

        protected static void Error(int indent, Exception ex)
        {
            Debug.IndentLevel = indent;
        }

        /// <summary>
        /// Must run before any Parse or AddFailed call, since both collections are null until here.
        /// Calling it again starts a new, empty set of results.
        /// </summary>
        protected virtual void Init()
        {
            _fields = new Dictionary<string, string>();
            _failed = new List<string>();
        }

        protected virtual void AddFailed(string field)
        {
            Contract.Ensures(_failed != null);
            _failed.Add(field);
        }

        /// <summary>
        /// Accepts only when the second track starts with '%B'. If tracks has fewer than two
        /// entries, or tracks[1] has fewer than two characters, an IndexOutOfRangeException is
        /// thrown.
        /// </summary>
        protected virtual bool ValidateFormat(string[] tracks)
        {
            if (tracks[1][0] != '%')
                return false;
            if (tracks[1][1] != 'B')
                return false;
            return true;
        }

        #endregion Protected Methods

        #region PDF417 Parser

        /// <summary>
        /// Reads the name that follows '%B' and up to 16 digits on the first track: up to 26
        /// letters, digits and name punctuation before the next caret. The name is trimmed and
        /// stored with every '/' turned into '$', e.g. '%B1234567890^DOE/JOHN^' gives 'DOE$JOHN'.
        /// </summary>
        protected virtual void ParseName()
        {
            var match = Regex.Match(_track1, @"%B\d{1,16}\^*(?<name>[-a-zA-Z0-9,\$\s'\./]{1,26})\^*?");
            if (match.Success)
            {
                var name = match.Groups["name"].Value.Trim();
                if (!string.IsNullOrEmpty(name))
                {
                    _fields.Add(AamvaFields.Name, name.Replace("/", "$"));
                    return;
                }
            }
            AddFailed(AamvaFields.Name);
        }

        /// <summary>
        /// Parse string "LASTNAME/FIRST NAME MIDDLE NAME?"
        /// </summary>
        /// <param name="name">A string contains full name in "LASTNAME/FIRST NAME MIDDLE NAME?" format</param>
        /// <param name="first">First Name</param>
        /// <param name="middle">Middle Name</param>
        /// <param name="last">Last Name</param>
        private bool SplitName(string name, out string first, out string middle, out string last)
        {
            // All three outputs start empty, so they are defined when the pattern does not match
            // and false is returned.
            first = string.Empty; middle = string.Empty; last = string.Empty;

            // The greedy last group makes the split fall on the last '/' in the string.
            var match = Regex.Match(name, @"(?<last>.+)/(?<first>.+)\s(?<middle>\S)*");
            if (match.Success)
            {
                first =     match.Groups["first"].Value;
                middle =    match.Groups["middle"].Value;
                last =      match.Groups["last"].Value;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes last, first and middle name from positions 0, 1 and 2 of names. Each run of
        /// characters other than letters, digits, underscore and hyphen becomes one space, e.g.
        /// "O'NEIL" becomes "O NEIL". A missing last or first name is recorded as failed; a missing
        /// middle name is not.
        /// </summary>
        protected void ExtractNames(string[] names)
        {
            if (names.Length > 0)
                _fields.Add(AamvaFields.LastName, Regex.Replace(names[0], @"[^-\w]+", " "));  // Last Name
            else
                AddFailed(AamvaFields.LastName);

            if (names.Length > 1)
                _fields.Add(AamvaFields.FirstName, Regex.Replace(names[1], @"[^-\w]+", " "));  // First Name
            else
                AddFailed(AamvaFields.FirstName);

            if (names.Length > 2)
                _fields.Add(AamvaFields.MiddleName, Regex.Replace(names[2], @"[^-\w]+", " ")); // Middle Name
        }

        /// <summary>
        /// Reads the second track after '=' as expiry year and month, then a four-digit block, then
        /// the two-digit values held in day and eday, which ParseBirthdate reads as birth month and
        /// birth day. The two-digit year is prefixed with the current century, and then the month
        /// decides how the date is built. A regular month uses expiry year, expiry month and eday.
        /// The codes 77, 88 and 99 take their own branches, and anything that cannot be parsed ends
        /// in a recorded failure.
        /// </summary>
        protected virtual void ParseExpirationDate()
        {
            var match = Regex.Match(_track2, @"^;\d{6}\d{1,13}=(\d{2})(\d{2})\d{4}(\d{2})(\d{2})");
            if (match.Success)
            {
                DateTime val;
                var year = match.Groups[1].Value;
                var month = match.Groups[2].Value;
                var day = match.Groups[3].Value;
                var eday = match.Groups[4].Value;

                // A zero year, zero month or month above 12 other than the "77", "88" and "99"
                // codes below is recorded as a failure.
                if (Int32.Parse(month) == 0 || Int32.Parse(year) == 0 || Int32.Parse(month) > 12 && month != "77" && month != "88" && month != "99")
                {
                    AddFailed(AamvaFields.ExpirationDate);
                    return;
                }

                // The century is the current year divided by 100, so any year in the 2000s gives
                // 20 and the track year '31' becomes '2031'.
                var century = DateTime.Now.Year / 100;
                year = century.ToString() + year;

                // Unspecified Expiration Date
                // Operator”77”  “NEVER EXPIRES” – None. Backward Compatibility. This pattern was used in the August 2000 version of the standard
                // Operator”88”   “OR END OF … ”  - Last day of the second numeric of the month of birth.
                // No month of birth is present. Invalid MOB.  Security alert – unacceptable day of month
                //    Contact issuing jurisdiction for determination of the client’s eligibility
                // The “99” operator indicates that the Subfile does
                // not have a defined expiration date.
                // If this value is encoded, then FF must also be encoded in this subfile to indicate the absence of the expritaion date.

                switch (month)
                {
                    case "77": // Invalid Month
                        // Month code 77 is stored as DateTime.MaxValue, formatted as '99991231'.
                        _fields.Add(AamvaFields.ExpirationDate, DateTime.MaxValue.ToString("yyyyMMdd"));
                        return;
                    case "88": // Last Day of Second Month
                        {
                            // Builds year + birth month + "01", e.g. "2031"+"05"+"01" = "20310501",
                            // and takes the last day of that month, 20310531.
                            var dateStringEOBY = year + day + "01";
                            if (DateTimeExtension.TryParseExact(dateStringEOBY, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out val))
                            {
                                val = val.AddMonths(1).AddDays(-1);
                                _fields.Add(AamvaFields.ExpirationDate, val.ToString("yyyyMMdd"));
                            }
                            else
                                AddFailed(AamvaFields.ExpirationDate);
                        }
                        return;
                    case "99":
                        // Code 99 builds the date from the century-prefixed expiry year, then day,
                        // then the eday returned by ValidateDaysInMonth.
                        eday = DateTimeExtension.ValidateDaysInMonth(year, day, eday);
                        var dateStringNeverExpires = year + day + eday;
                        if (DateTimeExtension.TryParseExact(dateStringNeverExpires, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out val))
                            _fields.Add(AamvaFields.ExpirationDate, val.ToString("yyyyMMdd"));
                        else
                            AddFailed(AamvaFields.ExpirationDate);
                        return;
                }

                // A regular month builds the date from expiry year, expiry month and the eday
                // returned by ValidateDaysInMonth, e.g. '2031', '05' and '17' give '20310517'.
                eday = DateTimeExtension.ValidateDaysInMonth(year, month, eday);

                var dateString = year + month + eday;

                if (DateTimeExtension.TryParseExact(dateString, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out val))
                {
                    _fields.Add(AamvaFields.ExpirationDate, val.ToString("yyyyMMdd"));
                    return;
                }
            }

            // Reached when the track pattern does not match or the assembled regular date does not
            // parse.
            AddFailed(AamvaFields.ExpirationDate);
        }

        /// <summary>
        /// At the leftmost place where the pattern fits on the first track, it matches a
        /// two-character code, a city of 2 to 13 characters, a name of up to 35 characters and an
        /// optional address, with optional carets between the parts. Because the address group is
        /// optional, a successful match can still give an empty address, which is recorded as
        /// failed.
        /// </summary>
        protected virtual void ParseAddress()
        {
            var match = Regex.Match(_track1, @"(?<jc>\w{2})(?<city>[-\w\s'\.]{2,13})\^*(?<name>[-a-zA-Z0-9,\$\s\.']{1,35})\^*(?<address>[-a-zA-Z0-9,#\$\s\\/]{1,})?");
            if (match.Success)
            {
                var address = match.Groups["address"].Value.Trim();
                // Runs of characters other than letters, digits, underscore, hyphen, backslash and
                // slash become one space, e.g. 'APT. 4' becomes 'APT 4'.
                address = Regex.Replace(address, @"[^-\w\\/]+", " ");
                if (!string.IsNullOrEmpty(address))
                {
                    _fields.Add(AamvaFields.MailingAddress, address);
                    return;
                }
            }

            AddFailed(AamvaFields.MailingAddress);
        }

        /// <summary>
        /// On the third track, the greedy '.*' selects the last '+', '%' or '#' that has at least
        /// fourteen characters after it. The fixed part starts thirteen characters after that
        /// marker, and the gender is the fixed part's character at index 16, so the fixed part
        /// needs at least 17 characters. A blank gender character is recorded as failed.
        /// </summary>
        protected virtual void ParseGender()
        {
            var match = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");  // Use first spot in name as indication of fixed
            if (match.Success)
            {
                var fixedPart = match.Groups["fixed"].Value;
                if (fixedPart.Length > 16)
                {
                    var gender = fixedPart.Substring(16, 1).Trim();
                    if (!string.IsNullOrEmpty(gender))
                    {
                        _fields.Add(AamvaFields.Gender, gender);
                        return;
                    }
                }
            }

            AddFailed(AamvaFields.Gender);
        }

        protected virtual bool ValidateGender(string gender)
        {
            // The pattern is unanchored, so any string containing one of m, M, f, F, 1 or 2
            // passes.
            var match = Regex.Match(gender, @"m|M|f|F|1|2");
            return match.Success;
        }
        /// <summary>
        /// The pattern is unanchored: the string passes when it contains a space or digit followed
        /// by two digits, as in '175' or ' 85'.
        /// </summary>
        protected virtual bool ValidateHeigth(string height)
        {
            var match = Regex.Match(height, @"[\s\d]\d\d");
            return match.Success;
        }
        /// <summary>
        /// Uses the same pattern as the height check.
        /// </summary>
        protected virtual bool ValidateWeight(string weight)
        {
            var match = Regex.Match(weight, @"[\s\d]\d\d");
            return match.Success;
        }

        /// <summary>
        /// The pattern is unanchored: any string holding three consecutive ASCII letters passes,
        /// and the eye-color check below uses the same pattern.
        /// </summary>
        protected virtual bool ValidateHairColor(string colorCode)
        {
            var match = Regex.Match(colorCode, @"[A-Za-z]{3}");
            return match.Success;
        }

        protected virtual bool ValidateEyeColor(string colorCode)
        {
            var match = Regex.Match(colorCode, @"[A-Za-z]{3}");
            return match.Success;
        }

        /// <summary>
        /// Takes the three characters at index 17 of the same fixed part that ParseGender uses.
        /// Values starting with 1 or 2 go to HeightCM and others to HeightFT, e.g. '175' is stored
        /// as HeightCM and '510' as HeightFT. A short track or a value that fails validation stores
        /// nothing and records no failure.
        /// </summary>
        protected virtual void ParseHeight()
        {
            var match = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");  // Use first spot in name as indication of fixed
            if (match.Success)
            {
                var fixedPart = match.Groups["fixed"].Value;
                if (fixedPart.Length >= 17 + 3)
                {
                    var height = fixedPart.Substring(17, 3);
                    if (!string.IsNullOrEmpty(height) && ValidateHeigth(height))
                    {
                        match = Regex.Match(height, @"^[12]");
                        if (match.Success)
                            _fields.Add(AamvaFields.HeightCM, height);
                        else
                            _fields.Add(AamvaFields.HeightFT, height);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the three characters at index 20 of the fixed part. A number above 100 is stored
        /// as WeightLBS and anything else as WeightKG, e.g. '150' goes to WeightLBS while ' 85' and
        /// '100' go to WeightKG; Int32.TryParse accepts the leading space in ' 85'. Nothing is
        /// recorded when the value is absent.
        /// </summary>
        protected virtual void ParseWeight()
        {
            var match = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");  // Use first spot in name as indication of fixed
            if (match.Success)
            {
                var fixedPart = match.Groups["fixed"].Value;
                if (fixedPart.Length >= 20 + 3)
                {
                    var weight = fixedPart.Substring(20, 3);
                    if (!string.IsNullOrEmpty(weight) && ValidateWeight(weight))
                    {
                        int number;
                        if (Int32.TryParse(weight, out number) && number > 100)
                            _fields.Add(AamvaFields.WeightLBS, weight);
                        else
                            _fields.Add(AamvaFields.WeightKG, weight);
                    }
                }
            }
        }

        /// <summary>
        /// The license number is the run of up to ten digits after '%B' and the six-digit IIN, e.g.
        /// '%B6360141234567890^' gives '1234567890'.
        /// </summary>
        protected virtual void ParseLicenseNumber()
        {
            var match = Regex.Match(_track1, @"^%B\d{6}(\d{1,10})");
            if (match.Success)
            {
                var value = ( match.Groups[1].Value + match.Groups[2].Value ).Trim();
                if (!string.IsNullOrEmpty(value))
                {
                    _fields.Add(AamvaFields.LicenseNumber, value);
                    return;
                }
            }
            AddFailed(AamvaFields.LicenseNumber);
        }

        /// <summary>
        /// Reads the six digits after '%B'; because of IgnoreCase, a '%b' prefix is also accepted.
        /// </summary>
        protected virtual void ParseIIN()
        {
            var match = Regex.Match(_track1, @"^%B(\d{6})", RegexOptions.IgnoreCase );
            if (match.Success)
            {
                var value = match.Groups[1].Value;
                if (!string.IsNullOrEmpty(value))
                {
                    _fields.Add(AamvaFields.IIN, value);
                    return;
                }
            }
            AddFailed(AamvaFields.IIN);
        }

        /// <summary>
        /// On the third track, the greedy '.*' picks the last '+', '%' or '#' that is followed by
        /// two characters and then 4 to 11 uppercase letters, digits or whitespace; those form the
        /// code. After trimming, a six-character code gets a space after the third character
        /// ('K1A0B1' becomes 'K1A 0B1'), and a nine-character code gets a hyphen after the fifth
        /// ('123456789' becomes '12345-6789'). Codes of other lengths are stored as they are.
        /// </summary>
        protected virtual void ParsePostalCode()
        {
            var match = Regex.Match(_track3, @"^.*[+%#].{2}([A-Z0-9\s]{4,11})");  // Use first spot in name as indication of fixed
            if (match.Success)
            {
                var zip = match.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(zip))
                {
                    if (zip.Length == 6)
                        zip = zip.Insert(3, " ");

                    if (zip.Length == 9)
                        zip = zip.Insert(5, "-");

                    _fields.Add(AamvaFields.MailingPostalCode, zip);
                    return;
                }
            }

            AddFailed(AamvaFields.MailingPostalCode);
        }

        /// <summary>
        /// At the leftmost place on the first track, takes two word characters followed by 1 to 13
        /// letters, digits, spaces, apostrophes, dots or hyphens as the city. After trimming, runs
        /// of anything other than word characters and hyphens become one space, e.g. '%CAST. PAUL^'
        /// gives 'ST PAUL'.
        /// </summary>
        protected virtual void ParseCity()
        {
            var match = Regex.Match(_track1, @"\w{2}([\w\s'\.-]{1,13})\^*");
            if (match.Success)
            {
                var city = match.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(city))
                {
                    city = Regex.Replace(city, @"[^-\w]+", " ");
                    _fields.Add(AamvaFields.MailingCity, city);
                    return;
                }
            }

            AddFailed(AamvaFields.MailingCity);
        }

        /// <summary>
        /// Stores the two word characters after the leading '%' of the first track, e.g. '%CA'
        /// gives 'CA'.
        /// </summary>
        protected virtual void ParseJurisdictionCode()
        {
            var match = Regex.Match(_track1, @"^%(\w{2})");
            if (match.Success)
            {
                var value = match.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(value))
                {
                    _fields.Add(AamvaFields.MailingJurisdictionCode, value);
                    return;
                }
            }

            AddFailed(AamvaFields.MailingJurisdictionCode);
        }

        /// <summary>
        /// Reads the second track after '=' as two expiry-year digits and an expiry month, followed
        /// by the birth year, month and day. When the birth month is above 12 and the expiry month
        /// is not, the expiry month is used instead, e.g. birth '1985', '13', '17' with expiry
        /// month '05' gives '19850517'.
        /// </summary>
        protected virtual void ParseBirthdate()
        {
            var match = Regex.Match(_track2, @"^;\d{6}\d{1,13}=\d{2}(?<emm>\d{2})(?<yyyy>\d{4})(?<mm>\d{2})(?<dd>\d{2})");
            if (match.Success)
            {
                DateTime val;
                var year = match.Groups["yyyy"].Value;
                var month = match.Groups["mm"].Value;
                var emonth = match.Groups["emm"].Value;
                var day = match.Groups["dd"].Value;
                var date = year + month + day;
                if (Int32.Parse(month) > 12 && Int32.Parse(emonth) <= 12)
                    date = year + emonth + day;
                if (DateTimeExtension.TryParseExact(date, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out val))
                {
                    _fields.Add(AamvaFields.Birthdate, val.ToString("yyyyMMdd"));
                    return;
                }
            }

            AddFailed(AamvaFields.Birthdate);
        }

        /// <summary>
        /// The tracks default to empty, so a Parse method run on a track its parser never sets
        /// fails its match instead of throwing on null.
        /// </summary>
        protected string _track1 = string.Empty;
        protected string _track2 = string.Empty;
        protected string _track3 = string.Empty;
        /// <summary>
        /// Both are null until Init runs. _fields maps AamvaFields keys to parsed strings, and
        /// _failed lists the keys of fields that could not be read.
        /// </summary>
        protected Dictionary<string, string> _fields;
        protected List<string> _failed;

        /// <summary>
        /// Copies the found keys and failed names into arrays, and passes the dictionary to the
        /// presenter.
        /// </summary>
        protected virtual ParserResult CreateResult()
        {
            var presenter = new IdentityCardPresenter(_fields);
            var found = _fields.Keys.ToArray();
            var failed = _failed.ToArray();
            return new ParserResult(presenter, found, failed);
        }
    }

    #endregion
}
