using System;
using System.Linq;

namespace SELVARIA.AnsiD20
{
    /// <summary>
    /// The countries of the AAMVA jurisdiction codes, named as the ISO3166codes resource names them.
    /// </summary>
    public static class JC
    {
        private static readonly string[] canada = { "AB", "BC", "MB", "NB", "NF", "NL", "LB", "NS", "NT", "NU", "ON", "PE", "QC", "SK", "YT" };

        private static readonly string[] usa = {
            "AK", "AL", "AR", "AZ", "CA", "CO", "CT", "DC", "DE", "FL", "GA", "HI", "IA", "ID", "IL", "IN", "KS", "KY",
            "LA", "MA", "MD", "ME", "MI", "MN", "MO", "MS", "MT", "NC", "ND", "NE", "NH", "NJ", "NM", "NV", "NY", "OH",
            "OK", "OR", "PA", "RI", "SC", "SD", "TN", "TX", "UT", "VA", "VT", "WA", "WI", "WV", "WY" };

        /// <summary>The country of a jurisdiction code; empty when the code is not known.</summary>
        public static string GetCountry(string jc)
        {
            if (usa.Contains(jc))
                return ISO3166Alpha3Converter.ToCountry("USA");
            if (canada.Contains(jc))
                return ISO3166Alpha3Converter.ToCountry("CAN");
            return String.Empty;
        }
    }
}
