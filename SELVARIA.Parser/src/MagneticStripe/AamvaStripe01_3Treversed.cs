/*
 * Parses three-track magnetic stripe text whose lines come in reverse order: the first kept row is
 * treated as track 3 and the third as track 1. The text is split on line breaks, and rows of one
 * character or less are dropped. The order is then checked and the base field parsers run in a
 * fixed order; any exception yields null.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics.Contracts;
using System.Diagnostics;

namespace SELVARIA.MagneticStripe
{
	[MagneticStripeParser("AAMVA DL/ID 2000", Priority = 2, Guid = "{D41A226D-F666-445f-BFC0-A0BCEE0841E8}")]
	sealed class AamvaStripe01_3Treversed : AamvaStipeBase, IParser
	{
		public ParserResult Parse(string normalizedText, string scannedText)
		{
			Contract.Requires(!String.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

			Init();
			try
			{
				var rows = Regex.Split(normalizedText, "\r\n|\n\n|\r|\n");
				// Kept rows are not trimmed, so a leading space on the second or third row makes
				// the prefix checks fail.
				var tracks = rows.Where(s => s.Length > 1).Where(t => (!(String.IsNullOrEmpty(t.Replace("\r", "").Replace("\n", ""))))).ToArray();
				if (!ValidateFormat(tracks)) return null;
				_track1 = tracks[2];
      			_track2 = tracks[1];
                _track3 = tracks[0];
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
			// The middle row must start with ";636" and the third row with '%' and two letters. A
			// third row starting with "%B" and a digit is rejected, and rows after the third are
			// ignored.
			if (tracks.Length < 3 || tracks[1].Length < 4) return false;
			if (tracks[1][0] != ';') return false;
			if (tracks[1][1] != '6') return false;
			if (tracks[1].Substring(1, 3) != "636") return false;
			Match match = Regex.Match(tracks[2], @"^%[A-Za-z]{2}");
			if (!match.Success) return false;
			match = Regex.Match(tracks[2], @"^%B\d");
			if (match.Success) return false;
			return true;
		}
	}
}
