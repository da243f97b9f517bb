/*
 * Parses AAMVA DL/ID 2005 text with a 21-character, version 03 header, reading the scanned text.
 * Parse resets the per-call state and reads the header. CreateDictionary finds the DL or ID
 * subfile type and cuts the element data at fixed offset 32 into found_bar_codes. ParseFields then
 * copies the mapped elements into _fields. Mandatory elements missing from the barcode are listed
 * as failed, and any exception yields null after Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2005", Priority=1, Guid="{53E0AE70-2EBE-4864-ACDB-30655AC14686}")]
	sealed class V03_1_AB: BaseV03, IParser
	{
		int jurisdiction_version_number;
		public ParserResult Parse(string normalizedText, string scannedText)
		{
			System.Diagnostics.Contracts.Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
			_fields = new Dictionary<string, string>();
			fields_desc = new Dictionary<string, string>(); //to cache string descriptions
			found_bar_codes = new Dictionary<string, string>();
			_failed = new List<string>();
			_fields.Add("SPEC", "AAMVA DL/ID 2005");

			source = scannedText;

			int I = System.Diagnostics.Debug.IndentLevel;
			try {
				System.Diagnostics.Debug.IndentLevel++;
				ParseHeader();
				System.Diagnostics.Debug.IndentLevel--;
				CreateDictionary();
				System.Diagnostics.Debug.IndentLevel++;
				ParseFields(mandatory, true);
				System.Diagnostics.Debug.IndentLevel--;
				System.Diagnostics.Debug.IndentLevel++;
				ParseFields(optional, false);
				System.Diagnostics.Debug.IndentLevel--;
				var p = new IdentityCardPresenter(_fields);
				return new ParserResult(p, _fields.Keys.ToArray(), _failed.ToArray());
			} catch (ParserException e) {
				Error(I, e);
			} catch(Exception e) {
				Error(I, e);
			}
			return null;
		}

		protected override void CreateDictionary()
		{
			System.Diagnostics.Contracts.Contract.Requires(header_length > 0, AamvaParserResources.ErrorHeaderSize);
			System.Diagnostics.Contracts.Contract.Requires(number_of_entries > 0, AamvaParserResources.ErrorZeroEntries);
			System.Diagnostics.Contracts.Contract.Requires(source != null);
			System.Diagnostics.Contracts.Contract.EnsuresOnThrow<ParserException>( found_bar_codes != null);
			
			int position = header_length;
			int detected_type = 0;
			// Walks the 10-character subfile designators from the end of the header and stores the
			// first "DL" or "ID" as DTYPE. If neither appears, DTYPE stays unset.
			for(int i = 0; i < number_of_entries; i++){
				string s = source.Substring(position,2);
				switch(s){
					case "DL":
					case "ID":
						this._fields["DTYPE"] = s;
						detected_type++;
						break;
				}
				if(detected_type > 0) {
					break;
				}
				position+=10;
			}
			int len = source.Length;
			int detected_subfiele_type_and_record_len = 32;
			// The element data runs from offset 32 to the end, regardless of what the designators
			// contain. Text shorter than 32 characters makes Substring throw, and Parse catches
			// it.
			int record_len = len - detected_subfiele_type_and_record_len;
			string subr = source.Substring(detected_subfiele_type_and_record_len, record_len);
			if(subr.StartsWith("DL") || subr.StartsWith("ID")) {
				subr = subr.Substring(2);
			}
			if(subr.StartsWith("L")) {
				subr = subr.Substring(1);
			}
			var chunk = subr.Split(new [] {data_element_separator,segment_terminator});
			foreach (var item in chunk) {
				if(string.IsNullOrEmpty(item) || item.Length < 3) {
					continue;
				}
				var fld_id =   item.Substring(0,3);
				// Pieces are split on either delimiter. The first three characters are the id, and
				// the rest, trimmed of spaces, tabs and line breaks, is the value. Pieces under
				// three characters are skipped, and later duplicates overwrite earlier ones.
				var fld_val =  item.Substring(3, (item.Length -3) ).Trim(new [] {' ', '\t' , '\r', '\n'});
				if ( ! found_bar_codes.ContainsKey(fld_id)) {
					found_bar_codes.Add(fld_id, fld_val);
				} else  found_bar_codes[fld_id] = fld_val;
			}
		}
		
		/// <summary>
		/// Copies each found element under its mapped field name. _fields.Add throws on a name
		/// already present, such as SPEC, IIN or DTYPE, and that ends the whole parse with a null
		/// result.
		/// </summary>
		void ParseFields(Dictionary<string,string> codes, bool mandatory)
		{
			string value;
			foreach(string fe_id in codes.Keys) {
				if (found_bar_codes.ContainsKey(fe_id))	 {
					if (found_bar_codes.TryGetValue(fe_id,out value))
					{
						var ndi_key = codes[fe_id];
						_fields.Add(ndi_key, value);
					}
				}
				else if (mandatory)
					AddFailed(codes[fe_id]);
			}
		}

		public V03_1_AB()
			: base(21, 3)
		{
		}

		/// <summary>
		/// Header fields: the version at 15-16 must equal 3, the jurisdiction version is at 17-18,
		/// and the entry count is at 19-20, ending the 21-character header. A count of 0 or less is
		/// raised to 1.
		/// </summary>
		void ParseHeader()
		{
			System.Diagnostics.Contracts.Contract.Requires(source.Length > this.header_length);
			System.Diagnostics.Contracts.Contract.EnsuresOnThrow<ParserException>(number_of_entries > 0);
			if (source[0] != '@'){
				throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
			}
			data_element_separator = source[1];
			record_separator = source[2];
			segment_terminator = source[3];
			file_type = source.Substring(4, 5);
			_fields.Add("IIN", source.Substring(9, 6) );
			if (this.aamva_version_number != Convert.ToInt32(source.Substring(15, 2))){
				throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
			}
			this.jurisdiction_version_number  = Convert.ToInt32(source.Substring(17, 2));
			this.number_of_entries = Convert.ToInt32(source.Substring(19, 2));
			if (this.number_of_entries <= 0){
				this.number_of_entries = 1;
			}
		}
	}
}
