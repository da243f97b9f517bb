/*
 * Splits normalized text into tracks and accepts it only when the first two match the expected
 * two-track layout. It then runs the inherited field parsers on those tracks and builds the
 * result; any exception yields null.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Text.RegularExpressions;
using System.Linq;

namespace SELVARIA.MagneticStripe
{
    [MagneticStripeParser("AAMVA DL/ID 2000", Priority = 2, Guid = "{4017DE15-34C9-4e00-9D0B-EF8AE629B4D6}")]
    internal sealed class AamvaStripe01_2T : AamvaStipeBase, IParser
    {
        #region Public Methods

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
			
            Init();
            try
            {
                // Splits on any line break, with a blank line counting as one break; lines of one
                // character or fewer are dropped.
                var lines = Regex.Split(normalizedText, "\r\n|\n\n|\r|\n");
                var tracks = lines.Where(s=>s.Length > 1).Where(t => !string.IsNullOrEmpty(t.Replace("\r", "").Replace("\n", ""))).ToArray();

                // Fewer than two tracks or a failed check returns null, and only the first two
                // tracks are used.
                if (tracks.Length < 2 || !ValidateFormat(tracks))
                    return null;
                _track1 = tracks[0];
                _track2 = tracks[1];

                ParseLicenseNumber();
                ParseName();
                ParseAddress();
                ParseBirthdate();
                ParseJurisdictionCode();
                ParseCity();
                ParseIIN();
                ParseExpirationDate();

                return CreateResult();
            }
            catch (Exception ex)
            {
                Error(Debug.IndentLevel, ex);
                return null;
            }
        }

        /// <summary>
        /// The second track must start with ';636'. The first must start with '%' and two letters,
        /// but not with '%B' followed by a digit; e.g. '%CAANYTOWN' passes.
        /// </summary>
        protected override bool ValidateFormat(string[] tracks)
        {
            if (tracks[1][0] != ';')
                return false;

            if (tracks[1][1] != '6')
                return false;

            if (tracks[1].Substring(1, 3) != "636")
                return false;

            var match = Regex.Match(tracks[0], @"^%[A-Za-z]{2}");
            if (!match.Success)
                return false;

            match = Regex.Match(tracks[0], @"^%B\d");
            if (match.Success)
                return false;

            return true;
        }

        #endregion
    }
}
