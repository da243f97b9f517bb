/*
 * Parses a three-track Canadian AAMVA DL/ID 2000 magnetic stripe into named fields. Parse calls
 * Init, splits the text on '?' into tracks, runs each field parser in a fixed order and returns
 * CreateResult. The overrides here read track 3 at fixed offsets or by regex, and track 1 by
 * regex. Any exception, such as a duplicate key in _fields, makes Parse return null after calling
 * Error.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Text.RegularExpressions;

namespace SELVARIA.MagneticStripe
{
	[MagneticStripeParser("AAMVA DL/ID 2000 Canada",
	Priority = 2,
	Guid = "{7A9D047E-6169-4268-BDD6-8E5D93957CFE}",
	CountryCode = "CAN")]
	sealed class AamvaStripe014_3T : AamvaStipeBase, IParser
	{

		[ContractVerification(false)]
		public ParserResult Parse(string normalizedText, string scannedText)
		{
			Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

			Init();
			try
			{
				// Pieces that are empty once CR and LF are removed are dropped, so a trailing "?"
				// or line breaks between tracks don't count; with fewer than three pieces left the
				// text is rejected, and pieces beyond the third are ignored.
				var tracks = Regex.Split(normalizedText, @"\?", RegexOptions.IgnoreCase)
					.Where(t => !string.IsNullOrEmpty(t.Replace("\r", "").Replace("\n", ""))).ToArray();
				if (tracks.Length >= 3)
				{
					_track1 = tracks[0].Trim();
					_track2 = tracks[1].Trim();
					_track3 = tracks[2].Trim();
				}
				else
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

		/// <summary>
		/// Accepts only when track 2 starts with ';' then "636"; a track 2 that begins ";6" but is
		/// shorter than four characters throws.
		/// </summary>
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
			return true;
		}

		protected override void ParseGender()
		{
			// Track 3 fixed layout: [15..16] class, [17..26] restrictions, [27..30] endorsements,
			// [31] gender, [32..34] height, [35..37] weight, [38..40] hair, [41..43] eyes. Each
			// length test equals the slice end, so Substring stays in range; of these fields only
			// gender is recorded as failed when absent.
			if (_track3.Length >= 32)
			{
				var value = _track3[31].ToString().Trim();
				if (!string.IsNullOrEmpty(value) && ValidateGender(value))
				{
					_fields.Add(AamvaFields.Gender, value);
					return;
				}
			}
			AddFailed(AamvaFields.Gender);
		}
		protected override void ParseHeight()
		{
			if (_track3.Length >= 35)
			{
				var value = _track3.Substring(32, 3).Trim();
				if (!string.IsNullOrEmpty(value) && ValidateHeigth(value))
				{
					_fields.Add(AamvaFields.HeightFT, value);
				}
			}
		}
		protected override void ParseWeight()
		{
			if (_track3.Length >= 38)
			{
				var value = _track3.Substring(35, 3).Trim();
				if (!string.IsNullOrEmpty(value) && ValidateWeight(value))
				{
					_fields.Add(AamvaFields.WeightLBS, value);
				}
			}
		}
		protected override void ParseEyeColor()
		{
			if (_track3.Length >= 44)
			{
				var value = _track3.Substring(41, 3).Trim();
				if (!string.IsNullOrEmpty(value) && ValidateEyeColor(value))
				{
					_fields.Add(AamvaFields.EyeColor, value);
				}
			}
		}
		protected override void ParseHairColor()
		{
			if (_track3.Length >= 41)
			{
				var value = _track3.Substring(38, 3).Trim();
				if (!string.IsNullOrEmpty(value) && ValidateHairColor(value))
				{
					_fields.Add(AamvaFields.HairColor, value);
				}
			}
		}
		protected override void ParseEndorsements()
		{
			if (_track3.Length >= 31)
			{
				var value = _track3.Substring(27, 4).Trim();
				if (!string.IsNullOrEmpty(value))
				{
					_fields.Add(AamvaFields.EndorsementsCode, value);
				}
			}
		}
		protected override void ParseRestrictions()
		{
			if (_track3.Length >= 27)
			{
				var value = _track3.Substring(17, 10).Trim();
				if (!string.IsNullOrEmpty(value))
				{
					_fields.Add(AamvaFields.RestrictionCode, value);
				}
			}
		}
		protected override void ParseClass()
		{
			if (_track3.Length >= 17)
			{
				var value = _track3.Substring(15, 2).Trim();
				if (!string.IsNullOrEmpty(value))
				{
					_fields.Add(AamvaFields.ClassificationCode, value);
				}
			}
		}

		protected override void ParsePostalCode()
		{
			// Takes the first '%' or '#', skips two characters, then captures 4 to 11 uppercase
			// letters, digits or whitespace. After trimming, a six-character code is split, as in
			// "K1A0B1" -> "K1A 0B1".
			var match = Regex.Match(_track3, @"[%#].{2}(?<postCode>[A-Z\s0-9]{4,11})+?");
			if (match.Success)
			{
				var value = match.Groups["postCode"].Value.Trim();
				if (!string.IsNullOrEmpty(value))
				{
					if (value.Length == 6)
					{
						value = value.Insert(3, " ");
					}
					_fields.Add(AamvaFields.MailingPostalCode, value);
					return;
				}
			}
			AddFailed(AamvaFields.MailingPostalCode);
		}

		protected override void ParseJurisdictionCode()
		{
			// Track 1 must start with '%'; the next two word characters are the jurisdiction, e.g.
			// "%ABCITY..." gives "AB".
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

		protected override void ParseAddress()
		{
			// The address group is optional, so a match can still leave value empty and record a
			// failure. Runs of characters other than word characters and '-' collapse to one
			// space, e.g. "12 MAIN ST,$APT 4" becomes "12 MAIN ST APT 4".
			var match = Regex.Match(_track1, @"(?<jc>\w{2})(?<city>[-\w\s'\.]{2,13})\^*(?<name>[-a-zA-Z0-9,\$\s\.']{1,35})\^*(?<address>[-a-zA-Z0-9,#\$\s]{1,})?");
			if (match.Success)
			{
				var value = match.Groups["address"].Value.Trim();
				value = Regex.Replace(value, @"[^-\w]+", " ");
				if (!string.IsNullOrEmpty(value))
				{
					_fields.Add(AamvaFields.MailingAddress, value);
					return;
				}
			}
			AddFailed(AamvaFields.MailingAddress);
		}
	}
}
