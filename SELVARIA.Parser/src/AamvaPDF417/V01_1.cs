/*
 * Parses AAMVA PDF417 barcode text whose header has a four-character file type field. Parse clears
 * the per-call state, then calls ParseHeader, CreateDictionary and ParseFields in that order. The
 * header supplies the separators and the entry count. CreateDictionary uses them to find the DL or
 * ID subfile and split it into three-character codes. ParseFields then copies the mapped codes
 * into _fields under field names. Any exception is logged at the caller's indent level, and Parse
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using SELVARIA;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
    [AamvaPDF417Parser("AAMVA DL/ID 2000", Priority = 1, Guid = "{A1438884-A988-49AF-BE83-1192170A656F}")]
    sealed class V01_1 : BaseV01, IParser
    {
        /// <summary>
        /// The 18 matches the span ParseHeader reads, positions 0 through 17, which ends with the
        /// two-digit entry count.
        /// </summary>
        public V01_1()
            : base(18, 1)
        {
        }

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            #region Contract
            Contract.Requires(!String.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
            #endregion

            // This state lives in fields shared with the base, so every call replaces it and no
            // values from an earlier parse reach this result.
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            _failed = new List<string>();

            _fields.Add("SPEC", "AAMVA DL/ID 2000");

            source = normalizedText;

            // Saved before any increment so the error log gets the caller's indent even when an
            // exception skips the matching decrements.
            var level = Debug.IndentLevel;
            try
            {

                Debug.IndentLevel++;
                ParseHeader();
                Debug.IndentLevel--;



                // Must follow ParseHeader, which sets the separators, the terminator and
                // number_of_entries that this step reads.
                CreateDictionary();


                Debug.IndentLevel++;
                // A missing mandatory code is recorded through AddFailed; a missing optional code
                // is simply left out.
                ParseFields(mandatory, true);
                Debug.IndentLevel--;
                Debug.IndentLevel++;
                ParseFields(optional, false);
                Debug.IndentLevel--;

                var presenter = new IdentityCardPresenter(_fields);

                return new ParserResult(presenter, _fields.Keys.ToArray(), _failed.ToArray());


            }
            catch (ParserException ex)
            {
                AamvaPDF417.Error(level, ex);
                return null;
            }
            catch (Exception ex)
            {
                AamvaPDF417.Error(level, ex);
                return null;
            }
        }


        protected override void CreateDictionary()
        {

            #region Contract
            Contract.Requires(header_length > 0, AamvaParserResources.ErrorHeaderSize);
            Contract.Requires(number_of_entries > 0, AamvaParserResources.ErrorZeroEntries);
            Contract.Requires(source != null);
            Contract.EnsuresOnThrow<ParserException>(found_bar_codes != null);
            #endregion

            // Each directory entry is 10 characters: a two-letter type, a four-digit offset and a
            // four-digit length. The loop stops at the first DL or ID entry and leaves subindex at
            // its start.
            var subindex = header_length;
            var index = 0; //index for records (10 rows)
            while (index < number_of_entries)
            {
                var type = source.Substring(subindex, 2);
                if (type == "DL" || type == "ID")
                {
                    //found it
                    _fields["DTYPE"] = type;
                    break;
                }
                index++;
                subindex += 10;
            }



            // The stored offset is 1-based, hence the -1. Example: entry "DL00410278" gives offset
            // 40 and length 278; with a 300-character source, 40 + 278 is too long, so the length
            // is clipped to 260.
            var offset = Convert.ToInt32(source.Substring(subindex + 2, 4)) - 1;
            var data_length = Convert.ToInt32(source.Substring(subindex + 6, 4));

            if (offset + data_length > source.Length)
            {
                //invalid data length - fix
                data_length = source.Length - offset;
            }
            var data = source.Substring(offset, data_length);

            // The subfile may repeat its type before the first element; dropping it keeps the
            // first code at the start of its element.
            if (data.StartsWith("DL") || data.StartsWith("ID"))
            {//skip first 2 chars
                data = data.Substring(2);
            }


            // Elements end at either separator. Each element is a three-character code followed by
            // its value, trimmed of spaces, tabs and line breaks. Elements shorter than three
            // characters are skipped, and a repeated code keeps its last value.
            var parts = data.Split(data_element_separator, segment_terminator);
            foreach (var element in parts)
            {
                if (string.IsNullOrEmpty(element))
                {
                    continue;
                }

                if (element.Length >= 3)
                {
                    var part = element.Substring(0, 3);
                    var part_data = element.Substring(3, element.Length - 3)
                        .Trim(new char[] { ' ', '\t', '\r', '\n' });
                    found_bar_codes[part] = part_data;
                }
            }
        }




        #region From ANSI_D20S_2005

        private void ParseHeader()
        {
            #region Contract
            Contract.Requires(source.Length > header_length);
            Contract.EnsuresOnThrow<ParserException>(number_of_entries > 0);
            #endregion

            // Header layout: '@' at 0, data element separator at 1, record separator at 2, segment
            // terminator at 3, four-character file type at 4, six-character IIN at 8, two-digit
            // version at 14 and two-digit entry count at 16.
            if (source[0] != '@')
            {
                throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
            }
            data_element_separator = source[1];
            record_separator = source[2];
            // The record separator may be the digit '6' or either control character 0x1E or 0x1C;
            // anything else stops the parse.
            if (record_separator != '6' && record_separator != ((char)0x1E) && record_separator != ((char)0x1C))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }


            segment_terminator = source[3];

            file_type = source.Substring(4, 4);
            if (file_type.Trim() != "ANSI")
            {
                throw new ParserException("Not ANSI");
            }
            _fields.Add("IIN", source.Substring(8, 6));
            // Convert.ToInt32 throws on non-numeric text here or in the entry count; Parse catches
            // that and returns null.
            if (aamva_version_number != Convert.ToInt32(source.Substring(14, 2)))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }
            number_of_entries = Convert.ToInt32(source.Substring(16, 2));
            // A zero or negative count is raised to 1 so CreateDictionary still checks the first
            // directory entry.
            if (number_of_entries <= 0)
            {
                number_of_entries = 1;
            }
        }

        #endregion

        /// <summary>
        /// Convert YYYYMMDD to MMDDYYYY.
        /// </summary>
        private void ConvertDates()
        {
            var list = new [] { "ExpirationDate", "Birthdate", "IssueDate" };
            foreach (var code in list)
            {
                string value;
                if (_fields.TryGetValue(code, out value))
                {
                    // Appending the first four characters and then removing them moves the year to
                    // the end: YYYYMMDD becomes YYYYMMDDYYYY, then MMDDYYYY.
                    value = value + value.Substring(0, 4);
                    value = value.Remove(0, 4);
                    _fields[code] = value;
                }
            }
        }

        private void ParseFields(Dictionary<string, string> codes, bool mandatory)
        {
            #region Contract
            Contract.Requires(codes != null);
            #endregion

            foreach (var key in codes.Keys)
            {

                string value;

                // Each mapped code is looked up among the decoded elements, and its value is
                // stored under the mapped name. Dictionary.Add throws if that name already exists,
                // which ends the parse in Parse's catch.
                if (found_bar_codes.ContainsKey(key) && found_bar_codes.TryGetValue(key, out value))
                {
                    var name = codes[key];
                    _fields.Add(name, value);
                }
                else if (mandatory)
                    AddFailed(codes[key]);
            }
        }

    }
}
