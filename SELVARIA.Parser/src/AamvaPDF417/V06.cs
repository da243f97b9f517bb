/*
 * Parses AAMVA DL/ID 2011 (version 06) text. The constructor builds the element maps. Parse reads
 * the 21-character header, calls the inherited CreateDictionary to fill found_bar_codes, and then
 * runs ParseFields to copy the mandatory and optional elements into _fields. Unlike the 2000 and
 * 2005 readers, repeated ids in the resource lists and repeated field names are skipped instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVARIA.aamva_parser;


namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2011", Priority=1, Guid="{76AEE826-FC11-4A1F-9247-1127F9C26932}")]
	sealed class V06: AamvaPDF417, IParser
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:AG.AamvaPDF417.V06" /> class.
		/// </summary>
		public V06(): base(21, 6)
		{
			// Create 2011 Mandatory Data Elements Information
			mandatory = this.DataElementMap(AamvaParserResources.Aamva2D06MandatoryElements);
			// Create 2011 Optional Data Elements Information
			optional = this.DataElementMap(AamvaParserResources.Aamva2D06OptionalElements);
		}

		int jurisdiction_version_number;

		/// <summary>
		/// Keys the map by the first tab column, trimmed, with the second column as the field name.
		/// Trimming drops a trailing '\r' from CRLF lists. When an id repeats, the first line wins,
		/// and a line with no tab still throws.
		/// </summary>
		Dictionary<string, string> DataElementMap(string list)
		{
			System.Diagnostics.Contracts.Contract.Requires(!string.IsNullOrEmpty(list));
			var feMap = new Dictionary<string, string>();
			foreach (var el in list.Split( '\n' )) {
				if ( ! string.IsNullOrEmpty(el)) {
					var split = el.Split('\t');
					var values = new {
						divider = split[0].Trim(new []{' ','\t','\r','\n'}),
						name =  split[1].Trim(new []{' ','\t','\r','\n'})
					};
					if ( ! feMap.ContainsKey( values.divider ) ) {
						feMap.Add( values.divider, values.name);
					}
				}
			}
			return feMap;
		}
		
		public ParserResult Parse(string normalizedText, string scannedText)
		{
			System.Diagnostics.Contracts.Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
			_fields = new Dictionary<string, string>();
			fields_desc = new Dictionary<string, string>(); //to cache string descriptions
			found_bar_codes = new Dictionary<string, string>();
			_failed = new List<string>();
			_fields.Add("SPEC", "AAMVA DL/ID 2011");

			// This reader uses normalizedText, whereas the 2005 readers use scannedText.
			source = normalizedText;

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
		/// A field name already in _fields keeps its first value. So two ids mapped to one name, or
		/// a name such as IIN, do not end the parse.
		/// </summary>
		void ParseFields(Dictionary<string,string> codes, bool mandatory)
		{
			string value;
			foreach(string fe_id in codes.Keys) {
				if (found_bar_codes.ContainsKey(fe_id))	 {
					if (found_bar_codes.TryGetValue(fe_id,out value))
					{
						var ndi_key = codes[fe_id];
						
						if ( ! _fields.ContainsKey( ndi_key ) )
							_fields.Add(ndi_key, value);
					}
				}
				else if (mandatory)
					AddFailed(codes[fe_id]);
			}
		}

		/// <summary>
		/// Uses the same 21-character layout as the version 03 reader: the version at 15-16 must be
		/// 6, the jurisdiction version is at 17-18, and the entry count is at 19-20. Nothing is
		/// trimmed, so a NUL in those digits makes Convert.ToInt32 throw.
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
