/*
 * Parses AAMVA DL/ID 2009 PDF417 text, version 4, into named fields. The constructor builds the
 * mandatory and optional code maps from tab-separated resource text with DataElementMap. Parse
 * resets the per-call collections, reads the 21-character header, calls CreateDictionary, then
 * ParseFields copies each found code's value into _fields under its mapped name. Missing mandatory
 * codes are recorded with AddFailed, and any exception makes Parse return null after calling
 * Error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2009",
	Priority = 1,
	Guid = "{6BE67AD0-D9DF-49D6-822F-55FBCD154786}")]
	sealed class V04_Generic : AamvaPDF417, IParser
	{
		int jurisdiction_version_number;

		/// <summary>
		/// Each non-empty line holds an element code, a tab, then a field name; both are trimmed of
		/// spaces, tabs, CR and LF. A line "code\tname\r" yields code -&gt; name, the first
		/// occurrence of a code wins, and a line with no tab throws IndexOutOfRangeException at
		/// split[1].
		/// </summary>
		Dictionary<string, string> DataElementMap(string list)
		{

			Contract.Requires(!string.IsNullOrEmpty(list));

			var dictionary = new Dictionary<string, string>();
			string[] split_list = list.Split('\n');
			foreach (string element_split in split_list)
			{
				if (!string.IsNullOrEmpty(element_split))
				{
					string[] split = element_split.Split('\t');
					string parsed = split[0].Trim(' ', '\t', '\r', '\n');
					string mandatory = split[1].Trim(' ', '\t', '\r', '\n');
					if (!dictionary.ContainsKey(parsed))
					{
						dictionary.Add(parsed, mandatory);
					}
				}
			}
			return dictionary;
		}

		[ContractVerification(false)]
		public ParserResult Parse(string normalizedText, string scannedText)
		{
			Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

			this._fields = new Dictionary<string, string>();
			this.fields_desc = new Dictionary<string, string>();
			this.found_bar_codes = new Dictionary<string, string>();
			this._failed = new List<string>();

			this._fields.Add("SPEC", "AAMVA DL/ID 2009");
			this.source = normalizedText;
			var indent = Debug.IndentLevel;
			try
			{
				Debug.IndentLevel++;
				this.ParseHeader();
				Debug.IndentLevel--;
				this.CreateDictionary();
				Debug.IndentLevel++;
				this.ParseFields(mandatory, mandatory: true);
				Debug.IndentLevel--;
				Debug.IndentLevel++;
				this.ParseFields(optional, mandatory: false);
				Debug.IndentLevel--;
				var idcard = new IdentityCardPresenter(this._fields);
				var result = new ParserResult(idcard, this._fields.Keys.ToArray(), this._failed.ToArray());
				return result;
			}
			catch (ParserException ex)
			{
				Error(indent: indent, ex: ex);
				return null;
			}
			catch (Exception ex)
			{
				Error(indent: indent, ex: ex);
				return null;
			}
		}

		void ParseFields(Dictionary<string, string> codes, bool mandatory)
		{
			foreach (var code in codes.Keys)
			{
				string value;
				// A field name already in _fields keeps its first value and later codes mapped to
				// it are ignored, so duplicate names don't throw here.
				if (found_bar_codes.ContainsKey(code) && found_bar_codes.TryGetValue(code, out value))
				{
					var data_element = codes[code];
					if (!_fields.ContainsKey(data_element))
					{
						_fields.Add(data_element, value);
					}
				}
				else if (mandatory)
					AddFailed(codes[code]);
			}
		}

		public V04_Generic()
			: base(header_length: 21, aamva_version_number: 4)
		{
			this.mandatory = this.DataElementMap(AamvaParserResources.Aamva2D04HawaiiMandatoryElements);
			this.optional = this.DataElementMap(AamvaParserResources.Aamva2D04HawaiiOptionalElements);
		}

		[ContractVerification(false)]
		void ParseHeader()
		{
			// Header layout: [0] '@', [1..3] separators, [4..8] file type, [9..14] IIN, [15..16]
			// version that must be "04", [17..18] jurisdiction version, [19..20] entry count; only
			// the '@' and the version are checked.
			try
			{
				Contract.Requires(this.source.Length > this.header_length);
				if (this.source[0] != '@')
				{
					throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
				}
				this.data_element_separator = this.source[1];
				this.record_separator = this.source[2];
				this.segment_terminator = this.source[3];
				this.file_type = this.source.Substring(4, 5);
				this._fields.Add("IIN", this.source.Substring(9, 6));
				if (this.aamva_version_number != Convert.ToInt32(this.source.Substring(15, 2)))
				{
					throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
				}
				this.jurisdiction_version_number = Convert.ToInt32(this.source.Substring(17, 2));
				this.number_of_entries = Convert.ToInt32(this.source.Substring(19, 2));
				if (this.number_of_entries <= 0)
				{
					this.number_of_entries = 1;
				}
			}
			catch (ParserException)
			{
				Contract.EnsuresOnThrow<ParserException>(number_of_entries > 0);
				throw;
			}
		}
	}
}
