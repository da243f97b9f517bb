/*
 * Pairs one discovered parser instance with the metadata read from its attribute: priority, Guid,
 * version, parser type, country code and JC. CompareTo orders by Priority, so sorting the shared
 * list puts lower values first.
 */
using System;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;
using SELVARIA.CAC;
using SELVARIA.HealthCard;
using SELVARIA.MagneticStripe;
using SELVARIA.MRZ;

namespace SELVARIA
{
    [GuidAttribute("5554CB3E-A82A-4F0D-9627-6EDF5D6AEB41")]
    public partial class CommonParser
    {
        private class ParserInfo : IComparable<ParserInfo>
        {
            private IParser _parser;
            #region Constructor
            /// <summary>
            /// A null parser fails the contract.
            /// </summary>
            public ParserInfo(IParser parser)
            {
                Contract.Requires(parser != null);
                this.Parser = parser;
            }
            #endregion

            #region properties

            internal int Priority { get;set; }
            internal IParser Parser 
            {
                get
                {
                    IParser _ir = this._parser;
                    Contract.Ensures(_ir != null);
                    return _ir;
                }
                private set
                {
                    Contract.Requires(value != null);
                    this._parser = value;
                }
            }
            internal Guid Guid { get; set; }

            internal string Version { get; set; }

            /// <summary>
            /// Tested against the CommonParser.ParserType mask to decide whether this parser runs.
            /// </summary>
            public ParserType ParserType { get; set; }
            
            /// <summary>
            /// Compared with the result's country code for the 100-point bonus; JC below is
            /// compared with the jurisdiction code for 50.
            /// </summary>
            internal string CountryCode { get; set; }

            internal string JC { get; set; }

            #endregion

            #region IComparable<ParserInfo> Members

            public int CompareTo(ParserInfo other)
            {
                // Subtraction gives the right sign only while the difference of the two priorities
                // fits in an int.
                return this.Priority - other.Priority;
            }

            #endregion
        }
    }
}
