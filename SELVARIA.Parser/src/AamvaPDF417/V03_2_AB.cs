/*
 * Parses barcode text with a twenty-character header whose two-digit version must equal 3. Parse
 * resets its state and reads the header for separators, IIN and entry count. CreateDictionary then
 * splits everything from index 26 onward into element codes, and ParseFields maps mandatory and
 * optional codes to field names. Missing mandatory fields are listed as failures, and any
 * exception makes Parse return null.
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
	// AAMVA 2005
	[AamvaPDF417Parser("AAMVA DL/ID 2005", Priority=1, Guid="{AEA4F8EB-F4D8-412C-9366-77A7205A6CD9}", CountryCode="CAN", JC="AB")]
	internal sealed class V03_2_AB : BaseV03, IParser
	{
        /// <summary>
        /// Holds the two-digit value read from indexes 16 and 17 of the header.
        /// </summary>
        int jurisdiction_version_number;

        public ParserResult Parse (string normalizedText, string scannedText)
        {
			Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

            _fields = new Dictionary<string,string>();
            fields_desc = new Dictionary<string,string>();
            found_bar_codes = new Dictionary<string,string> ();
            _failed = new List<string> ();
            
            _fields.Add("SPEC", "AAMVA DL/ID 2005");

            this.source = normalizedText;

			int indent_level = Debug.IndentLevel;
            try {
                Debug.IndentLevel++;
                this.ParseHeader ();
                Debug.IndentLevel--;

                this.CreateDictionary ();
                Debug.IndentLevel++;
                ParseFields (this.mandatory, mandatory:true);
                Debug.IndentLevel--;
                Debug.IndentLevel++;
                ParseFields (this.optional, mandatory:false);
                Debug.IndentLevel--;

                var card = new IdentityCardPresenter (this._fields);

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
        
        
        protected override void CreateDictionary ()
        {
			Contract.Requires(header_length > 0, AamvaParserResources.ErrorHeaderSize);
			Contract.Requires(number_of_entries > 0, AamvaParserResources.ErrorZeroEntries);
			Contract.Requires(source != null);
			Contract.EnsuresOnThrow<ParserException>(found_bar_codes != null);

			try
			{
				// The directory scan only sets DTYPE from the first DL or ID designator. The
				// position where it stops is not used, since the subfile is taken at a fixed
				// offset.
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

				// The subfile runs from index 26 to the end of the text. A text shorter than 26
				// characters makes Substring throw, so Parse returns null.
				int subfile_start_pos = 26;
				int subfile_length = source.Length - subfile_start_pos;
				var subfile = source.Substring(subfile_start_pos, subfile_length);
				if (subfile.StartsWith("DL") || subfile.StartsWith("ID"))
				{
					subfile = subfile.Substring(2);
				}
				// A leading L left after the designator is also removed, so a subfile starting
				// IDLDAQ is reduced to one starting DAQ.
				if (subfile.StartsWith("L"))
				{
					subfile = subfile.Substring(1);
				}

				var codes = subfile.Split(data_element_separator, segment_terminator);
				foreach (var e in codes)
				{
					if (!string.IsNullOrEmpty(e) && e.Length >= 3 )
					{
						// The code is the first three characters and the value is the rest,
						// trimmed of spaces, tabs and line breaks. A repeated code keeps the later
						// value.
						string code = e.Substring(0, 3);
						string val = e.Substring(3, e.Length - 3).Trim(new char[] { ' ', '\t', '\r', '\n' });
						found_bar_codes[code] = val;
					}
				}	
			}
			catch(ParserException ex)
			{
				Contract.EnsuresOnThrow<ParserException>(found_bar_codes != null);
				throw;
			}            
        }
		
		
		void ParseFields (
            Dictionary<string,string> codes,
            bool mandatory)
        {
            string val;
            // A found code adds its value under the mapped name, and Add throws if that name is
            // already in _fields. Only the mandatory pass records missing codes as failed.
            foreach (var key in codes.Keys) {
                if (this.found_bar_codes.ContainsKey (key)) {
                    bool success = this.found_bar_codes.TryGetValue (key, out val);
                    if (success) {
                        var k = codes[key];
                        this._fields.Add (k, val);
                    }
                }
                else if (mandatory)
                    AddFailed(codes[key]);
            }
        }
        
        public V03_2_AB ()
            : base(20, 3)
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
				
				// No record separator or file type check is made here, unlike the AAMVA36 parsers.
				// Characters 1 to 3 are taken as they are.
				this.data_element_separator = this.source [1];
				this.record_separator = this.source [2];
				this.segment_terminator = this.source [3];
				
				this.file_type = this.source.Substring (4, 4);
				
				this._fields.Add ("IIN", this.source.Substring (8, 6));
				
				// The version is the two digits at indexes 14 and 15. The entry count at 18 and 19
				// is raised to 1 when it is zero or less.
				if (this.aamva_version_number != Convert.ToInt32 (this.source.Substring (14, 2))) {
					throw new ParserException (AamvaParserResources.RecordSeparatorNotFound);
				}
				
				this.jurisdiction_version_number = Convert.ToInt32 (this.source.Substring (16, 2));
				
				this.number_of_entries = Convert.ToInt32 (this.source.Substring (18, 2));
				
				if (this.number_of_entries <= 0) {
					this.number_of_entries = 1;
				}
			}
			catch(ParserException ex)
			{
				Contract.EnsuresOnThrow<ParserException>(number_of_entries > 0);
				throw;
			}
        }

    }
}
