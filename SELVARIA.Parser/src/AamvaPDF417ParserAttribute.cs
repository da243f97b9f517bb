using System;

namespace SELVARIA
{
    /// <summary>
    /// One per parser class and not inherited, so a subclass does not get its base's registration.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    sealed class AamvaPDF417ParserAttribute : Attribute, IParserAttribute
    {
        /// <summary>
        /// Version holds the display label passed in, not a number.
        /// </summary>
        private readonly String _version;

        public AamvaPDF417ParserAttribute(String version)
        {
            _version = version;
        }

        public String Version
        {
            get { return _version; }
        }

        public int Priority
        {
            get;
            set;
        }

        public ParserType ParserType
        {
            // Fixed to the PDF417 type whatever the constructor argument.
            get { return ParserType.AamvaPDF417; }
        }

        /// <summary>
        /// Gets or sets the country code.
        /// </summary>
        /// <value>The country code.</value>
        public string CountryCode { get; set; }
        /// <summary>
        /// Gets or sets the JC specific to issuing authority.
        /// </summary>
        /// <value>The JC.</value>
        public string JC { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        public string Guid { get; set; }
    }
}
