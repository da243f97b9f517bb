/*
 * Parses barcode text laid out partly like the 2000 DL/ID format into a field dictionary. Parse
 * resets the shared collections, stores a SPEC entry, checks the header and calls
 * CreateDictionary. It then copies values from found_bar_codes into _fields twice: once for the
 * mandatory codes, recording each absent one as failed, and once for the optional codes. The
 * result wraps _fields in an IdentityCardPresenter and lists the parsed and failed names. Any
 * exception is passed to Error and yields null.
 */
using System;
using System.Collections.Generic;
using SELVARIA.aamva_parser;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Diagnostics;

namespace SELVARIA.AamvaPDF417
{
	[AamvaPDF417Parser("NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000", Priority = 3, Guid = "{73322AF3-15AC-4ED3-9B2B-22B89C875FF4}")]
	sealed class V01_Aamva10_AR : BaseV01, IParser
	{
		public V01_Aamva10_AR()
			: base(17, 1){}

		public ParserResult Parse(string normalizedText, string scannedText)
		{
			Contract.Requires(!String.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
			_fields = new Dictionary<string, string>();
			fields_desc = new Dictionary<string, string>();
			found_bar_codes = new Dictionary<string, string>();
			_failed = new List<string>();
			_fields.Add("SPEC", "NON STANDARD PARTIALLY BASED ON AAMVA DL/ID 2000");
			source = normalizedText;
			// The indent level at entry is kept so Error receives it even when an exception skips
			// a matching decrement.
			int level = Debug.IndentLevel;
			try
			{
				++Debug.IndentLevel;
				ParseHeader();
				--Debug.IndentLevel;
				//parse mandatory fields
				CreateDictionary();
				++Debug.IndentLevel;
				ParseFields(mandatory, true);
				--Debug.IndentLevel;
				++Debug.IndentLevel;
				ParseFields(optional, false);
				--Debug.IndentLevel;
				var presenter = new IdentityCardPresenter(_fields);
				// Parsed names are the keys of _fields, so SPEC is always among them.
				return new ParserResult(presenter, _fields.Keys.ToArray(), _failed.ToArray());
			}
			catch (ParserException e)
			{
				Error(level, e);
				return null;
			}
			catch (Exception exc)
			{
				Error(level, exc);
				return null;
			}
		}

		private void ConvertDates()
		{
			foreach (var key in new string[] { "ExpirationDate", "Birthdate", "IssueDate" })
			{
				string date;
				if (_fields.TryGetValue(key, out date) && date != null)
				{
					date = (date + date.Substring(0, 4)).Remove(0, 4);
					_fields[key] = date;
				}
			}
		}

		private void ParseFields(Dictionary<string, string> codes, bool mandatory)
		{
			Contract.Requires(codes != null);
			// Each code found in found_bar_codes is stored under its mapped field name.
			// Dictionary.Add throws if that name is already present, and Parse turns that
			// exception into null.
			foreach (var key in codes.Keys)
			{
				string value;
				if (found_bar_codes.ContainsKey(key) && found_bar_codes.TryGetValue(key, out value))
				{
					var field = codes[key];
					_fields.Add(field, value);
				}
				else if (mandatory)
					AddFailed(codes[key]);
			}
		}

		//Aamva1.0 as 2000 
		//but without bar code file types
		//uses list of barcodes
		void ParseHeader()
		{
			Contract.Requires(source.Length > header_length);
			Contract.EnsuresOnThrow<ParserException>(number_of_entries > 0);
			// Header layout: '@', element separator, record separator, segment terminator, then
			// "AAMVA" at index 4 and a one-digit version at index 9.
			if (source[0] != '@') throw new ParserException(AamvaParserResources.ComplianceIndicatorNotFound);
			data_element_separator = source[1];
			segment_terminator = source[3];
			file_type = source.Substring(4, 5);
			if (file_type != "AAMVA")
				throw new ParserException("Not AAMVA36");
			if (aamva_version_number != Convert.ToInt32(source.Substring(9, 1)))
				throw new ParserException(AamvaParserResources.RecordSeparatorNotFound);
			// The entry count is the two characters at index 15 and 16; a zero or negative count
			// is raised to 1.
			number_of_entries = Convert.ToInt32(source.Substring(15, 2));
			if (number_of_entries <= 0) number_of_entries = 1;
		}
	}
}
