/*
 * Reads a PDF417 licence or ID text made of a header, a subfile directory and a DL or ID subfile,
 * and maps its three-character element codes to field names. Parse resets the per-call state.
 * ParseHeader then reads the 18-character header (separator, terminator, IIN, version, entry
 * count). CreateDictionary finds the DL or ID subfile and splits it into found_bar_codes.
 * ParseFields copies the mandatory codes and then the optional ones into _fields, and records each
 * missing mandatory code as failed. Any exception in these steps makes Parse return null instead
 * of a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
    [AamvaPDF417Parser("PARTIAL AAMVA DL/ID 2000", Priority = 3, Guid = "{F30C6B20-FC0A-4dff-B2E5-53B8A0E4435D}")]
    sealed class V01_woRS : BaseV01, IParser
    {
        #region IParser Members

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            System.Diagnostics.Contracts.Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

            // The dictionaries and failed list are rebuilt on every call, so nothing carries over
            // between scans on the same instance; they must exist before ParseHeader adds IIN.
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();

            found_bar_codes = new Dictionary<string, string>();
            _failed = new List<string>();

            _fields.Add("SPEC", "PARTIALLY AAMVA DL/ID 2000");
            source = normalizedText;
            // The level is saved before the steps raise it, so a step that throws between an
            // increment and its decrement can still hand the starting level to AamvaPDF417.Error.
            int indent = System.Diagnostics.Debug.IndentLevel;

            try
            {
                ++System.Diagnostics.Debug.IndentLevel;
                // ParseHeader must run first: it sets data_element_separator and
                // number_of_entries, which CreateDictionary depends on.
                ParseHeader();
                --System.Diagnostics.Debug.IndentLevel;
                CreateDictionary();
                ++System.Diagnostics.Debug.IndentLevel;
                // A missing mandatory code goes to _failed but does not stop the parse, so a
                // result is still returned.
                ParseFields(mandatory, true);
                --System.Diagnostics.Debug.IndentLevel;
                ++System.Diagnostics.Debug.IndentLevel;
                ParseFields(optional, false);
                --System.Diagnostics.Debug.IndentLevel;

                var presenter = new IdentityCardPresenter( _fields);

                return new ParserResult(presenter,
                    _fields.Keys.ToArray(),
                    _failed.ToArray());
            }
            catch (ParserException ex)
            {
                AamvaPDF417.Error(indent, ex);
                return null;
            }
            catch (Exception ex)
            {
                AamvaPDF417.Error(indent, ex);
                return null;
            }
        }


        void ConvertDates()
        {
            var fields = new[] { "ExpirationDate", "Birthdate", "IssueDate" };
            foreach (var field in fields)
            {
                string date;
                if (_fields.TryGetValue(field, out date))
                {
                    date = date + date.Substring(0, 4);
                    date = date.Remove(0, 4);
                    _fields[field] = date;
                }
            }
        }

        /// <summary>
        /// codes maps a barcode element code to the field name stored in _fields. Dictionary.Add
        /// throws if that name is already present, so two codes mapped to one name, or a name equal
        /// to SPEC, IIN or DTYPE, makes Parse return null.
        /// </summary>
        void ParseFields(Dictionary<string, string> codes, bool mandatory)
        {
            string data; string code;
            foreach (string k in codes.Keys)
            {
                // Codes present in the barcode but not listed in codes are dropped; a missing
                // mandatory code is recorded as failed.
                if (found_bar_codes.ContainsKey(k) && (found_bar_codes.TryGetValue(k, out data)))
                {
                    code = codes[k];
                    _fields.Add(code, data);
                }
                else if (mandatory)
                    AddFailed(codes[k]);
            }
        }
        #endregion

        /// <summary>
        /// Each directory entry after the header is 10 characters: a 2-letter subfile type, a
        /// 4-digit 1-based offset and a 4-digit length. For example, the entry "DL00410320" at
        /// index 18 gives type DL, with content starting at index 40 and running 320 characters.
        /// </summary>
        protected override void CreateDictionary()
        {
            try
            {
                System.Diagnostics.Contracts.Contract.Requires(header_length > 0, AamvaParserResources.ErrorHeaderSize);
                System.Diagnostics.Contracts.Contract.Requires(number_of_entries > 0, AamvaParserResources.ErrorZeroEntries);
                System.Diagnostics.Contracts.Contract.Requires(source != null);

                int subfile_type_offset = header_length;
                string subfile_type = null;
                // Entries are checked in order, and the first DL or ID entry is used and stored as
                // DTYPE.
                for (int i = 0; i < number_of_entries; i++)
                {
                    subfile_type = source.Substring(subfile_type_offset, 2);
                    if (subfile_type == "DL" || subfile_type == "ID")
                    {
                        _fields["DTYPE"] = subfile_type;
                        break;
                    }
                    else
                    {
                        subfile_type_offset += 10;
                    }
                }

                int subfile_content_offset = Convert.ToInt32(source.Substring(subfile_type_offset + 2, 4)) - 1;

                // A digit at the computed start is skipped, and after it a repeated subfile type
                // such as "DL" is skipped too, so the content begins at the first element code.
                if (Char.IsDigit(source[subfile_content_offset]))
                    subfile_content_offset++;

                if (source.Substring(subfile_content_offset, 2) == subfile_type)
                    subfile_content_offset += 2;

                int subfile_content_length = Convert.ToInt32(source.Substring(subfile_type_offset + 6, 4));
                // Защита от дурака, когда указаная длинна данных больше чем есть в реальности
                if ((subfile_content_offset + subfile_content_length) > source.Length)
                    subfile_content_length = source.Length - subfile_content_offset;

                string subfile_content = source.Substring(subfile_content_offset, subfile_content_length);

                string[] bar_codes = subfile_content.Split(data_element_separator);
                string code, value;
                foreach (string bar_code in bar_codes)
                {
                    // Each element is a 3-character code followed by its value. Elements shorter
                    // than 3 characters are ignored, values are trimmed of spaces, tabs, CR and
                    // LF, and a repeated code keeps its last value.
                    if ((String.IsNullOrEmpty(bar_code) == false) && (bar_code.Length >= 3))
                    {
                        code = bar_code.Substring(0, 3);
                        value = bar_code.Substring(3, bar_code.Length - 3).Trim(' ', '\t', '\r', '\n');
                        found_bar_codes.ContainsKey(code);
                        found_bar_codes[code] = value;
                    }
                }
            }
            catch (ParserException pe)
            {
                System.Diagnostics.Contracts.Contract.EnsuresOnThrow<ParserException>(found_bar_codes != null);
                throw;
            }
        }
        public V01_woRS()
            : base(18, 1)
        { }

        /// <summary>
        /// Header layout by index: 0 '@', 1 data element separator, 2 segment terminator, 3-7 file
        /// type, 8-13 IIN (stored in _fields), 14-15 version, 16-17 number of entries. A first
        /// character other than '@', or a version that differs from aamva_version_number, throws
        /// ParserException.
        /// </summary>
        void ParseHeader()
        {
            try
            {
                System.Diagnostics.Contracts.Contract.Requires(source.Length > this.header_length);

                if (source[0] != '@')
                    throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
                data_element_separator = source[1];
                segment_terminator = source[2];
                file_type = source.Substring(3, 5);
                _fields.Add("IIN", source.Substring(8, 6));

                if (aamva_version_number != Convert.ToInt32(source.Substring(14, 2)))
                    throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
                // A count of zero or less is raised to 1, so CreateDictionary still reads the
                // first directory entry.
                number_of_entries = Convert.ToInt32(source.Substring(16, 2));
                if (number_of_entries <= 0) //1-ый спецификейшен, видимо и с 0 записей может быть?
                    number_of_entries = 1;
            }
            catch (ParserException pe)
            {
                System.Diagnostics.Contracts.Contract.EnsuresOnThrow<ParserException>(number_of_entries > 0);
                throw;
            }
        }
    }
}
