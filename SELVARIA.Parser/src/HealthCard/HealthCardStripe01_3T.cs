/*
 * Turns the three-track magnetic stripe of a health card into named fields. Parse splits the text
 * into tracks and checks that track 1 starts with "%B" and a digit. It then calls extractors that
 * each match track 1 with their own pattern. Each extractor either adds its field or records the
 * field as failed. Any format mismatch or exception gives null.
 */
using System;

namespace SELVARIA.HealthCard
{
    /// <summary>
    /// Health Card ID parser
    /// </summary>
    [HealthCardParserAttribute("Health Card", Priority = 1, Guid = "{388C5B41-3587-49DA-AFE3-FC24B2EBBDFB}")]  
    sealed class HealthCardStripe01_3T : HealthCardStipeBase, IParser
    {
        public ParserResult Parse(string normalizedText, string scannedText)
        {
            System.Diagnostics.Contracts.Contract.Requires(!String.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

            Init();

            try
            {
                // Singleline lets '.' cross line breaks, and the greedy groups put the splits at
                // the last two "?;" boundaries, so any '?' that ends track 3 stays inside _track3.
                var match = System.Text.RegularExpressions.Regex.Match(normalizedText, @"^(%B.+)\?(;.+)\?(;.+)$",
                    System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                if (match.Success)
                {
                    _track1 = match.Groups[1].Value;
                    _track2 = match.Groups[2].Value;
                    _track3 = match.Groups[3].Value;
                }
                else
                {
                    // Text without this three-track shape returns null and records no failure.
                    return null;
                }

                if (!ValidateFormat(new[] { _track1, _track2, _track3 }))
                {
                    return null;
                }

                // Each extractor matches track 1 again on its own, so a field that fails does not
                // stop the ones after it.
                ParseLicenseNumber();
                ParseName();
                ParseGender();
                ParseBirthdate();
                ParseIIN();
                ParseExpirationDate();
                ParseIssueDate();

                return CreateResult();
            }
            catch (Exception ex)
            {
                // Any exception, such as a duplicate key or a failed Int32.Parse, drops the fields
                // gathered so far and gives null.
                Error(System.Diagnostics.Debug.IndentLevel, ex);
                return null;
            }
        }

        protected override bool ValidateFormat(string[] tracks)
        {
            // Only track 1 is checked; tracks 2 and 3 pass as captured.
            var match = System.Text.RegularExpressions.Regex.Match(tracks[0], @"^%B\d");
            return match.Success;
        }

        protected override void ParseLicenseNumber()
        {
            // The number is the 10 characters after "%B" and six more; for example
            // "%BABCDEF0123456789^" gives "0123456789". A blank value counts as failed.
            var match = System.Text.RegularExpressions.Regex.Match(_track1, @"%B.{6}(?<lic>.{10})", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            if (match.Success)
            {
                string value = match.Groups["lic"].Value.Trim();
                if (!String.IsNullOrEmpty(value))
                {
                    _fields.Add(AamvaFields.LicenseNumber, value);
                    return;
                }
            }

            AddFailed(AamvaFields.LicenseNumber);
        }

        protected override void ParseName()
        {
            // The name sits between '^' marks, 16 characters after "%B", and is at most 26
            // characters long; '/' becomes '$', so "DOE/JOHN" is stored as "DOE$JOHN".
            var match = System.Text.RegularExpressions.Regex.Match(_track1,
                @"%B.{16}\^(?<name>[-a-zA-Z0-9,\$\s'\./]{1,26})\^", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            if (match.Success)
            {
                string value = match.Groups["name"].Value.Trim();
                if (!String.IsNullOrEmpty(value))
                {
                    _fields.Add(AamvaFields.Name, value.Replace("/", "$"));
                    return;
                }
            }

            AddFailed(AamvaFields.Name);
        }

        protected override void ParseExpirationDate()
        {
            // After the name the pattern expects a two-digit expiry year and month, the literal
            // "799", one sex digit and an eight-digit birth date.
            var match = System.Text.RegularExpressions.Regex.Match(_track1,
                @"%B.{16}\^(?<name>[-a-zA-Z0-9,\$\s'\./]{1,26})\^(?<eyy>\d{2})(?<emm>\d{2})799(?<sex>\d)(?<yyyy>\d{4})(?<mm>\d{2})(?<dd>\d{2}).*?",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            if (match.Success)
            {
                DateTime result;
                string yyyy = match.Groups["eyy"].Value;
                string mm = match.Groups["emm"].Value;
                // The expiry has no day group of its own, so the day is read from the birth date's
                // dd and passed through ValidateDaysInMonth.
                string dd = match.Groups["dd"].Value;

                // Two-digit years above 30 go to the 1900s and the rest to the 2000s: eyy "25",
                // emm "06" and dd "15" give "20250615", while "31" would give 1931.
                string prefix = Int32.Parse(yyyy) > 30 ? "19" : "20";

                yyyy = prefix + yyyy;

                dd = DateTimeExtension.ValidateDaysInMonth(yyyy, mm, dd);

                if (DateTimeExtension.TryParseExact(yyyy + mm + dd, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out result))
                {
                    _fields.Add(AamvaFields.ExpirationDate, result.ToString("yyyyMMdd"));
                    return;
                }
            }

            AddFailed(AamvaFields.ExpirationDate);
        }

        protected override void ParseBirthdate()
        {
            // This pattern has no IgnoreCase and allows any number of '^', including none, before
            // the name; the birth year already has four digits, so no century is guessed.
            var match = System.Text.RegularExpressions.Regex.Match(_track1,
                @"%B.{16}\^*(?<name>[-a-zA-Z0-9,\$\s'\./]{1,26})\^(?<eyy>\d{2})(?<emm>\d{2})799(?<sex>\d)(?<yyyy>\d{4})(?<mm>\d{2})(?<dd>\d{2}).*?");

            if (match.Success)
            {
                DateTime result;
                string yyyy = match.Groups["yyyy"].Value;
                string mm = match.Groups["mm"].Value;
                string dd = match.Groups["dd"].Value;

                if (DateTimeExtension.TryParseExact(yyyy + mm + dd, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out result))
                {
                    _fields.Add(AamvaFields.Birthdate, result.ToString("yyyyMMdd"));
                    return;
                }
            }

            AddFailed(AamvaFields.Birthdate);
        }

        protected override void ParseGender()
        {
            var match = System.Text.RegularExpressions.Regex.Match(_track1,
                @"%B.{16}\^*(?<name>[-a-zA-Z0-9,\$\s'\./]{1,26})\^(?<eyy>\d{2})(?<emm>\d{2})799(?<sex>\d)(?<yyyy>\d{4})(?<mm>\d{2})(?<dd>\d{2}).*?");

            // When the pattern fails to match, no gender is added and no failure is recorded,
            // unlike the other extractors.
            if (match.Success)
            {
                string value = match.Groups["sex"].Value;
                if (!String.IsNullOrEmpty(value))
                {
                    _fields.Add(AamvaFields.Gender, value);
                }
                else
                {
                    AddFailed(AamvaFields.Gender);
                }
            }
        }

        private void ParseIssueDate()
        {
            // The issue date is read after the birth date and seven skipped characters, as yyMMdd;
            // for example "150320" becomes "20150320" through the same 30 pivot.
            var match = System.Text.RegularExpressions.Regex.Match(_track1,
                @"%B.{16}\^*(?<name>[-a-zA-Z0-9,\$\s'\./]{1,26})\^(?<eyy>\d{2})(?<emm>\d{2})799(?<sex>\d)(?<yyyy>\d{4})(?<mm>\d{2})(?<dd>\d{2}).{7}(?<iyy>\d{2})(?<imm>\d{2})(?<idd>\d{2})");

            if (match.Success)
            {
                DateTime result;
                string yyyy = match.Groups["iyy"].Value;
                string mm = match.Groups["imm"].Value;
                string dd = match.Groups["idd"].Value;

                string prefix = Int32.Parse(yyyy) > 30 ? "19" : "20";

                yyyy = prefix + yyyy;

                if (DateTimeExtension.TryParseExact(yyyy + mm + dd, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out result))
                {
                    _fields.Add(AamvaFields.IssueDate, result.ToString("yyyyMMdd"));
                    return;
                }
            }

            AddFailed(AamvaFields.IssueDate);
        }
    }
}
