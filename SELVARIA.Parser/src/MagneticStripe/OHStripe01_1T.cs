/*
 * Reads an Ohio single-track stripe: Parse splits the text into lines and keeps it only if exactly
 * one track remains and starts with "OH". It stores that track in _track1, runs each field reader
 * in turn and builds the result from what they added to _fields. Most readers match their own
 * regular expression against _track1, anchored on the '^' before the six IIN digits, and either
 * add their field or, for some fields, record a failure with AddFailed. The physical fields share
 * one pattern whose group "fixed" holds the tail after the postal code, and each reads a fixed
 * offset and width of it. An exception inside the try makes Parse return null.
 */
using SELVARIA.aamva_parser;
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    /// <summary>
    /// Represents the algorithm to read the single track Ohio variant of the Aamva 2000 format.
    /// </summary>
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 2, Guid = "{4017DE15-34C9-4e00-9D0B-EF8AE629B4D6}")]
    sealed class OHStripe01_1T : AamvaStipeBase, IParser
    {
        /// <summary>
        /// Accepts only text that reduces to exactly one non-empty line starting with "OH"; all
        /// fields come from that single track.
        /// </summary>
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

            // Runs before any field reader, since the readers add to _fields and AddFailed records
            // failures for CreateResult to use.
            this.Init();
            string[] tracks;
            ParserResult result;
            try
            {
                // Splits on any common line ending and drops one-character lines, so stray
                // sentinels or blank lines do not count as tracks.
                var temp = Regex.Split(normalizedText, @"\r\n|\n\n|\r|\n");

                // A line of one character or none is dropped here, so "\r\n\r\n" or a lone
                // sentinel between tracks never counts as a second track.
                tracks = temp
                    .Where((s) => { return s.Length > 1; })
                    .Where((t) => { return !(string.IsNullOrEmpty(t.Replace("\r", "").Replace("\n", ""))); })
                    .ToArray();
                // More than one remaining line means a multi-track stripe, which is left to other
                // parsers. If every line was dropped, tracks[0] throws, and the catch below turns
                // that into null.
                if (tracks.Length > 1 || !ValidateFormat(tracks))
                {
                    return null;
                }

                // Every reader below reads only _track1, so it must be set before the first of
                // them runs; the readers do not depend on each other's results.
                _track1 = tracks[0];

                this.ParseLicenseNumber();
                this.ParseName();
                this.ParseAddress();
                this.ParseBirthdate();
                this.ParseJurisdictionCode();
                this.ParseCity();
                this.ParseIIN();
                this.ParseExpirationDate();
                this.ParsePostalCode();
                this.ParseGender();
                this.ParseEndorsements();
                this.ParseRestrictions();
                this.ParseClass();
                this.ParseHeight();
                this.ParseWeight();
                this.ParseEyeColor();
                this.ParseHairColor();
                result = this.CreateResult();
            }
            catch (Exception aex)
            {
                // The exception is logged at the current debug indent and the reading counts as
                // not recognised, the same as a format mismatch.
                Error(Debug.IndentLevel, aex);
                result = null;
            }

            return result;
        }

        protected override bool ValidateFormat(string[] tracks)
        {
            // Only the prefix is checked here; a track that starts with "OH" but lacks the '^' and
            // '=' layout still passes, and its readers then record failures or add nothing.
            if (tracks[0].StartsWith("OH"))
            {
                return true;
            }

            return false;
        }

        protected override void ParseExpirationDate()
        {
            // Same layout as the three-track reader, but anchored on the '^' field separator
            // instead of the start of the text.
            var regex = new Regex(@"\^\d{6}\d{1,13}=(\d{2})(\d{2})\d{4}(\d{2})(\d{2})");
            // Group 1 is the pair after '=', group 2 the next pair, then four skipped digits, then
            // groups 3 and 4. For "=2508" "1990" "0715" these are 25, 08, 07 and 15.
            var match = regex.Match(_track1);
            if (match.Success)
            {
                var mm = match.Groups[1].Value;
                var dd = match.Groups[2].Value;
                var yy = match.Groups[3].Value;
                var yyyy = match.Groups[4].Value;

                // The range check reads the second pair, which is the month in the ordinary case
                // below; 77, 88 and 99 pass through as codes handled by the switch.
                var iMM = int.Parse(dd);

                if (int.Parse(dd) == 0 ||
                    int.Parse(mm) == 0 ||
                    iMM > 12 && iMM != 77 && iMM != 88 && iMM != 99)
                {
                    AddFailed(AamvaFields.ExpirationDate);
                    return;
                }

                DateTime date;
                string dat;

                var now = DateTime.Now;
                // The first pair gets the current century in front: now.Year / 100 is 20 for years
                // 2000 to 2099, so "25" becomes "2025".
                mm = now.Year / 100 + mm;

                switch (dd)
                {
                    case "77": //Until Further Notice
                        _fields.Add(AamvaFields.ExpirationDate, DateTime.MaxValue.ToString("yyyyMMdd"));
                        return;
                    case "88":
                        // For the example with 88 as the second pair, this gives "2025" + "07" +
                        // "01", and the parse then moves to the last day of that month, 20250731.
                        dat = string.Concat(mm, yy, "01");
                        if (DateTimeExtension.TryParseExact(dat, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out date))
                        {
                            // The last day of the birth month.
                            date = date.AddMonths(1).AddDays(-1);
                        }
                        else
                        {
                            AddFailed(AamvaFields.ExpirationDate);
                            return;
                        }

                        _fields.Add(AamvaFields.ExpirationDate, date.ToString("yyyyMMdd"));
                        return;
                    case "99":
                        // The day string passed in may be changed by ValidateDaysInMonth before
                        // the parse, so the stored day can differ from the raw digits.
                        yyyy = DateTimeExtension.ValidateDaysInMonth(mm, yy, yyyy);
                        dat = mm + yy + yyyy;
                        if (!DateTimeExtension.TryParseExact(dat, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out date))
                        {
                            AddFailed(AamvaFields.ExpirationDate);
                            return;
                        }
                        _fields.Add(AamvaFields.ExpirationDate, date.ToString("yyyyMMdd"));
                        return;
                }

                // Ordinary case: the expiry year, the expiry month and the adjusted birth day.
                yyyy = DateTimeExtension.ValidateDaysInMonth(mm, dd, yyyy);

                // For the first example this parses "2025" + "08" + the day returned for "15"; if
                // that day stays 15, the stored value is 20250815.
                if (DateTimeExtension.TryParseExact(mm + dd + yyyy, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out date))
                {
                    _fields.Add(AamvaFields.ExpirationDate, date.ToString("yyyyMMdd"));
                    return;
                }
            }
            AddFailed(AamvaFields.ExpirationDate);
        }

        protected override void ParseGender()
        {
            // The named group "fixed" is the text after the licence overflow, postal code and the
            // following digit run, and the offsets below count from its start. Because \d+ is
            // greedy, leading digits of that text are consumed by the digit run.
            var regex = new Regex(@"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            var match = regex.Match(_track1);
            if (match.Success)
            {
                // With the tail "xxCCRRRRRRRRRREEEEG...", class sits at offset 2, restrictions at
                // 4, endorsements at 14 and gender at 18, with height, weight, hair and eye colour
                // following at 19, 22, 25 and 28.
                var completeStr = match.Groups["fixed"].Value;

                // Each length test makes sure the whole field exists, so a shorter tail only leaves
                // the field out.
                if (completeStr.Length > 12 + 6)
                {
                    // The strict test above needs at least 19 characters, which is just enough for
                    // offset 18.
                    var gender = completeStr.Substring(12 + 6, 1).Trim();
                    if (!string.IsNullOrEmpty(gender))
                    {
                        _fields.Add(AamvaFields.Gender, gender);
                        return;
                    }
                }

            }
            AddFailed(AamvaFields.Gender);
        }

        protected override void ParseHeight()
        {
            var regex = new Regex(@"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            var match = regex.Match(_track1);
            if (match.Success)
            {
                var completeStr = match.Groups["fixed"].Value;

                // Height is three characters at offset 19 and must also pass ValidateHeigth. A
                // missing or invalid height adds nothing and records no failure, and the same
                // holds for weight, eye colour and hair colour.
                if (completeStr.Length >= 12 + 7 + 3)
                {
                    var height = completeStr.Substring(12 + 7, 3).Trim();
                    if (!string.IsNullOrEmpty(height) && ValidateHeigth(height))
                    {
                        _fields.Add(AamvaFields.HeightFT, height);
                    }
                }
            }
        }

        protected override void ParseWeight()
        {
            var regex = new Regex(@"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            var match = regex.Match(_track1);
            if (match.Success)
            {
                var completeStr = match.Groups["fixed"].Value;

                // Weight is three characters at offset 22 of the tail, checked by ValidateWeight.
                if (completeStr.Length >= 12 + 10 + 3)
                {
                    var weight = completeStr.Substring(12 + 10, 3).Trim();
                    if (!string.IsNullOrEmpty(weight) && ValidateWeight(weight))
                    {
                        _fields.Add(AamvaFields.WeightLBS, weight);
                    }
                }
            }
        }

        protected override void ParseEyeColor()
        {

            var regex = new Regex(@"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            var match = regex.Match(_track1);
            if (match.Success)
            {
                var completeStr = match.Groups["fixed"].Value;

                // Eye colour is the last field read, three characters at offset 28, so the tail
                // needs 31 characters.
                if (completeStr.Length >= 12 + 16 + 3)
                {
                    var eyeColor = completeStr.Substring(12 + 16, 3).Trim();
                    if (!string.IsNullOrEmpty(eyeColor) && ValidateEyeColor(eyeColor))
                    {
                        _fields.Add(AamvaFields.EyeColor, eyeColor);
                    }
                }
            }
        }

        protected override void ParseHairColor()
        {
            var regex = new Regex(@"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            var match = regex.Match(_track1);
            if (match.Success)
            {
                var completeStr = match.Groups["fixed"].Value;

                // Hair colour sits at offset 25, between weight and eye colour.
                if (completeStr.Length >= 12 + 13 + 3)
                {
                    var hairColor = completeStr.Substring(12 + 13, 3).Trim();
                    if (!string.IsNullOrEmpty(hairColor) && ValidateHairColor(hairColor))
                    {
                        _fields.Add(AamvaFields.HairColor, hairColor);
                    }
                }
            }
        }
        protected override void ParseEndorsements()
        {
            var regex = new Regex(@"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            var match = regex.Match(_track1);
            if (match.Success)
            {
                var completeStr = match.Groups["fixed"].Value;

                // Endorsements are four characters at offset 14 of the fixed tail; when they are
                // missing, no failure is recorded.
                if (completeStr.Length >= 2 + 12 + 4)
                {
                    var endorsements = completeStr.Substring(2 + 12, 4).Trim();
                    if (!string.IsNullOrEmpty(endorsements))
                    {
                        _fields.Add(AamvaFields.EndorsementsCode, endorsements);
                        return;
                    }

                }
            }
        }

        protected override void ParseRestrictions()
        {
            var regex = new Regex(@"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            var match = regex.Match(_track1);
            if (match.Success)
            {
                var completeStr = match.Groups["fixed"].Value;

                if (completeStr.Length >= 4 + 10)
                {
                    // Restrictions are ten characters at offset 4 of the tail.
                    var restricctions = completeStr.Substring(4, 10).Trim();
                    if (!string.IsNullOrEmpty(restricctions))
                    {
                        _fields.Add(AamvaFields.RestrictionCode, restricctions);
                        return;
                    }
                }
            }
        }

        protected override void ParseClass()
        {
            var regex = new Regex(@"\^\d{6}\d{1,13}=.{12}\d{0,2}\d{5}\d+(?<fixed>.+)$");
            var match = regex.Match(_track1);
            if (match.Success)
            {
                var completeStr = match.Groups["fixed"].Value;

                // Class needs only four characters of tail; unlike the fields after it, a missing
                // class is recorded as failed.
                if (completeStr.Length >= 2 + 2)
                {
                    // Class is two characters at offset 2 of the tail.
                    var classification = completeStr.Substring(2, 2).Trim();
                    if (!string.IsNullOrEmpty(classification))
                    {
                        _fields.Add(AamvaFields.ClassificationCode, classification);
                        return;
                    }
                }
            }
            AddFailed(AamvaFields.ClassificationCode);
        }
        protected override void ParseLicenseNumber()
        {
            // Unlike the three-track reader, only the digits before '=' form the licence number;
            // the overflow group is matched but not used.
            var regex = new Regex(@"\^\d{6}(\d{1,13})=.{12}(\d{0,2})");
            // For "^1234569876543=" followed by twelve characters, the IIN is 123456 and the
            // licence number is 9876543.
            var match = regex.Match(_track1);
            if (match.Success)
            {
                var license = match.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(license))
                {
                    _fields.Add(AamvaFields.LicenseNumber, license);
                    return;
                }
            }

            AddFailed(AamvaFields.LicenseNumber);
        }
        protected override void ParseIIN()
        {
            // The six digits between '^' and the licence digits; a match always fills this group,
            // so a failure is recorded only when the pattern is not found.
            var regex = new Regex(@"\^(\d{6})\d{1,13}=");
            var match = regex.Match(_track1);
            if (match.Success)
            {
                var iin = match.Groups[1].Value;
                if (!string.IsNullOrEmpty(iin))
                {
                    _fields.Add(AamvaFields.IIN, iin);
                    return;
                }
            }
            AddFailed(AamvaFields.IIN);
        }

        protected override void ParsePostalCode()
        {
            // Up to two overflow digits, as few as the postal code leaves, then five to nine postal
            // digits; a nine-digit code is stored as ZIP+4, for example 432151234 becomes 43215-1234.
            var regex = new Regex(@"\^\d{6}\d{1,13}=.{12}\d{0,2}?(?<postalCode>\d{5,9})");
            // The lazy overflow takes as few digits as it can, and the postal group then takes as
            // many digits as are present, up to nine.
            var match = regex.Match(_track1);
            if (match.Success)
            {
                var postalCode = match.Groups["postalCode"].Value.Trim();

                if (!string.IsNullOrEmpty(postalCode))
                {
                    if (postalCode.Length == 9)
                    {
                        postalCode = postalCode.Insert(5, "-");
                    }
                    _fields.Add(AamvaFields.MailingPostalCode, postalCode);
                    return;
                }
            }
            AddFailed(AamvaFields.MailingPostalCode);
        }
        protected override void ParseJurisdictionCode()
        {
            // ValidateFormat already required this prefix, so when called from Parse this always
            // adds OH.
            if (_track1.StartsWith("OH"))
            {
                var mailJuridictionCode = "OH";
                _fields.Add(AamvaFields.MailingJurisdictionCode, mailJuridictionCode);
                return;
            }
            AddFailed(AamvaFields.MailingJurisdictionCode);
        }
        protected override void ParseBirthdate()
        {
            // Unanchored, so the first run of digits and '=' in the track is used.
            var regex = new Regex(@"\d{6}\d{1,13}=\d{2}(?<emm>\d{2})(?<yyyy>\d{4})(?<mm>\d{2})(?<dd>\d{2})");
            // The groups skip two digits after '=' and take the next pair as emm, then CCYY, MM
            // and DD of the birth date. For "=2508" "1990" "0715" the birth date is 19900715.
            var match = regex.Match(_track1);
            if (match.Success)
            {
                var yyyy = match.Groups["yyyy"].Value;
                var mm = match.Groups["mm"].Value;
                var emm = match.Groups["emm"].Value;
                var dd = match.Groups["dd"].Value;

                var someDate = yyyy + mm + dd;

                // When the birth month pair is above 12, the pair before the year is used as the
                // month instead if it is a valid month. For "=2508" "1990" "1405", 14 is replaced
                // by 08, giving 19900805.
                if ((int.Parse(mm) > 12 && int.Parse(emm) <= 12))
                {
                    someDate = yyyy + emm + dd;
                }

                DateTime birthdate;
                // A day or month that still does not form a real date makes the parse fail, and
                // the birth date is recorded as failed.
                if (DateTimeExtension.TryParseExact(someDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out birthdate))
                {
                    _fields.Add(AamvaFields.Birthdate, birthdate.ToString("yyyyMMdd"));
                    return;
                }
            }
            AddFailed(AamvaFields.Birthdate);
        }
    }
}
