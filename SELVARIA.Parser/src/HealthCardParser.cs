/*
 * Picks the best result for a scan from every parser type found in this assembly. When the type
 * loads, FindParsers creates one instance of each type that carries a HealthCardParserAttribute,
 * and the static constructor sorts them by ascending Priority. Parse and ParseCardOnly normalize
 * the scan, run every parser and drop null results. They keep the result with the most parsed
 * fields and stamp it with the winning parser's Version and Guid. ParseCardOnly then turns that
 * result's presenter into an AamvaCard.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using SELVARIA.MagneticStripe;
using SELVARIA.AamvaPDF417;
using SELVARIA.HealthCard;

namespace SELVARIA
{
    public class HealthCardParser
    {
        /// <summary>
        /// Pairs one parser instance with the Priority, Guid and Version read from its attribute.
        /// </summary>
        private class ParserInfo : IComparable<ParserInfo>
        {
            private IParser _parser;

            public ParserInfo(IParser parser)
            {
                System.Diagnostics.Contracts.Contract.Requires(parser != null);
                this.Parser = parser;
            }

            internal int Priority { get; set; }
            internal IParser Parser
            {
                get
                {
                    IParser i = _parser;
                    System.Diagnostics.Contracts.Contract.Ensures(i != null);
                    return i;
                }
                private set
                {
                    System.Diagnostics.Contracts.Contract.Requires(value != null);
                    _parser = value;
                }
            }
            internal Guid Guid { get; set; }
            internal string Version { get; set; }

            /// <summary>
            /// Sorts by ascending Priority, so lower values come first after Sort; the subtraction
            /// expects priorities small enough not to overflow.
            /// </summary>
            public int CompareTo(ParserInfo other)
            { return Priority - other.Priority; }
        }


        /// <summary>
        /// The list is built once per process from the readers in this assembly. Each instance is
        /// shared by every call, so the parse methods run one at a time.
        /// </summary>
        private static List<ParserInfo> _parsers = new List<ParserInfo>(FindParsers());

        /// <summary>
        /// Each type whose attribute is found is created by its full name. The attribute's Guid
        /// string must parse as a Guid, or the type initializer throws.
        /// </summary>
        static IEnumerable<ParserInfo> FindParsers()
        {
            return Assembly.GetExecutingAssembly()
                .GetTypes().Select(type => new { type = type, attr = Attribute.GetCustomAttribute(type, typeof(HealthCardParserAttribute)) as IParserAttribute })
                .Where(entry => null != entry.attr)
                .Select(entry => new { entry, parser = Assembly.GetExecutingAssembly().CreateInstance(entry.type.FullName) as IParser })
                .Select(it => new ParserInfo(it.parser) { Priority = it.entry.attr.Priority, Guid = new Guid(it.entry.attr.Guid), Version = it.entry.attr.Version });
        }

        /// <summary>
        /// The static field initializer runs before this body, so the list is already filled when
        /// it is sorted.
        /// </summary>
        static HealthCardParser()
        {
            _parsers.Sort();
        }

        /// <summary>
        /// Synchronized on a static method locks the type itself, so Parse and ParseCardOnly also
        /// exclude each other.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static ParserResult Parse(string scanned_text)
        {
            System.Diagnostics.Contracts.Contract.Requires(!string.IsNullOrEmpty(scanned_text), AamvaParserResources.TextCannotBeEmpty);
            System.Diagnostics.Contracts.Contract.Requires(!string.IsNullOrEmpty(scanned_text.ToUpper()), AamvaParserResources.TextCannotBeEmpty);
            string normalized_text = NormalizeScan(scanned_text).ToUpper();

            // OrderByDescending is stable, so among results with equal field counts the parser
            // earlier in the priority-sorted list wins. For example, two 12-field results from
            // priorities 1 and 3 give the priority-1 result. The ordering buffers the whole
            // sequence, so every parser runs on each call.
            var foundParsers =
                    _parsers
                    .Select(pi => new { pi, r = pi.Parser.Parse(normalized_text, scanned_text) })
                    .Where(it => it.r != null)
                    .OrderByDescending(it => it.r.ParcedFields.Length);
            var results = foundParsers.Select(it => new { it.pi.Version, it.pi.Guid, it.r });
            var winner = results.ToArray().FirstOrDefault();

            if (winner != null)
            {
                var result = winner.r;
                result.IdentityCardPresenter.Specification = winner.Version;
                result.IdentityCardPresenter.ParserGuid = winner.Guid;
                result.Specification = winner.Version;
                result.ParserId = winner.Guid;
                return result;
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static AamvaCard ParseCardOnly(string scanned_text)
        {
            System.Diagnostics.Contracts.Contract.Requires(!string.IsNullOrEmpty(scanned_text), AamvaParserResources.TextCannotBeEmpty);
            System.Diagnostics.Contracts.Contract.Requires(!string.IsNullOrEmpty(scanned_text.ToUpper()), AamvaParserResources.TextCannotBeEmpty);
            string normalized_text = NormalizeScan(scanned_text).ToUpper();

            var foundParsers =
                    _parsers
                    .Select(pi => new { pi, r = pi.Parser.Parse(normalized_text, scanned_text) })
                    .Where(it => it.r != null)
                    .OrderByDescending(it => it.r.ParcedFields.Length);
            var results = foundParsers.Select(it => new { it.pi.Version, it.pi.Guid, it.r });

            // There is no ToArray here, but the ordering still runs all parsers before the first
            // item is returned.
            var winner = results.FirstOrDefault();

            if (winner != null)
            {
                var result = winner.r;
                result.IdentityCardPresenter.Specification = winner.Version;
                result.IdentityCardPresenter.ParserGuid = winner.Guid;
                result.Specification = winner.Version;
                result.ParserId = winner.Guid;

                // SmartCopy builds the returned AamvaCard from the presenter's properties.
                return SmartCopy.CopyProperties<AamvaCard>(result.IdentityCardPresenter);
            }
            return null;
        }

        /// <summary>
        /// Literal two-character \n and \r sequences become real LF and CR, and spaces, CR and LF
        /// are trimmed from both ends. Each listed damaged header is then replaced, in array order,
        /// by '@', LF, RS (0x1E), CR. Only after that are the remaining CRLF pairs collapsed to LF.
        /// For example, "@\r\n\x1E\r\nANSI" first becomes "@\n\x1E\rANSI".
        /// </summary>
        static string NormalizeScan(string original)
        {
            string correctHeader = "@\n" + "\x1E" + "\r";
            string[] corruptedHeaders = new[] { "@\r\n" + "\x1E" + "\r" + "\n", "@\n" + " " + "\n", "@\n" + "\n", "@\n" + "\r" };
            string str = original
                .Replace(@"\n", "\n")
                .Replace(@"\r", "\r")
                .Trim(' ', '\r', '\n');
            str = corruptedHeaders.Aggregate(str, (current, corruptedHeader) => current.Replace(corruptedHeader, correctHeader));
            return str.Replace("\r\n", "\n");
        }
    }
}
