/*
 * Parses a three-track magnetic stripe read into identity fields. Parse splits the normalized text
 * into tracks 1, 2 and 3 by their markers. It rejects reads whose track 2 does not begin ';636' or
 * whose track 1 begins '%B' and a digit, then runs the field parsers in a fixed sequence. Track 2
 * gives the IIN, licence number, expiry date and birth date by regular expression; track 1 gives
 * the jurisdiction code; track 3 is read at fixed character positions. Each field parser writes
 * into the inherited _fields or records the field through AddFailed, and CreateResult builds the
 * result from that state.
 */
using SELVARIA.aamva_parser;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
    /// <summary>
    /// Represents the algorithm to read Aamva 2000 format (track 1, track 2 and track 3).
    /// </summary>
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 1, Guid = "{3D45BADE-FE3B-4c1e-B6AB-7EEA350B9B20}")]
    sealed class AamvaStripe012_3T : AamvaStipeBase, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
            this.Init();

            ParserResult result;
            try
            {
                // The text must hold all three tracks in order, each wrapped as {!|n ... |!}; if
                // any marker is missing, the method returns null without recording failures.
                var regex = new Regex("{!\\|1(.+)\\|!}{!\\|2(.+)\\|!}{!\\|3(.+)\\|!}", RegexOptions.Compiled);
                var match = regex.Match(normalizedText);
                if (match.Success)
                {
                    _track1 = match.Groups[1].Value;
                    _track2 = match.Groups[2].Value;
                    _track3 = match.Groups[3].Value;
                }
                else
                {
                    return null;
                }

                // A rejected format also returns null before any field is parsed; an exception
                // such as an index error on a very short track 2 is caught below and likewise
                // gives null.
                if (!ValidateFormat(new[] { _track1, _track2, _track3 }))
                {
                    return null;
                }


                // Each field parser shown here reads only the track strings and either adds one
                // field or records it through AddFailed, except height, weight, eye colour and
                // hair colour, which record nothing when they are absent.
                this.ParseLicenseNumber();
                this.ParseName();
                this.ParseGender();
                this.ParseAddress();
                this.ParseBirthdate();
                this.ParseJurisdictionCode();
                this.ParseCity();
                this.ParsePostalCode();
                this.ParseIIN();
                this.ParseExpirationDate();
                this.ParseEndorsements();
                this.ParseClass();
                this.ParseRestrictions();
                this.ParseHeight();
                this.ParseWeight();
                this.ParseEyeColor();
                this.ParseHairColor();

                result = this.CreateResult();
            }
            catch (Exception aex)
            {
                Error(Debug.IndentLevel, aex);
                result = null;
            }

            return result;
        }

        protected override void ParseExpirationDate()
        {
            // Track 2 layout: ';', six-digit IIN, one to thirteen licence digits, '=', then expiry and
            // birth digits. The first capture is named mm but holds the expiry year, and dd holds
            // the expiry month; yy and yyyy end up as the birth month and birth day.
            var regex = new Regex(@"^;\d{6}\d{1,13}=(\d{2})(\d{2})\d{4}(\d{2})(\d{2})");
            var match = regex.Match(_track2);
            if (match.Success)
            {
                var mm = match.Groups[1].Value;
                var dd = match.Groups[2].Value;
                var yy = match.Groups[3].Value;
                var yyyy = match.Groups[4].Value;

                // iMM is the expiry month; 77, 88 and 99 are special codes and anything else above
                // 12 is recorded as a failure.
                var iMM = int.Parse(dd);

                // Rejects expiry month 00, expiry year 00, and months 13-76, 78-87, 89-98 and
                // above 99; for example, expiry digits "2745" fail because 45 is neither a month
                // nor a special code.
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
                // An int plus a string concatenates, so in 2025 the result is 20 + "27", giving
                // "2027"; the two-digit expiry year is placed in the current century.
                mm = now.Year / 100 + mm;

                switch (dd)
                {
                    case "77": //Until Further Notice
                        // DateTime.MaxValue formats as 99991231, so "until further notice" is
                        // stored as that date.
                        _fields.Add(AamvaFields.ExpirationDate, DateTime.MaxValue.ToString("yyyyMMdd"));
                        return;
                    // Code 88 builds the first of the birth month in the expiry year and takes the
                    // last day of that month; with a year of "2025" and a birth month of "06", this
                    // gives 20250630.
                    case "88":
                        dat = string.Concat(mm, yy, "01");
                        if (DateTimeExtension.TryParseExact(dat, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out date))
                        {
                            date = date.AddMonths(1).AddDays(-1);
                        }
                        else
                        {
                            AddFailed(AamvaFields.ExpirationDate);
                            return;
                        }

                        _fields.Add(AamvaFields.ExpirationDate, date.ToString("yyyyMMdd"));

                        return;
                    // Code 99 uses the birth month and birth day in the expiry year, after the day
                    // passes through ValidateDaysInMonth; for example, expiry year 2026 with birth
                    // 0715 gives 20260715.
                    case "99":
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

                // The ordinary case joins the expiry year, the expiry month and the birth day,
                // with the day passed through ValidateDaysInMonth; for example, expiry "2703" and
                // birth day 15 give 20270315.
                yyyy = DateTimeExtension.ValidateDaysInMonth(mm, dd, yyyy);

                if (DateTimeExtension.TryParseExact(mm + dd + yyyy, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out date))
                {
                    _fields.Add(AamvaFields.ExpirationDate, date.ToString("yyyyMMdd"));
                    return;
                }
                AddFailed(AamvaFields.ExpirationDate);
                return;
            }
            AddFailed(AamvaFields.ExpirationDate);
            return;
        }
        protected override bool ValidateFormat(string[] tracks)
        {
            // Track 2 must start with ';636'; the single-character tests check the first positions
            // before Substring reads positions 1-3.
            if (tracks[1][0] != ';')
            {
                return false;
            }

            if (tracks[1][1] != '6')
            {
                return false;
            }

            if (tracks[1].Substring(1, 3) != "636")
            {
                return false;
            }

            // A track 1 that starts with '%B' followed by a digit rejects the whole read.
            var regex = new Regex(@"^%B\d");
            var match = regex.Match(tracks[0]);
            if (match.Success)
            {
                return false;
            }

            return true;
        }

        protected override void ParsePostalCode()
        {
            // Skips two characters of track 3, then takes eleven upper-case letters, digits or
            // whitespace characters; lower-case letters or punctuation in that span make the match
            // fail. For example, "AB12345" followed by six spaces trims to "12345".
            var regex = new Regex(@"^.{2}([A-Z0-9\s]{11})");
            var match = regex.Match(_track3);
            if (match.Success)
            {
                var postalCode = match.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(postalCode))
                {
                    _fields.Add(AamvaFields.MailingPostalCode, postalCode);
                    return;
                }
            }
            AddFailed(AamvaFields.MailingPostalCode);
        }
        protected override void ParseGender()
        {
            // Track 3 is read by fixed column offsets. Each length check makes sure the whole
            // field exists, so a track that stops inside a field leaves that field out.
            if (_track3.Length >= 17 + 12 + 1)
            {
                // Track 3 positions used by these methods: postal code 2-12, class 13-14,
                // restrictions 15-24, endorsements 25-28, gender 29, height 30-32, weight 33-35,
                // hair colour 36-38, eye colour 39-41.
                var gender = _track3.Substring(17 + 12, 1).Trim();

                if (!string.IsNullOrEmpty(gender) && ValidateGender(gender))
                {
                    _fields.Add(AamvaFields.Gender, gender);
                    return;
                }
            }
            AddFailed(AamvaFields.Gender);
        }

        protected override void ParseHeight()
        {
            // Height, weight, hair colour and eye colour are optional here: a short track or
            // failed validation leaves the field out without calling AddFailed.
            if (_track3.Length >= 17 + 13 + 3)
            {
                var height = _track3.Substring(17 + 13, 3).Trim();
                if (!string.IsNullOrEmpty(height) && ValidateHeigth(height))
                {
                    _fields.Add(AamvaFields.HeightFT, height);
                }
            }
        }
        protected override void ParseWeight()
        {
            if (_track3.Length >= 17 + 16 + 3)
            {
                var weight = _track3.Substring(17 + 16, 3).Trim();
                if (!string.IsNullOrEmpty(weight) && ValidateWeight(weight))
                {
                    _fields.Add(AamvaFields.WeightLBS, weight);
                }
            }
        }

        protected override void ParseEyeColor()
        {
            if (_track3.Length >= 17 + 22 + 3)
            {
                var eyeColor = _track3.Substring(17 + 22, 3).Trim();
                if (!string.IsNullOrEmpty(eyeColor) && ValidateEyeColor(eyeColor))
                {
                    _fields.Add(AamvaFields.EyeColor, eyeColor);
                }
            }
        }

        protected override void ParseHairColor()
        {
            if (_track3.Length >= 17 + 19 + 3)
            {
                var hairColor = _track3.Substring(17 + 19, 3).Trim();
                if (!string.IsNullOrEmpty(hairColor) && ValidateHairColor(hairColor))
                {
                    _fields.Add(AamvaFields.HairColor, hairColor);
                }
            }
        }

        protected override void ParseEndorsements()
        {
            if (_track3.Length >= 8 + 17 + 4)
            {
                var endorsements = _track3.Substring(8 + 17, 4).Trim();
                if (!string.IsNullOrEmpty(endorsements))
                {
                    _fields.Add(AamvaFields.EndorsementsCode, endorsements);
                    return;
                }

            }
            AddFailed(AamvaFields.EndorsementsCode);
        }
        protected override void ParseClass()
        {
            if (_track3.Length >= 12 + 1 + 2)
            {
                // A classification of two spaces trims to empty and is recorded as failed, the
                // same as a track too short to hold it.
                var classification = _track3.Substring(12 + 1, 2).Trim();

                if (!string.IsNullOrEmpty(classification))
                {
                    _fields.Add(AamvaFields.ClassificationCode, classification);
                    return;
                }
            }
            AddFailed(AamvaFields.ClassificationCode);
        }

        protected override void ParseRestrictions()
        {
            if (_track3.Length >= 15 + 10)
            {
                var restricctions = _track3.Substring(15, 10).Trim();

                if (!string.IsNullOrEmpty(restricctions))
                {
                    _fields.Add(AamvaFields.RestrictionCode, restricctions);
                    return;
                }
            }
            AddFailed(AamvaFields.RestrictionCode);
        }

        protected override void ParseLicenseNumber()
        {
            try
            {
                // The licence number is the one to thirteen digits after the IIN plus up to five
                // digits that follow the twelve date characters after '='; for example,
                // ";636000123456789=27031985071455=" gives 12345678955.
                var regex = new Regex(@"^;\d{6}(\d{1,13})=.{12}(\d{0,5})");
                var match = regex.Match(_track2);
                if (match.Success)
                {

                    var license = (match.Groups[1].Value + match.Groups[2].Value).Trim();
                    if (!string.IsNullOrEmpty(license))
                    {
                        _fields.Add(AamvaFields.LicenseNumber, license);
                        return;
                    }
                }

                AddFailed(AamvaFields.LicenseNumber);
            }
            catch (ParserException pex)
            {
                Contract.EnsuresOnThrow<ParserException>(_fields.ValidateField("LicenseNumber"));
                throw;
            }
        }
        protected override void ParseIIN()
        {
            // The IIN is the six digits after ';', accepted only when at least one licence digit
            // and '=' follow them.
            var regex = new Regex(@"^;(\d{6})\d{1,13}=");
            var match = regex.Match(_track2);
            if (match.Success)
            {
                var iin = match.Groups[1].Value.Trim();
                if (!string.IsNullOrEmpty(iin))
                {
                    _fields.Add(AamvaFields.IIN, iin);
                    return;
                }
            }
            AddFailed(AamvaFields.IIN);
            Contract.Ensures(_fields.ValidateField(AamvaFields.IIN));
        }

        protected override void ParseBirthdate()
        {
            Regex regex;
            var regexList = new List<string>();
            // After '=', the named groups skip two expiry-year digits, take emm as the expiry
            // month, then read the birth year, birth month and birth day.
            regexList.Add(@"^;\d{6}\d{1,13}=\d{2}(?<emm>\d{2})(?<yyyy>\d{4})(?<mm>\d{2})(?<dd>\d{2})");
            foreach (var myRegex in regexList)
            {
                regex = new Regex(myRegex);
                var match = regex.Match(_track2);
                if (match.Success)
                {
                    var yyyy = match.Groups["yyyy"].Value;
                    var mm = match.Groups["mm"].Value;
                    var emm = match.Groups["emm"].Value;
                    var dd = match.Groups["dd"].Value;

                    var someDate = yyyy + mm + dd;

                    // When the birth month is above 12 but the expiry month is a real month, the
                    // expiry month is used instead; for example, expiry "2703" and birth
                    // "19851405" give 19850305.
                    if ((int.Parse(mm) > 12 && int.Parse(emm) <= 12))
                    {
                        someDate = yyyy + emm + dd;
                    }

                    DateTime birthdate;
                    if (DateTimeExtension.TryParseExact(someDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out birthdate))
                    {
                        _fields.Add(AamvaFields.Birthdate, birthdate.ToString("yyyyMMdd"));
                    }
                    // Returns after the first matching pattern; the AddFailed below runs only when
                    // no pattern matches.
                    return;
                }
            }
            AddFailed(AamvaFields.Birthdate);
        }

        protected override void ParseJurisdictionCode()
        {
            // The jurisdiction code is the first two word characters of track 1, and \w also
            // accepts digits and underscores.
            var regex = new Regex(@"^(\w{2})");
            var match = regex.Match(_track1);
            if (match.Success)
            {
                var mailJuridictionCode = match.Groups[1].Value.Trim();

                if (!string.IsNullOrEmpty(mailJuridictionCode))
                {
                    _fields.Add(AamvaFields.MailingJurisdictionCode, mailJuridictionCode);
                    return;
                }
            }
            AddFailed(AamvaFields.MailingJurisdictionCode);
        }
    }
}
