/*
 * Parses the same AAMVA36 header format as V01_Aamva36_1 but accepts only cards whose jurisdiction
 * is NC. Its CreateDictionary finds the DL or ID subfile through the header directory and splits
 * it into element codes. After field mapping, the three date fields are reordered before the card
 * is built. Any exception, including a jurisdiction other than NC, makes Parse return null.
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
	// AAMVA 2000

	[AamvaPDF417Parser("NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000", Priority=3, Guid="{DB544DF4-FD5E-4c16-856D-1B169414EAEB}")]
	internal sealed class V01_Aamva36_NC : BaseV01, IParser
	{
        protected override void CreateDictionary ()
        {
			Contract.Requires(header_length > 0, AamvaParserResources.ErrorHeaderSize);
			Contract.Requires(number_of_entries > 0, AamvaParserResources.ErrorZeroEntries);
			Contract.Requires(source != null);
			
			Contract.EnsuresOnThrow<ParserException>(found_bar_codes != null);
			
			try
			{
				// Directory entries follow the header, ten characters each: a two-letter
				// designator, a four-digit offset and a four-digit length. The scan stops at the
				// first DL or ID entry. If none is found within number_of_entries, start is left
				// just past the last entry and the digits there are read anyway.
				int start = header_length;
				int index = 0;
				while(index < number_of_entries) {
					string bc_Id = source.Substring(start, 2);
					if (bc_Id == "DL" || bc_Id == "ID") {
						this._fields["DTYPE"] = bc_Id;
						break;//we don't care about the offset
					}
					++index;
					start += 10;
				}
				
				// An offset that is one short, landing on a digit of the designator, is moved one
				// character further; the length is used as it is.
				int subfile_start_pos = Convert.ToInt32 (source.Substring (start + 2, 4));
				// For an entry at index 17, the offset comes from indexes 19 to 22 and the length
				// from 23 to 26. Non-digits make Convert throw.
				int subfile_length = Convert.ToInt32 (source.Substring (start + 6, 4));
				if (Char.IsDigit (source [subfile_start_pos])) {
					subfile_start_pos += 1;
				}
				
				// sometimes (Quebec) the lengths did not work
				if (subfile_start_pos + subfile_length > source.Length) {
					// Clamps the length to the end of the text: offset 40 with length 180 in a
					// 200-character text gives 160.
					subfile_length = source.Length - subfile_start_pos;
				}
				
				string subfile = source.Substring(subfile_start_pos, subfile_length);
				// Drops the designator when the subfile begins with it, so the first element code
				// starts at index 0.
				if (subfile.StartsWith ("DL") || subfile.StartsWith ("ID")) {
					subfile = subfile.Substring (2);
				}

				// Both the element separator and the segment terminator end an element. Pieces
				// shorter than three characters are skipped.
				var codes = subfile.Split(data_element_separator, segment_terminator);
				foreach (var e in codes)
				{
					if (!string.IsNullOrEmpty(e) && e.Length >= 3 )
					{
						// The first three characters are the code and the trimmed rest is the
						// value: DAQ123 followed by a space gives DAQ and 123. A repeated code
						// keeps the later value.
						string code = e.Substring(0, 3);
						string val = e.Substring(3, e.Length - 3).Trim(new char[] { ' ', '\t', '\r', '\n' });
						found_bar_codes[code] = val;
					}
				}	
			}
			catch(ParserException ex)
			{
				Contract.EnsuresOnThrow<ParserException>(found_bar_codes != null);
				// Redundant, but illustrative
				throw;
			}
        }

		public ParserResult Parse (string normalizedText, string scannedText)
		{
			Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

			_fields = new Dictionary<string,string> ();
			fields_desc = new Dictionary<string,string> ();
			found_bar_codes = new Dictionary<string,string> ();
			_failed = new List<string> ();

			_fields.Add ("SPEC", "NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000");

			this.source = normalizedText;

			int indent_level = Debug.IndentLevel;
			try {
				Debug.IndentLevel++;
				this.ParseHeader ();
				Debug.IndentLevel--;
				
				CreateDictionary();

				Debug.IndentLevel++;
				ParseFields (mandatory, mandatory: true);
				Debug.IndentLevel--;

				Debug.IndentLevel++;
				ParseFields (optional, mandatory: false);
				Debug.IndentLevel--;
				
				// Runs after both field passes, so the dates are already stored under their mapped
				// names, and before the card is built from them.
				ConvertDates();
				
				// Now create the card object
				var card = new IdentityCardPresenter (this._fields);

				ValidateCard(card);

				// Return result

				return new ParserResult (
					card,
					_fields.Keys.ToArray (),
					_failed.ToArray ());
			}
			catch (ParserException ex) {
				AamvaPDF417.Error (indent_level, ex);
				return null;
			}
			catch (Exception ex) {
				AamvaPDF417.Error (indent_level, ex);
				return null;
			}
		}

		private void ValidateCard(IdentityCardPresenter card)
		{
			if (card.JurisdictionCode != "NC")
			{
				throw new ParserException("not NC");
			}
		}
		
		private void ConvertDates ()
		{
			string val;
			
			string[] date_fields = {"ExpirationDate", "Birthdate", "IssueDate"};
			
			foreach (string s in date_fields)
			{
				if (_fields.TryGetValue(s, out val))
				{
					// Hyphens are removed before the rotation: 2025-12-31 becomes 20251231 and
					// then 12312025, with the first four characters moved to the end.
					val = val.Replace ("-", "");
					val = (val + val.Substring (0, 4)).Remove (0, 4);
					_fields[s] = val;
				}
			}
		}

		void ParseFields (
			Dictionary<string,string> codes,
			bool mandatory)
		{
			string val;
			foreach (var key in codes.Keys)
			{
				if (this.found_bar_codes.ContainsKey(key))
				{
					// get key-value pairs
					bool success = this.found_bar_codes.TryGetValue (key, out val);

					if (success) {
						var k = codes[key];
						// Save the <keyword, key> pair. We'll further down map these keys
						// onto names used in the Identification Card result

						this._fields.Add (k, val);
					}
				}
				else if (mandatory)
					AddFailed(codes[key]);
			}

		}
		
		public V01_Aamva36_NC ()
			: base(17, 0)
		{
		}

		void ParseHeader ()
		{
			try
			{
				Contract.Requires(this.source.Length > this.header_length);

				if (this.source[0] != '@') {
					throw new ParserException (AamvaParserResources.ComplianceIndicatorNotFound);
				}

				this.data_element_separator = this.source [1];
				this.record_separator = this.source [2];
				if (record_separator != (char)0x1C && record_separator != (char)0x1E) {
					throw new ParserException (AamvaParserResources.RecordSeparatorNotFound);
				}
				this.segment_terminator = this.source [3];

				this.file_type = this.source.Substring (4, 7);
				
				if (file_type != "AAMVA36") {
					throw( new ParserException("Not AAMVA36") );
				}
				
				// get the first six bytes then replace the letter A for number 6
				var iin = this.source.Substring (8, 6).Replace ('A', '6');
				
				this._fields.Add ("IIN", iin);

				if (this.aamva_version_number != Convert.ToInt32 (this.source.Substring (14, 1))) {
					throw new ParserException (AamvaParserResources.RecordSeparatorNotFound);
				}
				
				this.number_of_entries = Convert.ToInt32 (this.source.Substring (15, 2));
				
				if (this.number_of_entries <= 0) {
					this.number_of_entries = 1;
				}
			}
			catch(ParserException ex)
			{
				Contract.EnsuresOnThrow<ParserException>(this.number_of_entries > 0);
				throw;
			}
		}
	}
}
