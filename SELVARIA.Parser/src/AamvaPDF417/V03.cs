/*
 * Reads the text of a 2005 AAMVA PDF417 barcode into a dictionary of fields. Parse resets all
 * per-call state and records the spec name. ParseHeader then reads the fixed-position header and
 * CreateDictionary runs. ParseFields next copies values from found_bar_codes into _fields twice:
 * first for the mandatory code map, where absent codes are recorded as failed, then for the
 * optional map, where they are skipped. The collected fields feed an IdentityCardPresenter and a
 * ParserResult, and any exception is passed to Error and gives a null result.
 */
using SELVARIA.aamva_parser;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;

namespace SELVARIA.AamvaPDF417
{
    /// <summary>
    /// Represents the algorithm to read V03 PDF417 format .
    /// </summary>
    [AamvaPDF417Parser("AAMVA DL/ID 2005", Priority = 1, Guid = "{9AA37419-E3E2-478e-81F6-C326313306ED}")]
    sealed class V03 : BaseV03, IParser
    {
        int jurisdiction_version_number;

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
            // Each collection is recreated on every call, so fields from an earlier read on the
            // same instance are not carried over.
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            _failed = new List<string>();
            _fields.Add("SPEC", "AAMVA DL/ID 2005");
            this.source = normalizedText;
            // Saved before any increment because a throw between an increment and its decrement
            // leaves the level raised; this saved value is what Error receives.
            var current_indent = Debug.IndentLevel;
            ParserResult result;
            try
            {
                Debug.IndentLevel++;
                this.ParseHeader();
                Debug.IndentLevel--;
                this.CreateDictionary();
                Debug.IndentLevel++;
                this.ParseFields(mandatory, true);
                Debug.IndentLevel--;
                Debug.IndentLevel++;
                this.ParseFields(optional, false);
                Debug.IndentLevel--;

                var presenter = new IdentityCardPresenter(_fields);
                result = new ParserResult(presenter, _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (ParserException aex)
            {
                Error(current_indent, aex);
                result = null;
            }
            catch (Exception aex)
            {
                // Catches other failures too, such as a FormatException from Convert.ToInt32 on
                // non-digit header text or an ArgumentException when _fields.Add meets a key
                // already present.
                Error(current_indent, aex);
                result = null;
            }
            return result;
        }

        /// <summary>
        /// codes maps element codes to field names; a code found in found_bar_codes has its value
        /// stored under the mapped name, and an absent code goes to AddFailed only when mandatory
        /// is true.
        /// </summary>
        void ParseFields(Dictionary<string, string> codes, bool mandatory)
        {

            foreach (string key in codes.Keys)
            {

                string value;
                if (found_bar_codes.ContainsKey(key))
                {
                    if (found_bar_codes.TryGetValue(key, out value))
                    {
                        var field = codes[key];
                        _fields.Add(field, value);

                    }
                }
                else if (mandatory)
                    AddFailed(codes[key]);
            }

        }
        public V03()
            : base(21, 3)
        {
        }

        void ParseHeader()
        {
            try
            {
                Contract.Requires(source.Length > this.header_length);

                if (source[0] != '@') { throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound); }

                // Header positions: 0 is '@', 1-3 are the three separators, 4-8 the file type,
                // 9-14 the IIN, 15-16 the AAMVA version, 17-18 the jurisdiction version and 19-20
                // the entry count.
                this.data_element_separator = this.source[1];
                this.record_separator = this.source[2];
                this.segment_terminator = this.source[3];
                this.file_type = this.source.Substring(4, 5);
                _fields.Add("IIN", this.source.Substring(9, 6));

                if (this.aamva_version_number != Convert.ToInt32(this.source.Substring(15, 2))) { throw new ParserException(AamvaParserResources.RecordSeparatorNotFound); }
                this.jurisdiction_version_number = Convert.ToInt32(this.source.Substring(17, 2));
                this.number_of_entries = Convert.ToInt32(this.source.Substring(19, 2));

                // A zero or negative entry count is raised to 1; for example, "00" in characters
                // 19-20 gives 1.
                if (this.number_of_entries <= 0)
                {
                    this.number_of_entries = 1;
                }
            }
            catch (ParserException ex)
            {
                Contract.EnsuresOnThrow<ParserException>(this.number_of_entries > 0);
                throw;
            }
        }
    }
}
