/*
 * Parses a three-track AAMVA DL/ID 2000 magnetic stripe into named fields. Parse calls Init,
 * splits the text into tracks with one regex and checks them with ValidateFormat. It then runs the
 * field parsers in order and returns CreateResult; any exception yields null after Error.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
	[MagneticStripeParser("AAMVA DL/ID 2000",
	Priority = 1,
	Guid = "{40062604-E4AE-40F2-9496-BAF1AEBFA272}")]
	sealed class AamvaStripe015_3T : AamvaStipeBase, IParser
	{
		public AamvaStripe015_3T()
		{
			_offset = 1;
		}
		[ContractVerification(false)]
		public ParserResult Parse(string normalizedText, string scannedText)
		{
			Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

			Init();
			try
			{
				// '.' does not match '\n' here, so text with line breaks fails and returns null;
				// the greedy groups put any extra '?' inside the earlier tracks.
				var match = Regex.Match(normalizedText, @"^(%.+)\?(;.+)\?(#.+)$", RegexOptions.IgnoreCase);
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

				if (!ValidateFormat(new[] { _track1, _track2, _track3 }))
				{
					return null;
				}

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
			catch (Exception e)
			{
				Error(Debug.IndentLevel, e);
				return null;
			}
		}

		protected override void ParseClass()
		{
			// The greedy '.*' finds the last '+', '%' or '#'; 13 characters after it are skipped,
			// and the class is characters 1..2 of the rest, which must be longer than 2.
			var match = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$");
			if (match.Success)
			{
				var fixedData = match.Groups["fixed"].Value;
				if (fixedData.Length > 2)
				{
					var value = fixedData.Substring(1, 2).Trim();
					if (!string.IsNullOrEmpty(value))
					{
						_fields.Add(AamvaFields.ClassificationCode, value);
						return;
					}
				}
			}
			AddFailed(AamvaFields.ClassificationCode);
		}
		protected override bool ValidateFormat(string[] tracks)
		{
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

			var match = Regex.Match(tracks[0], @"^%B\d");
			if (match.Success)
			{
				return false;
			}	// this is AAMVA 2000 and does not expect maiden name on track 1
			return true;
		}
		protected override void ParsePostalCode()
		{
			// After '#' and three more characters, 5 to 9 word or whitespace characters are taken;
			// a trimmed nine-character value gets a hyphen, e.g. "123456789" -> "12345-6789".
			var match = Regex.Match(_track3, @"^#.{3}(?<postalcode>[\w\s\d]{5,9})");
			if (match.Success)
			{
				var value = match.Groups["postalcode"].Value.Trim();
				if (!string.IsNullOrEmpty(value))
				{
					if (value.Length == 9)
					{
						value = value.Insert(5, "-");
					}
					_fields.Add(AamvaFields.MailingPostalCode, value);
					return;
				}
			}
			AddFailed(AamvaFields.MailingPostalCode);
		}
	}
}
