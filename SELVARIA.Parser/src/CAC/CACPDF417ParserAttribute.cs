/*
 * Marks a class as a Common Access Card barcode parser. The version string is fixed at
 * construction, the parser type is always CommonAccessCard, and Priority and Guid are set as named
 * attribute arguments.
 */
using System;

namespace SELVARIA.CAC
{
    [AttributeUsage (AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class CACPDF417ParserAttribute : Attribute, IParserAttribute
    {
        private readonly string _version;

        public CACPDF417ParserAttribute (string version)
        {
            this._version = version;
        }

        public string Version {
            get {
                return _version;
            }
        }

        public int Priority { get; set; }

        public ParserType ParserType {
            get {
                return ParserType.CommonAccessCard;
            }
        }

        public string CountryCode { get; private set; }

        public string JC { get; private set; }

        public string Guid { get; set; }
    }
}
