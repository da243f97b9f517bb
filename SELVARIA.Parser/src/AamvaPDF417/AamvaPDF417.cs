/*
 * Base for AAMVA PDF417 parsers that turns raw barcode text into a map from three-letter element
 * codes to values. A subclass parses the header first, which sets source, the separator characters
 * and number_of_entries. It then calls CreateDictionary, which finds the DL or ID subfile and
 * fills found_bar_codes. The subclass supplies the mandatory and optional code maps and copies
 * matching values into _fields, and _failed collects mandatory names that were not found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
    abstract class AamvaPDF417
    {
        /// <summary>
        /// Both this map and the optional one go from an element code to an output column name, and
        /// a subclass fills them.
        /// </summary>
        protected Dictionary<string, string> mandatory;
        protected Dictionary<string, string> optional;
        /// <summary>
        /// Column names of mandatory elements that were not found in the barcode.
        /// </summary>
        protected List<string> _failed;
        /// <summary>
        /// Output column name to value; it also holds DTYPE, set here, and the header values a
        /// subclass adds.
        /// </summary>
        protected Dictionary<string, string> _fields;
        protected Dictionary<string, string> fields_desc;
        /// <summary>
        /// Element code (the first three characters of each element) to its trimmed value, as
        /// filled by CreateDictionary.
        /// </summary>
        protected Dictionary<string, string> found_bar_codes;
        protected string source;
        protected char data_element_separator;
        protected char record_separator;
        protected char segment_terminator;
        protected string file_type;
        protected int number_of_entries;
        protected readonly int header_length;
        protected readonly int aamva_version_number;

        protected void AddFailed(string field)
        {
            Contract.Ensures(_failed != null);
            _failed.Add(field);
        }

        protected virtual void CreateDictionary()
        {
            try
            {
                Contract.Requires(header_length > 0, AamvaParserResources.ErrorHeaderSize);
                Contract.Requires(number_of_entries > 0, AamvaParserResources.ErrorZeroEntries);
                Contract.Requires(source != null);

                // Each subfile designator after the header is 10 characters: 2 type letters, a
                // 4-digit offset and a 4-digit length. With header_length 21 and a first entry
                // "DL00410278", the type is DL, the offset 41 and the length 278.
                int offset = header_length;
                string type = string.Empty;

                for (int i = 0; i < number_of_entries; i++)
                {
                    type = source.Substring(offset, 2);
                    if (type == "DL" || type == "ID")
                    {
                        _fields["DTYPE"] = type;
                        break;
                    }

                    // Not a DL or ID subfile, so step to the next 10-character designator.
                    offset += 10;
                }

                //
                // http://www.aamva.org/AAMVA-DL-ID-2000-Standard-Annex-D/
                // shows subfile type is either DL or ID, and offset from
                // beginning of file in bytes as a zero-filled decimal number
                // 4-byte length, zero filled decimal
                //

                int jurisdiction_offset = Convert.ToInt32(source.Substring(offset + 2, 4));
                int jurisdiction_length = Convert.ToInt32(source.Substring(offset + 6, 4));

                // When the stated offset lands on a digit, the subfile is taken to start one
                // character later.
                if (Char.IsDigit(source[jurisdiction_offset]))
                {
                    jurisdiction_offset += 1;
                }

                // Step back one when the two characters before the start are not the type, the one
                // just before is not a digit and the one before that is, so the start sits on the
                // first non-digit after the digits.
                if (!source.Substring(jurisdiction_offset - 2, 2).Equals(type) &&
                    !Char.IsDigit(source[jurisdiction_offset - 1]) &&
                    Char.IsDigit(source[jurisdiction_offset - 2]))
                {
                    jurisdiction_offset -= 1;
                }

                // Clamp the length so Substring stays inside a short scan; offset 41 with length
                // 278 in a 300-character source gives 259.
                if (jurisdiction_offset + jurisdiction_length > source.Length)
                {
                    jurisdiction_length = (source.Length - jurisdiction_offset);
                }

                string fields = source.Substring(
                    jurisdiction_offset,
                    jurisdiction_length
                );

                // Drop the subfile type and a leading L so that the first piece begins with its
                // element code.
                if (fields.StartsWith("DL") || fields.StartsWith("ID"))
                {
                    fields = fields.Substring(2);
                }

                if (fields.StartsWith("L"))
                {
                    fields = fields.Substring(1);
                }

                // Either separator ends an element, so the subfile's last element is split off as
                // well.
                string[] strings = fields.Split(
                    new char[] { data_element_separator, segment_terminator }
                );

                foreach (string s in strings)
                {
                    // Pieces shorter than three characters have no full code and are dropped.
                    // "DAQ123456" gives key DAQ and value 123456, and a repeated code keeps the
                    // later value.
                    if (!string.IsNullOrEmpty(s) && s.Length >= 3)
                    {
                        string key = s.Substring(0, 3);
                        string value = s.Substring(3, s.Length - 3).Trim(new char[] { ' ', '\t', '\r', '\n' });

                        found_bar_codes[key] = value;
                    }
                }
            }
            catch (ParserException ex)
            {
                Contract.EnsuresOnThrow<ParserException>(found_bar_codes != null);
                throw;
            }
        }

        /// <summary>
        /// Creates empty result collections; mandatory and optional stay null until a subclass sets
        /// them.
        /// </summary>
        protected AamvaPDF417(int header_length, int aamva_version_number)
        {
            Contract.Requires(header_length > 0, AamvaParserResources.ErrorHeaderSize);
            _failed = new List<string>();
            _fields = new Dictionary<string, string>();
            fields_desc = new Dictionary<string, string>();
            found_bar_codes = new Dictionary<string, string>();
            this.header_length = header_length;
            this.aamva_version_number = aamva_version_number;
        }

        /// <summary>
        /// Resets Debug.IndentLevel to the level a parser captured before it began.
        /// </summary>
        protected static void Error(int indent, Exception ex)
        {
            Contract.Requires(null != ex);
            Debug.IndentLevel = indent;
        }
    }
}
