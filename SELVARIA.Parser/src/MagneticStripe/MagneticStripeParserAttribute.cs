/*
 * Marks a magnetic stripe parser class with its version, set once through the constructor;
 * ParserType is fixed to the AAMVA magnetic stripe kind, while Priority, CountryCode, JC and Guid
 * are optional named arguments.
 */
using System;

namespace SELVARIA.MagneticStripe
{
    /// <summary>
    /// One per magnetic stripe parser class and not inherited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    sealed class MagneticStripeParserAttribute : Attribute, IParserAttribute
    {
        private readonly string _version;

        public MagneticStripeParserAttribute(string version)
        {
            _version = version;
        }

        public string Version
        {
            get { return _version; }
        }

        /// <summary>
        /// Zero unless the attribute usage sets it.
        /// </summary>
        public int Priority { get; set; }

        public ParserType ParserType
        {
            get { return ParserType.AamvaMagneticStripe; }
        }

        public string CountryCode { get; set; }

        public string JC { get; set; }

        public string Guid { get; set; }
    }
}
