/*
 * Parses three-track magnetic stripe text whose track 2 holds two extra characters between the
 * leading ';' and the "636" prefix. The text is split on line breaks, and blank or one-character
 * rows are dropped. The tracks are then checked, the two characters are cut from track 2, and the
 * base field parsers run in a fixed order; any exception yields null.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics.Contracts;
using System.Diagnostics;

namespace SELVARIA.MagneticStripe
{
	[MagneticStripeParser("AAMVA DL/ID 2000 AR", Priority = 2, Guid = "{A502641B-34A5-46BF-BC71-B55E81450069}")]
	sealed class AamvaStripe018_3T : AamvaStipeBase, IParser
	{
		public ParserResult Parse(string normalizedText, string scannedText)
		{
			Contract.Requires(!String.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

			Init();
			try
			{
				var rows = Regex.Split(normalizedText, "\r\n|\n\n|\r|\n");
				// Rows made only of whitespace are dropped too, and each kept row loses
				// surrounding spaces and double quotes.
				var tracks = rows.Where(s => s.Length > 1).Where(t => (!((string.IsNullOrEmpty(t.Replace("\r", "").Replace("\n", "").Trim()))))).Select(t => t.Trim(new char[]{' ', '"'})).ToArray();
				if (!ValidateFormat(tracks)) return null;
				_track1 = tracks[0];
				// For example ";XY636014..." becomes ";636014...", so the base parsers see a track
				// 2 that starts with ";636".
				_track2 = ';' + tracks[1].Substring(2);//trim "scrambling header"
				_track3 = tracks[2];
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
			// Track 2 needs at least five characters with "636" starting at index 2. Track 1 must
			// start with '%' and two letters, and one starting with "%B" and a digit is rejected.
			if (tracks.Length < 3 || tracks[1].Length < 5) return false;
			if (tracks[1][0] != ';') return false;
			if (tracks[1][2] != '6') return false;
			if (tracks[1].Substring(2, 3) != "636") return false;
			Match match = Regex.Match(tracks[0], @"^%[A-Za-z]{2}");
			if (!match.Success) return false;
			match = Regex.Match(tracks[0], @"^%B\d");
			if (match.Success) return false;
			return true;
		}
	}
}
