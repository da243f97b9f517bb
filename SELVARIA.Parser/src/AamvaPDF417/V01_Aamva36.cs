/*
 * Parses PDF417 text with an "AAMVA36" file type through the same steps as the DL/ID 2000 parser.
 * Parse resets the per-call collections, reads a 16-character header and calls CreateDictionary.
 * ParseFields then copies the values found for the mandatory and optional codes into _fields under
 * their field names, recording missing mandatory ones with AddFailed. On any exception Error is
 * called and Parse returns null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000",
	Priority = 3,
	Guid = "{B54100D6-2B35-40c1-9E71-9214958CD695}")]
	sealed class V01_Aamva36 : BaseV01, IParser
	{
		[ContractVerification(false)]
		public ParserResult Parse(string normalizedText, string scannedText)
		{
			Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

			this._fields = new Dictionary<string, string>();
			this.fields_desc = new Dictionary<string, string>();
			this.found_bar_codes = new Dictionary<string, string>();
			this._failed = new List<string>();

			this._fields.Add("SPEC", "NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000");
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

		void ConvertDates()
		{
			var items = new[] { "ExpirationDate", "Birthdate", "IssueDate" };
			foreach (var key in items)
			{
				string value;
				if (_fields.TryGetValue(key, out value) && value != null)
				{
					value = value + value.Substring(0, 4);
					value = value.Remove(0, 4);
					_fields[key] = value;
				}
			}
		}

		/// <summary>
		/// A code present in found_bar_codes is stored under its mapped field name; _fields.Add
		/// throws on a name already present, ending the parse with null.
		/// </summary>
		void ParseFields(Dictionary<string, string> codes, bool mandatory)
		{

			Contract.Requires(codes != null);

			foreach (var code in codes.Keys)
			{
				string value;
				if (found_bar_codes.ContainsKey(code) && found_bar_codes.TryGetValue(code, out value))
				{
					var data_element = codes[code];
					_fields.Add(data_element, value);
				}
				else if (mandatory)
					AddFailed(codes[code]);
			}
		}

		public V01_Aamva36()
			: base(header_length: 16, aamva_version_number: 0)
		{
		}

		// AAMVA Spec 3.11.5.1.3 Header Section
		[ContractVerification(false)]
		void ParseHeader()
		{
			// Header layout: [0] '@', [1] data element separator, [2] segment terminator, [3..9]
			// "AAMVA36", [13] one-digit version that must be 0, [14..15] entry count; this layout
			// has no record separator.
			try
			{
				Contract.Requires(this.source.Length > this.header_length);

				// first character is an "@" (ANSI specification 7.2.3)
				if (this.source[0] != '@')
				{
					throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
				}
				this.data_element_separator = this.source[1];
				//segment_terminator example: '\r'
				this.segment_terminator = this.source[2];
				this.file_type = this.source.Substring(3, 7);
				// "AAMVA36"
				if (this.file_type != "AAMVA36")
				{
					throw new ParserException("Not AAMVA36");
				}
				// The IIN slice overlaps the file type: chars 7..12 begin with "A36" from
				// "AAMVA36", and replacing 'A' with '6' turns that into "636"; any 'A' in chars
				// 10..12 also becomes '6'.
				var val = this.source.Substring(7, 6);
				var IIN = val.Replace('A', '6');
				this._fields.Add("IIN", IIN);
				if (this.aamva_version_number != Convert.ToInt32(this.source.Substring(13, 1)))
				{
					throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
				}
				this.number_of_entries = Convert.ToInt32(this.source.Substring(14, 2));
				// A zero or negative entry count is raised to 1, so number_of_entries is at least
				// 1 whenever the header parses.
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
