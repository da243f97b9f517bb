/*
 * Parses Canadian AAMVA PDF417 text into named identity fields. Parse resets all per-call state
 * and then runs four steps in order: ParseHeader reads the separators, IIN, version and entry
 * count, CreateDictionary splits the subfile into element codes, and ParseFields runs over the
 * mandatory map and then the optional one. The filled _fields is wrapped in an
 * IdentityCardPresenter and returned with the field names and the names of failed mandatory
 * elements. Any exception restores the debug indent and makes Parse return null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
    /// <summary>
    /// Canadian driver's license parser
    /// </summary>
    [AamvaPDF417Parser(
        "AAMVA DL/ID 2000",
        Priority = 1,
        Guid = "{9789CF01-DAEC-4eba-8D97-FEE4E225D7F3}",
        CountryCode = "CAN"
        )]
    sealed class V01_CAN : BaseV02, IParser
    {
        int jurisdiction_version_number;

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

            // Reset per-call state so that a reused instance carries no fields or failures over
            // from an earlier scan.
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            _failed = new List<string>();
            _fields.Add("SPEC", "AAMVA DL/ID 2003");
            source = normalizedText;
            // Captured so that Error can restore the indent level if a step throws midway.
            var indent = Debug.IndentLevel;

            try
            {

                Debug.IndentLevel++;
                // ParseHeader must run first because it sets the separators and number_of_entries
                // that CreateDictionary reads.
                ParseHeader();
                Debug.IndentLevel--;

                CreateDictionary();

                Debug.IndentLevel++;
                ParseFields(mandatory, true);
                Debug.IndentLevel--;

                Debug.IndentLevel++;
                ParseFields(optional, false);
                Debug.IndentLevel--;


                var proxy = new IdentityCardPresenter(_fields);
                return new ParserResult(proxy, _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (ParserException ex)
            {
                AamvaPDF417.Error(indent, ex);
            }
            catch (Exception ex)
            {
                AamvaPDF417.Error(indent, ex);
            }

            // Reached after any failure, including a FormatException from Convert.ToInt32 on a
            // non-numeric header field.
            return null;
        }

        /// <summary>
        /// Copies every found element whose code is in the map, under the map's column name. Codes
        /// not found are skipped, and a mandatory one is recorded with AddFailed. A column name
        /// that repeats across the mandatory and optional maps throws.
        /// </summary>
        void ParseFields(Dictionary<string, string> codes, bool mandatory)
        {
            foreach (string code in codes.Keys)
            {
                string val;

                if (found_bar_codes.ContainsKey(code) &&
                    found_bar_codes.TryGetValue(code, out val))
                {
                    var column_name = codes[code];

                    _fields.Add(column_name, val);
                }
                else if (mandatory)
                    AddFailed(codes[code]);
            }
        }

        /// <summary>
        /// Header length 21 and AAMVA version 1, which ParseHeader requires in the version field.
        /// </summary>
        public V01_CAN()
            : base(21, 1)
        {
        }

        void ParseHeader()
        {
            try
            {
                Contract.Requires(source.Length > header_length);

                // Layout: '@', then the data element separator, record separator and segment
                // terminator at 1–3, the file type at 4–8, the IIN at 9–14, the version at 15–16,
                // the jurisdiction version at 17–18 and the entry count at 19–20, 21 characters in
                // all.
                if (source[0] != '@')
                    throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);

                data_element_separator = source[1];
                record_separator = source[2];
                segment_terminator = source[3];

                // http://www.aamva.org/aamva/DocumentDisplay.aspx?id={9DE335FC-9E81-41B5-B58F-648FEAE12F6E}
                file_type = source.Substring(4, 5);

                _fields.Add("IIN", source.Substring(9, 6));

                int version = Convert.ToInt32(source.Substring(15, 2));

                //
                // 8, Par. 4.5.6 example lists both 00 and 01 for CAN/DL.
                // Sometimes it's 08.
                if (base.aamva_version_number != version)
                    throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);

                // 12, BC,ID,NS
                jurisdiction_version_number = Convert.ToInt32(source.Substring(17, 2));
                number_of_entries = Convert.ToInt32(source.Substring(19, 2));
                // A count of 00 becomes 1 so that CreateDictionary still reads the first
                // designator.
                number_of_entries = number_of_entries <= 0 ?  1 : number_of_entries;
            }
            catch (ParserException ex)
            {
                Contract.EnsuresOnThrow<ParserException>(number_of_entries > 0);
                throw;
            }
        }
    }
}
