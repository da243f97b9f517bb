/*
 * Parses AAMVA DL/ID 2000 PDF417 text into a dictionary of named fields. Parse clears the per-call
 * state, reads the 19-character header, then calls CreateDictionary and runs ParseFields over the
 * mandatory and optional code maps, which copy values from found_bar_codes into _fields under
 * their field names. Mandatory codes with no value are recorded through AddFailed. Any exception
 * is passed to Error with the indent level from before parsing, and Parse returns null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("AAMVA DL/ID 2000",
	Priority = 1,
	Guid = "{18F65553-5CC7-4fc0-A3F1-EEAD2FB9690A}")]
	sealed class V01 : BaseV01, IParser
	{
		[ContractVerification(false)]
		public ParserResult Parse(string normalizedText, string scannedText)
		{
			Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
			// All four collections are replaced on each call, so a reused instance starts empty
			// instead of carrying fields or failures from the previous text.
			this._fields = new Dictionary<string, string>();
			this.fields_desc = new Dictionary<string, string>();
			this.found_bar_codes = new Dictionary<string, string>();
			this._failed = new List<string>();

			this._fields.Add("SPEC", "AAMVA DL/ID 2000");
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
				if (_fields.TryGetValue(key, out value))
				{
					value = value + value.Substring(0, 4);
					value = value.Remove(0, 4);
					_fields[key] = value;
				}
			}

		}

		/// <summary>
		/// codes maps an element code to a field name, and a code found in found_bar_codes is
		/// stored under that name; _fields.Add throws on a name already present, which Parse turns
		/// into a null result.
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



		public V01()
			: base(header_length: 19, aamva_version_number: 1)
		{
		}

		// AAMVA Spec 3.11.5.1.3 Header Section
		[ContractVerification(false)]
		void ParseHeader()
		{
			// Header layout: [0] '@', [1] data element separator, [2] record separator that must
			// be 0x1E, 0x1C or '6', [3] segment terminator, [4..8] file type, [9..14] IIN,
			// [15..16] version, [17..18] entry count, 19 characters in all.
			try
			{
				Contract.Requires(this.source.Length > this.header_length);

				// first character is an "@" (ANSI specification 7.2.3)
				if (this.source[0] != '@')
				{
					throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
				}
				this.data_element_separator = this.source[1];
				// record_separator example '\x1e'.
				this.record_separator = this.source[2];
				if (this.record_separator != '\x1e' && this.record_separator != '\x1c' && this.record_separator != '6')
				{
					throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
				}
				this.segment_terminator = this.source[3];
				this.file_type = this.source.Substring(4, 5);
				// "ANSI "
				if (this.file_type.Trim() != "ANSI")
				{
					throw new ParserException("Not ANSI");
				}
				this._fields.Add("IIN", this.source.Substring(9, 6));
				// Version "01" converts to 1 and matches; non-digit text makes Convert.ToInt32
				// throw FormatException, which passes the ParserException catch below and reaches
				// the general catch in Parse.
				if (this.aamva_version_number != Convert.ToInt32(this.source.Substring(15, 2)))
				{
					throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
				}
				this.number_of_entries = Convert.ToInt32(this.source.Substring(17, 2));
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
