using System.Linq;
using System.Text.RegularExpressions;
using SELVARIA.HealthCard;

namespace SELVARIA.MagneticStripe
{
    /// <summary>
    /// Base of the AAMVA magnetic stripe parsers, with a default for every step in the standard
    /// 3-track layout: track 1 "%" jurisdiction, city, "^" name "^" address "^"; track 2 ";" IIN,
    /// number "=" expiry YYMM, birth date CCYYMMDD and number overflow; track 3 "%" two version
    /// characters, the postal code (11), then the fixed part: class (2), restrictions (10),
    /// endorsements (4), sex, height (3), weight (3), hair (3) and eyes (3). The health card base
    /// reads tracks 2 and 3 and the address the same way; _offset shifts the fixed part.
    /// </summary>
    internal abstract class AamvaStipeBase : HealthCardStipeBase
    {
        protected int _offset;

        protected override bool ValidateFormat(string[] tracks)
        {
            // A "%B" and a digit on track 1 is a financial-style layout, not AAMVA.
            return tracks.Length >= 3
                && Regex.IsMatch(tracks[0], @"^%[A-Z]{2}")
                && tracks[1].StartsWith(";6")
                && "%#+".Contains(tracks[2][0]);
        }

        protected override void ParseName()
        {
            var match = Regex.Match(_track1, @"^%\w{2}[-\w\s'\.]{1,13}\^(?<name>[-A-Z0-9,\$\s\.']{1,35})");
            var name = match.Groups["name"].Value.Trim();
            if (name.Length > 0)
                _fields.Add(AamvaFields.Name, name);
            else
                AddFailed(AamvaFields.Name);
        }

        protected override void ParseLicenseNumber()
        {
            var match = Regex.Match(_track2, @"^;\d{6}(\d{1,13})=.{12}(\d{0,5})");
            if (match.Success)
                _fields.Add(AamvaFields.LicenseNumber, match.Groups[1].Value + match.Groups[2].Value);
            else
                AddFailed(AamvaFields.LicenseNumber);
        }

        protected override void ParseIIN()
        {
            var match = Regex.Match(_track2, @"^;(\d{6})");
            if (match.Success)
                _fields.Add(AamvaFields.IIN, match.Groups[1].Value);
            else
                AddFailed(AamvaFields.IIN);
        }

        /// <summary>
        /// The trimmed field at start (shifted by _offset) of the fixed part of track 3, which
        /// begins 13 characters after its last "+", "%" or "#"; empty when the track is shorter.
        /// </summary>
        protected string FixedField(int start, int length)
        {
            var fixedPart = Regex.Match(_track3, @"^.*[+%#].{13}(?<fixed>.+)$").Groups["fixed"].Value;
            start += _offset;
            return fixedPart.Length >= start + length ? fixedPart.Substring(start, length).Trim() : string.Empty;
        }

        private void AddFixed(string field, string value, bool valid, bool required)
        {
            if (value.Length > 0 && valid)
                _fields.Add(field, value);
            else if (required)
                AddFailed(field);
        }

        protected virtual void ParseClass()
        {
            AddFixed(AamvaFields.ClassificationCode, FixedField(0, 2), true, true);
        }

        protected virtual void ParseRestrictions()
        {
            AddFixed(AamvaFields.RestrictionCode, FixedField(2, 10), true, true);
        }

        protected virtual void ParseEndorsements()
        {
            AddFixed(AamvaFields.EndorsementsCode, FixedField(12, 4), true, true);
        }

        protected override void ParseGender()
        {
            var gender = FixedField(16, 1);
            AddFixed(AamvaFields.Gender, gender, ValidateGender(gender), true);
        }

        protected override void ParseHeight()
        {
            var height = FixedField(17, 3);
            AddFixed(AamvaFields.HeightFT, height, ValidateHeigth(height), false);
        }

        protected override void ParseWeight()
        {
            var weight = FixedField(20, 3);
            AddFixed(AamvaFields.WeightLBS, weight, ValidateWeight(weight), false);
        }

        protected virtual void ParseHairColor()
        {
            var color = FixedField(23, 3);
            AddFixed(AamvaFields.HairColor, color, ValidateHairColor(color), false);
        }

        protected virtual void ParseEyeColor()
        {
            var color = FixedField(26, 3);
            AddFixed(AamvaFields.EyeColor, color, ValidateEyeColor(color), false);
        }
    }
}
