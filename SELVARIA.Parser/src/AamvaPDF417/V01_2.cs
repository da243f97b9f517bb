/*
 * Parses AAMVA PDF417 barcode text whose header has a five-character file type field, which moves
 * every later header position one place to the right. Parse resets the per-call state, then runs
 * ParseHeader, CreateDictionary and ParseFields in order. The header gives the separators and the
 * entry count. CreateDictionary locates the DL or ID subfile, adjusts its start and splits it into
 * three-character codes. ParseFields maps those codes into _fields. Any exception is logged, and
 * Parse returns null.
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
    [AamvaPDF417Parser("AAMVA DL/ID 2000", Priority = 1, Guid = "{DCE2DFDC-4BC5-4199-B714-C52D8CF8FA2D}")]
    sealed class V01_2 : BaseV01, IParser
    {
        /// <summary>
        /// The 19 matches the span ParseHeader reads, positions 0 through 18, which ends with the
        /// two-digit entry count.
        /// </summary>
        public V01_2()
            : base(19, 1)
        {
        }

        protected override void CreateDictionary()
        {
            #region Contract
            Contract.Requires(header_length > 0, AamvaParserResources.ErrorHeaderSize);
            Contract.Requires(number_of_entries > 0, AamvaParserResources.ErrorZeroEntries);
            Contract.Requires(source != null);
            Contract.EnsuresOnThrow<ParserException>(found_bar_codes != null);
            #endregion

            // The directory starts right after the header in 10-character entries: type,
            // four-digit offset, four-digit length. Scanning stops at the first DL or ID entry.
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

            var offset = Convert.ToInt32(source.Substring(subindex + 2, 4));
            var data_length = Convert.ToInt32(source.Substring(subindex + 6, 4));

            // Without adjustment the substring starts at offset - 1, treating the stored offset as
            // 1-based. When the character at 0-based index offset is a digit, offset is raised
            // first. Example: stored 41 with a digit at index 41 starts at 41; otherwise it starts
            // at 40.
            if (char.IsDigit(source[offset]))
            {
                offset++;// type letter may not present
            }
            // The clip uses offset before the decrement below, so the clipped length read from
            // offset - 1 still stays inside the source.
            if (offset + data_length > source.Length)
            {
                //invalid data length - fix
                data_length = source.Length - offset;
            }
            var data = source.Substring(--offset, data_length);

            if (data.StartsWith("DL") || data.StartsWith("ID"))
            {//skip first 2 chars
                data = data.Substring(2);
            }
            // After any DL or ID prefix, a single leading 'L' is also dropped so the first element
            // begins with its three-character code.
            if (data.StartsWith("L"))
            {
                data = data.Substring(1);
            }
            // Elements end at either separator. The first three characters of an element are its
            // code and the trimmed rest is its value. Short elements are skipped, and later
            // duplicates overwrite earlier ones.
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

        public ParserResult Parse(string normalizedText, string scannedText)
        {
            #region Contract
            Contract.Requires(!String.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
            #endregion

            // Every call rebuilds the shared state so nothing from a previous parse carries over.
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            _failed = new List<string>();

            _fields.Add("SPEC", "AAMVA DL/ID 2000");

            source = normalizedText;
            // This is the caller's indent level, kept for the error log in case an exception skips
            // the decrements.
            var level = Debug.IndentLevel;
            try
            {

                Debug.IndentLevel++;
                ParseHeader();
                Debug.IndentLevel--;


                // Depends on ParseHeader having set the separators, the terminator and
                // number_of_entries.
                CreateDictionary();


                Debug.IndentLevel++;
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

        private void ParseHeader()
        {

            #region Contract
            Contract.Requires(source.Length > header_length);
            Contract.EnsuresOnThrow<ParserException>(number_of_entries > 0);
            #endregion

            // Header layout: '@' at 0, separators at 1 to 3, five-character file type at 4
            // (trimmed before the comparison), IIN at 9 to 14, version at 15 to 16 and entry count
            // at 17 to 18.
            if (source[0] != '@')
            {
                throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
            }
            data_element_separator = source[1];

            record_separator = source[2];
            if (record_separator != '6' && record_separator != ((char)0x1E) && record_separator != ((char)0x1C))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }


            segment_terminator = source[3];

            file_type = source.Substring(4, 5);
            if (file_type.Trim() != "ANSI")
            {
                throw new ParserException("Not ANSI");
            }
            _fields.Add("IIN", source.Substring(9, 6));

            if (aamva_version_number != Convert.ToInt32(source.Substring(15, 2)))
            {
                throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
            }
            number_of_entries = Convert.ToInt32(source.Substring(17, 2));
            // Zero or a negative count becomes 1 so at least the first directory entry is
            // examined.
            if (number_of_entries <= 0)
            {
                number_of_entries = 1;
            }
        }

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
                    // The year moves from the front to the back: YYYYMMDD plus YYYY is
                    // YYYYMMDDYYYY, and removing the first four gives MMDDYYYY.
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

                // Found codes are stored under their mapped field name. Dictionary.Add throws on a
                // name already present, so Parse returns null in that case.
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
