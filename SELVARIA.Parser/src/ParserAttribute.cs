/*
 * Declares the metadata an IParser implementation exposes and the ParserType values it can name.
 * ParserType is a bit-flag set, so values combine with bitwise OR and can be tested per bit.
 */
using System;
using System.Runtime.InteropServices;

namespace SELVARIA
{
    /// <summary>
    /// Metadata declaring the attributes of an implementation of IParser
    /// </summary>
    public interface IParserAttribute
    {
        int Priority { get; }
        string Version { get; }
        string Guid { get; }
        ParserType ParserType { get; }

        string CountryCode { get; }
        string JC { get; }
    }

    [Flags]
    public enum ParserType
    {
        Unknown = 0,
        AamvaMagneticStripe = 1,
        AamvaPDF417 = 2,
        HealthCard = 4,
        CommonAccessCard = 8,
        MRZ = 16,
        /// <summary>
        /// Aamva is 1 | 2 = 3, matching either AAMVA format.
        /// </summary>
        Aamva = AamvaMagneticStripe | AamvaPDF417,
        /// <summary>
        /// All is 8 | 1 | 2 | 4 | 16 = 31.
        /// </summary>
        All = CommonAccessCard | AamvaMagneticStripe | AamvaPDF417 | HealthCard | MRZ,
    }
}
