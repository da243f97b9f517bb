/*
 * Discovers parser types in the executing assembly by their attributes, creates one instance of
 * each and keeps them sorted by priority. Each scan is normalized, run through every parser
 * enabled by the ParserType mask, and the non-null result with the highest weight wins. Weight is
 * the number of parsed fields, plus 100 when the result's country code equals the parser's
 * declared country, plus 50 when its jurisdiction code matches. Parse returns the stamped
 * ParserResult; ParseCardOnly returns an AamvaCard built from its presenter. Both return null when
 * nothing matches or anything throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Globalization;
using SELVARIA.CAC;
using SELVARIA.HealthCard;
using SELVARIA.MagneticStripe;
using SELVARIA.MRZ;

namespace SELVARIA
{
    public partial class CommonParser
    {
        /// <summary>
        /// Filled once by the static constructor and sorted by ascending Priority; because orderby
        /// is a stable sort, this order breaks weight ties in favour of the lower Priority value.
        /// </summary>
        static readonly List<ParserInfo> _parsers;

        static CommonParser()
        {
            _parsers = new List<ParserInfo>(FindParsers());
            _parsers.Sort();
            // Every parser starts enabled until a caller narrows the mask.
            CommonParser.ParserType = ParserType.All;
        }

        /// <summary>
        /// Used as a bit mask: a parser takes part only when its own ParserType shares at least one
        /// bit with this value, so a zero mask makes every parse return null.
        /// </summary>
        public static ParserType ParserType { get; set; }

        private static IEnumerable<ParserInfo> FindParsers()
        {
            // The first attribute found in the ?? chain supplies the metadata and types with none
            // are skipped; each matched type is created from its full name, and a bad attribute
            // Guid string or a failed creation throws inside the static constructor.
            return from type in Assembly.GetExecutingAssembly().GetTypes()
                   let attr = (IParserAttribute)Attribute.GetCustomAttribute(type, typeof(AamvaPDF417ParserAttribute))
                           ?? (IParserAttribute)Attribute.GetCustomAttribute(type, typeof(MagneticStripeParserAttribute))
                           ?? (IParserAttribute)Attribute.GetCustomAttribute(type, typeof(CACPDF417ParserAttribute))
                           ?? (IParserAttribute)Attribute.GetCustomAttribute(type, typeof(HealthCardParserAttribute))
                           ?? (IParserAttribute)Attribute.GetCustomAttribute(type, typeof(MrzParserAttribute))
                   where null != attr
                   let parser = (IParser)Assembly.GetExecutingAssembly().CreateInstance(type.FullName)
                   select new ParserInfo(parser) { Priority = attr.Priority, Guid =new Guid(attr.Guid), Version = attr.Version, 
                   ParserType = attr.ParserType, CountryCode = attr.CountryCode, JC = attr.JC};
        }
        // The readers are shared instances that keep each scan's fields, so parses run one at a time.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static ParserResult Parse(string scanned_text)
        {
            // Null or empty text fails the contract before any parser runs.
            Contract.Requires(!String.IsNullOrEmpty(scanned_text),                   AamvaParserResources.TextCannotBeEmpty);
            Contract.Requires(!String.IsNullOrEmpty(scanned_text.ToUpper()),         AamvaParserResources.TextCannotBeEmpty);

            try
            {
                // Parsers get the upper-cased normalized text first and the untouched original
                // second, so they can read either.
                string normalized_text = NormalizeScan(scanned_text).ToUpper();
                // Every enabled parser runs on every scan. Example: 20 fields with a country match
                // weighs 120 and beats 30 fields with no match, which weighs 30; a jurisdiction
                // match adds 50 more.
                var winner = (from pi in _parsers where ((pi.ParserType & ParserType) > 0) let r = pi.Parser.Parse(normalized_text, scanned_text) where r != null let weight = r.ParcedFields.Length + (r.IdentityCardPresenter.CountryCode == pi.CountryCode ? 100 : 0) + (r.IdentityCardPresenter.JurisdictionCode == pi.JC ? 50 : 0)
                            orderby weight descending
                            select new { result = r, pi.Version, pi.Guid, pi.ParserType }
                    ).FirstOrDefault();

                // Null here means every enabled parser returned null.
                if (null != winner)
                {
                    ParserResult result = winner.result;
                    // The winner's attribute metadata is stamped onto both the presenter and the
                    // result.
                    result.IdentityCardPresenter.Specification = winner.Version;
                    result.IdentityCardPresenter.ParserGuid = winner.Guid;
                    result.IdentityCardPresenter.ParserType = winner.ParserType;
                    result.Specification = winner.Version;
                    result.ParserId = winner.Guid;
                    return result;
                }
            }
            catch
            {
            }
            // Reached when no parser matched or anything in the try threw, so one throwing parser
            // discards every other parser's result.
            return null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static AamvaCard ParseCardOnly(string scanned_text)
        {
            Contract.Requires(!String.IsNullOrEmpty(scanned_text), AamvaParserResources.TextCannotBeEmpty);
            Contract.Requires(!String.IsNullOrEmpty(scanned_text.ToUpper()), AamvaParserResources.TextCannotBeEmpty);

            try
            {
                string normalized_text = NormalizeScan(scanned_text).ToUpper();
                var winner = (from pi in _parsers where ((pi.ParserType & ParserType) > 0) let r = pi.Parser.Parse(normalized_text, scanned_text) where r != null let weight = r.ParcedFields.Length + (r.IdentityCardPresenter.CountryCode == pi.CountryCode ? 100 : 0) + (r.IdentityCardPresenter.JurisdictionCode == pi.JC ? 50 : 0)
                            orderby weight descending
                            select new { result = r, pi.Version, pi.Guid, pi.ParserType }
                                ).FirstOrDefault();

                if (null != winner)
                {
                    ParserResult result = winner.result;
                    result.IdentityCardPresenter.Specification = winner.Version;
                    result.IdentityCardPresenter.ParserGuid = winner.Guid;
                    result.IdentityCardPresenter.ParserType = winner.ParserType;
                    result.Specification = winner.Version;
                    result.ParserId = winner.Guid;
                    // Same selection and stamping as Parse, but the caller gets an AamvaCard made
                    // by SmartCopy from the presenter.
                    return SmartCopy.CopyProperties<AamvaCard>(result.IdentityCardPresenter);
                }
            }
            catch
            {
            }
            return null;
        }

        public static string NormalizeScan(string original)
        {
            // The canonical header: '@', LF, record separator 0x1E, CR.
            string correctHeader = new string(new char[] { '@', '\n', '\x1e', '\r' });
            // Header variants rewritten to the canonical one, tried in this order so the
            // six-character CR/LF form is replaced before the shorter forms.
            string[] corruptedHeaders = new string[] { 
            new string(new char[] { '@', '\r', '\n', '\x1e', '\r', '\n' }), 
            new string(new char[] { '@', '\n', ' ', '\n' }), 
            new string(new char[] { '@', '\n', '\n' }), 
            new string(new char[] { '@', '\n', '\r' }) };

            // Drops any run of characters outside printable ASCII 0x20–0x7E at the start, such as
            // control bytes ahead of '@'.
            string result = Regex.Replace(original, @"^[^\x20-\x7E]*", "");

            // A literal "[0A]" or "[0D]" marks a scan whose control characters arrive as bracketed
            // hex codes.
            if (Regex.IsMatch(result, @"(?<code>(\[0A\])|(\[0D\]))"))
            {
                // Starts again from the original, not the trimmed text, and removes every
                // character below 0x20 or above 0xFF anywhere in it.
                result = Regex.Replace(original, @"[^\x20-\xFF]*", "");

                MatchEvaluator evaluator = new MatchEvaluator((match) =>
                {
                    // "[1E]" gives Substring(1, 2) = "1E", hex 30, which becomes the record
                    // separator character.
                    int code = int.Parse(match.Value.ToString(CultureInfo.InvariantCulture).Substring(1, 2), NumberStyles.HexNumber);
                    return Convert.ToChar(code).ToString(CultureInfo.InvariantCulture);
                });

                // Only upper-case hex digits match, so "[1e]" is left as typed.
                result = Regex.Replace(result, @"(?<code>\[[\dA-F]{2}\])", evaluator);
            }

            // Removes NULs, turns the two-character sequences backslash-n and backslash-r into
            // real LF and CR, then trims spaces and line breaks from both ends.
            result = result.Replace("\0", "").Replace(@"\n", "\n").Replace(@"\r", "\r").Trim(' ', '\r', '\n');

            // Example: "@\n\n" becomes "@\n\x1e\r"; after all header replacements every CRLF pair
            // collapses to LF.
            return corruptedHeaders.Aggregate(result, (current, corruptedHeader) => current.Replace(corruptedHeader, correctHeader)).Replace("\r\n", "\n");
        }
    }
}
