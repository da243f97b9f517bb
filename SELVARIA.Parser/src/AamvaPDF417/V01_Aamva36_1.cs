/*
 * Parses barcode text whose header names the file type AAMVA36, for any jurisdiction except NC.
 * Parse resets its state, reads the fixed header for separators, IIN and entry count, and lets
 * CreateDictionary fill found_bar_codes. It then maps the mandatory and optional codes to field
 * names. Missing mandatory fields are only listed as failures. Any exception, including the NC
 * rejection, makes Parse return null.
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

	[AamvaPDF417Parser("NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000", Priority=3, Guid="{A2CCE503-9E92-493d-BDDC-21D8F0FB7C81}")]
	internal sealed class V01_Aamva36_1 : BaseV01, IParser
	{
        public ParserResult Parse (string normalizedText, string scannedText)
        {
			Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

			_fields = new Dictionary<string,string> ();
			fields_desc = new Dictionary<string,string> ();
			found_bar_codes = new Dictionary<string,string> ();
			_failed = new List<string> ();

			_fields.Add ("SPEC", "NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000");

			this.source = normalizedText;

			// The level is captured before any increment, so Error gets the starting level even
			// when an exception skips a matching decrement.
			int indent_level = Debug.IndentLevel;
			try {
				Debug.IndentLevel++;
				this.ParseHeader ();
				Debug.IndentLevel--;
				
				// ParseFields only reads found_bar_codes, which is still empty here, so this call
				// must fill it between the header parse and field mapping.
				CreateDictionary();

				Debug.IndentLevel++;
				ParseFields (mandatory, mandatory: true);
				Debug.IndentLevel--;

				Debug.IndentLevel++;
				ParseFields (optional, mandatory: false);
				Debug.IndentLevel--;
				
				// Now create the card object
				var card = new IdentityCardPresenter (this._fields);

				// Rejects cards whose jurisdiction is NC. V01_Aamva36_NC accepts only those, so
				// any card passes exactly one of the two checks.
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
			if (card.JurisdictionCode == "NC")
			{
				throw new ParserException("doesn't support NC");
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
					// Moves the first four characters to the end: 20251231 becomes 202512312025,
					// then 12312025. A value shorter than four characters throws.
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
			// A found code adds its value under the mapped name, and Add throws if that name is
			// already in _fields. A missing code is recorded as failed only in the mandatory pass.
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
        
        /// <summary>
        /// Passes header length 17 and version number 0; ParseHeader compares the version with the
        /// single digit at index 14.
        /// </summary>
        public V01_Aamva36_1 ()
            : base(17, 0)
        {
        }
        
        void ParseHeader ()
        {
			try
			{
				Contract.Requires(this.source.Length > this.header_length);
				
				if (this.source [0] != '@') {
					throw new ParserException (AamvaParserResources.ComplianceIndicatorNotFound);
				}
				
				this.data_element_separator = this.source [1];
				this.record_separator = this.source [2];
				if (record_separator != (char)0x1C && record_separator != (char)0x1E) {
					throw new ParserException (AamvaParserResources.RecordSeparatorNotFound);
				}
				this.segment_terminator = this.source [3];
				
				// The seven characters from index 4 must read AAMVA36. So indexes 8 to 10 are A36,
				// and the IIN built below always starts with 636.
				this.file_type = this.source.Substring (4, 7);
				
				if (file_type != "AAMVA36") {
					throw (new ParserException ("Not AAMVA36"));
				}

				// get the first six bytes then replace the letter A for number 6

				var iin = this.source.Substring (8, 6).Replace ('A', '6');
				
				this._fields.Add ("IIN", iin);
				
				if (this.aamva_version_number != Convert.ToInt32 (this.source.Substring (14, 1))) {
					throw new ParserException (AamvaParserResources.RecordSeparatorNotFound);
				}
				
				// The entry count is the two digits at indexes 15 and 16. A non-digit makes
				// Convert throw, and zero or less is raised to 1.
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
