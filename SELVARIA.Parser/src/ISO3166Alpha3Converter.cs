using System;
using System.Collections.Generic;
using System.Linq;

namespace SELVARIA
{
    /// <summary>
    /// Converts between country names and ISO 3166 alpha-3 codes, read from the ISO3166codes
    /// resource (one "code&lt;TAB&gt;name" line per country).
    /// </summary>
    public static class ISO3166Alpha3Converter
    {
        private static readonly Dictionary<string, string> _countries = ReadCodes()
            .ToDictionary(parts => parts[0], parts => parts[1]);

        private static IEnumerable<string[]> ReadCodes()
        {
            return from line in CommonAccessCardResources.ISO3166codes.Split('\n')
                   let parts = line.Trim('\r').Split('\t')
                   where parts.Length > 1
                   select parts;
        }

        /// <summary>The alpha-3 code of a country name, compared without case; empty when unknown.</summary>
        public static string ToCode(string country)
        {
            return _countries.Where(pair => String.Equals(pair.Value, country, StringComparison.OrdinalIgnoreCase))
                             .Select(pair => pair.Key).FirstOrDefault() ?? String.Empty;
        }

        /// <summary>The country name of an alpha-3 code; empty when unknown.</summary>
        public static string ToCountry(string code)
        {
            string country;
            return _countries.TryGetValue((code ?? String.Empty).ToUpperInvariant(), out country) ? country : String.Empty;
        }

        public static bool IsValid(string code)
        {
            return !String.IsNullOrEmpty(code) && _countries.ContainsKey(code.ToUpperInvariant());
        }
    }
}
