/*
 * Reads the header and data elements of AAMVA DL/ID 2000 (version 01) PDF417 text into named
 * fields. BaseV01 loads the mandatory and optional element maps from tab-separated resource lists.
 * V01_Aamva630.Parse then resets the per-call state and checks the fixed 19-character header.
 * CreateDictionary fills found_bar_codes, and ParseFields copies each mapped element into _fields.
 * Any exception in that sequence is passed to Error and the result is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
	class BaseV01: AamvaPDF417
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:AG.AamvaPDF417.BaseV01" /> class.
		/// </summary>
		/// <param name="header_length">Length of the header</param>
		public BaseV01(int header_length, int aamva_version_number)
			: base(header_length, aamva_version_number)
		{
			System.Diagnostics.Contracts.Contract.Requires(header_length > 0);
			// Create Mandatory Data Elements Information
			mandatory = this.DataElementMap(AamvaParserResources.Aamva2D01MandatoryElements);
			// Create Optional Data Elements Information
			optional = this.DataElementMap(AamvaParserResources.Aamva2D01OptionalElements);
		}

		/// <summary>
		/// Each non-empty line is split on tab and keyed by its second column, with the first
		/// column as the value. ParseFields matches these keys against barcode element ids, so the
		/// second column must hold the id. A line with no tab throws, and a repeated second column
		/// makes Add throw.
		/// </summary>
		private Dictionary<string, string> DataElementMap(string list)
		{
			System.Diagnostics.Contracts.Contract.Requires(!string.IsNullOrEmpty(list));
			var feMap = new Dictionary<string, string>();
			foreach (var el in list.Split( '\n' )) {
				if ( ! string.IsNullOrEmpty(el)) {
					var values = el.Split('\t');
					feMap.Add( values[1], values[0]);
				}
			}
			return feMap;
		}
	}

	[AamvaPDF417Parser("AAMVA DL/ID 2000", Priority=2, Guid="{1AD8AF8D-1F10-49f0-82D8-DA622268D8B8}")]
	sealed class V01_Aamva630: BaseV01, IParser
	{
		public ParserResult Parse(string normalizedText, string scannedText)
		{
			System.Diagnostics.Contracts.Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
			_fields = new Dictionary<string, string>();
			fields_desc = new Dictionary<string, string>(); //to cache string descriptions
			found_bar_codes = new Dictionary<string, string>();
			_failed = new List<string>();
			_fields.Add("SPEC", "AAMVA DL/ID 2000");

			source = normalizedText;

			// The indent level is saved before parsing because an exception skips the matching
			// decrements.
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

		/// <summary>
		/// Moves the first four characters of each date that is present to its end. For example,
		/// "12345678" plus "1234" is "123456781234", and removing the first four gives "56781234".
		/// A value shorter than four characters throws.
		/// </summary>
		void ConvertDates()
		{
			string base_date;
			foreach( var keys in new string[] { "ExpirationDate", "Birthdate", "IssueDate" } ) {
				if ( _fields.TryGetValue( keys, out base_date ) ) {
					base_date = (base_date + base_date.Substring( 0, 4 )).Remove( 0, 4 );
					_fields[keys] = base_date;
				}
			}
		}
		
		void ParseFields(Dictionary<string,string> codes, bool mandatory)
		{
			string value;
			foreach(string fe_id in codes.Keys) {
				// A data element missing from the card is skipped, or recorded as failed when
				// mandatory. _fields.Add throws if the named field already exists, for example when
				// two codes map to one name.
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

		public V01_Aamva630()
			: base(19, 1)
		{
		}

		/// <summary>
		/// Header layout: '@' at 0, element separator at 1, record separator (char 30 or 28) at 2,
		/// segment terminator at 3, "AAMVA" at 4-8, a 6-character IIN at 9-14, a 2-digit version at
		/// 15-16 and a 2-digit entry count at 17-18. Non-numeric version or count text makes
		/// Convert.ToInt32 throw, and Parse catches that.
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
			if(record_separator != 30 && record_separator != 28) {
				throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
			}
			segment_terminator = source[3];
			file_type = source.Substring(4, 5);
			if(file_type != "AAMVA"){
				throw new ParserException("Not AAMVA");
			}
			_fields.Add("IIN", source.Substring(9, 6) );
			if (this.aamva_version_number != Convert.ToInt32(source.Substring(15, 2))){
				throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
			}
			this.number_of_entries = Convert.ToInt32(source.Substring(17, 2));
			// A count of "00" becomes 1, so number_of_entries stays positive for CreateDictionary.
			if (this.number_of_entries <= 0){
				this.number_of_entries = 1;
			}
		}
	}
}
