/*
 * Parses a single-line magnetic stripe text holding three tracks and overrides four base field
 * parsers for this layout. Parse cuts the text into tracks with one regex, validates tracks 1 and
 * 2, then runs the field parsers in a fixed order; a failed match or any exception yields null. In
 * track 2, after the second '=', come a two-digit expiration year and month, then the birthdate as
 * yyyyMMdd. The overrides read the license number, birthdate and expiration date from track 2, and
 * the postal code from track 3.
 */
using System;
using System.Text.RegularExpressions;
using System.Diagnostics.Contracts;
using System.Diagnostics;
using System.Globalization;

namespace SELVARIA.MagneticStripe
{
	[MagneticStripeParser("AAMVA DL/ID 2000", Priority = 1, Guid = "{ECD9C723-B41D-4CB7-B09F-F46B9DCC2C5B}")]
	sealed class AamvaStripe019_3T : AamvaStipeBase, IParser
	{
		public ParserResult Parse(string normalizedText, string scannedText)
		{
			Contract.Requires(!String.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
			Init();
			try
			{
				// Without RegexOptions.Singleline, '.' does not match '\n', so text that still
				// spans several lines fails to match and null is returned.
				var match = Regex.Match(normalizedText, @"^(%.+)\?(;.+)\?(%.+)$", RegexOptions.Compiled);
				if (match.Success)
				{
					_track1 = match.Groups[1].Value;
					_track2 = match.Groups[2].Value;
					_track3 = match.Groups[3].Value;
				}
				else return null;
				if (!ValidateFormat(new string[] { _track1, _track2, _track3 })) return null;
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
			catch (Exception exc)
			{
				Error(Debug.IndentLevel, exc);
				return null;
			}
		}

		protected override bool ValidateFormat(string[] tracks)
		{
			// No length check is made here; a track 2 shorter than four characters makes Substring
			// throw, and the catch in Parse returns null.
			if(tracks[1][0] != ';') return false;
			if (tracks[1][1] != '6') return false;
			if (tracks[1].Substring(1, 3) != "636") return false;

      Match match = Regex.Match(tracks[0], @"^%B\d");
			if (match.Success) return false;
			return true;
		}

    protected override void ParsePostalCode()
    {
      // Takes five to nine digits after '%' and two more characters. A nine-digit code such as
      // "123456789" becomes "12345-6789"; other lengths are kept as read.
      var match = Regex.Match(_track3, @"^%.{2}(?<postalcode>\d{5,9})");
      if (match.Success)
      {
        var postalcode = match.Groups["postalcode"].Value.Trim();
        if (!(string.IsNullOrEmpty(postalcode)))
        {
          if (postalcode.Length == 9)
            postalcode = postalcode.Insert(5, "-");
          _fields.Add(AamvaFields.MailingPostalCode, postalcode);
          return;
        }
      }
      AddFailed(AamvaFields.MailingPostalCode);
    }

    protected override void ParseLicenseNumber()
    {
      // After ';' and six digits, any one non-digit separator is accepted. The number is the
      // digits before '=' plus up to five digits that follow the twelve date digits;
      // ";636021=123456789=25051980011542" gives "12345678942".
      var match = Regex.Match(_track2, @"^;\d{6}[\D\W](\d{1,13})=.{12}(\d{0,5})");
      if (match.Success)
      {
        var licensenumber = (match.Groups[1].Value + match.Groups[2].Value).Trim();
        if (!(string.IsNullOrEmpty(licensenumber)))
        {
          _fields.Add(AamvaFields.LicenseNumber, licensenumber);
          return;
        }
      }
      AddFailed(AamvaFields.LicenseNumber);
    }

    protected override void ParseBirthdate()
    {
      // Unlike the license number pattern, the separator after the six digits must be '='.
      var match = Regex.Match(_track2, @"^;\d{6}=\d{1,13}=\d{2}(?<emm>\d{2})(?<yyyy>\d{4})(?<mm>\d{2})(?<dd>\d{2})");
      if (match.Success)
      {
        DateTime bd;
        var yyyy = match.Groups["yyyy"].Value;
        var mm = match.Groups["mm"].Value;
        var emm = match.Groups["emm"].Value;
        // With no unnamed groups, named groups are numbered in order of appearance, so group 4 is
        // dd.
        var dd = match.Groups[4].Value;
        var date = yyyy + mm + dd;
        // A birth month above 12 is replaced by the expiration month when that one is 12 or less;
        // "2503" followed by "19801315" gives 19800315.
        if (int.Parse(mm) > 12 && int.Parse(emm) <= 12)
        {
          date = yyyy + emm + dd;
        }
        if (DateTimeExtension.TryParseExact(date, "yyyyMMdd", null, DateTimeStyles.None, out bd))
        {
          _fields.Add(AamvaFields.Birthdate, bd.ToString("yyyyMMdd"));
          return;
        }
      }
      AddFailed(AamvaFields.Birthdate);

    }

    protected override void ParseExpirationDate()
    {
      // Group 1 is the two-digit expiration year and group 2 its month. After the skipped birth
      // year, groups 3 and 4 are the birth month and day, read into dd and ydd.
      var match = Regex.Match(_track2, @"^;\d{6}=\d{1,13}=(\d{2})(\d{2})\d{4}(\d{2})(\d{2})");
      if (match.Success)
      {
        DateTime bd;
        var yyyy = match.Groups[1].Value;
        var mm = match.Groups[2].Value;
        var dd = match.Groups[3].Value;
        var ydd = match.Groups[4].Value; //alternative last day of the month
        var imm = int.Parse(mm);
        // A zero month or year, or a month over 12 that is not 77, 88 or 99, is marked failed.
        if (imm == 0 || int.Parse(yyyy) == 0 || (imm > 12 && imm != 77 && imm != 88 && imm != 99))
        {
          AddFailed(AamvaFields.ExpirationDate);
          return;
        }
        // The two-digit year gets the current century in front: in 2025 the century is 20, so "25"
        // becomes "2025".
        var century = DateTime.Now.Year / 100;
        yyyy = century.ToString(CultureInfo.InvariantCulture) + yyyy;
        switch (mm)
        {
          case "77":
            {
              // Month 77 maps to DateTime.MaxValue, written as 99991231.
              _fields.Add(AamvaFields.ExpirationDate, DateTime.MaxValue.ToString("yyyyMMdd"));
              return;
            }
          case "88":
            {
              string datestr = yyyy + dd + "01";
              if (DateTimeExtension.TryParseExact(datestr, "yyyyMMdd", null, DateTimeStyles.None, out bd))
              {
                // Month 88: the last day of the birth month.
                bd = bd.AddMonths(1).AddDays(-1);
                _fields.Add(AamvaFields.ExpirationDate, bd.ToString("yyyyMMdd"));
                return;
              }
              AddFailed(AamvaFields.ExpirationDate);
              return;
            }
          case "99":
            {
              // Month 99 builds the date from the expiration year, the birth month held in dd, and
              // a day from ValidateDaysInMonth given ydd.
              var validday = DateTimeExtension.ValidateDaysInMonth(yyyy, dd, ydd);
              string datestr = yyyy + dd + validday;
              if (DateTimeExtension.TryParseExact(datestr, "yyyyMMdd", null, DateTimeStyles.None, out bd))
              {
                _fields.Add(AamvaFields.ExpirationDate, bd.ToString("yyyyMMdd"));
                return;
              }
              AddFailed(AamvaFields.ExpirationDate);
              return;
            }
        }
        // Ordinary months use the expiration month with a day from ValidateDaysInMonth. For
        // ";636021=123456789=250519800115" that is year 2025, month 05, and
        // ValidateDaysInMonth("2025", "05", "15").
        var validday2 = DateTimeExtension.ValidateDaysInMonth(yyyy, mm, ydd);
        if (
          DateTimeExtension.TryParseExact(yyyy + mm + validday2, "yyyyMMdd", null, DateTimeStyles.None, out bd))
        {
          _fields.Add(AamvaFields.ExpirationDate, bd.ToString("yyyyMMdd"));
          return;
        }
      }
      AddFailed(AamvaFields.ExpirationDate);
    }
	}
}
