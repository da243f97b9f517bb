/*
 * Parses barcode text with a twenty-one-character header whose two-digit version must equal 4.
 * Parse resets its state, reads the header, lets CreateDictionary fill found_bar_codes, and then
 * maps the codes from the tables loaded by BaseV04 to field names. Missing mandatory fields are
 * listed as failures, and any exception makes Parse return null.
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
	// AAMVA 2009
	[AamvaPDF417Parser("AAMVA DL/ID 2009", Priority=2, Guid="{993FE257-A571-49EB-930A-ECC590A5DFBB}")]
	internal sealed class V04 : BaseV04, IParser
	{
        /// <summary>
        /// Holds the two-digit value read from indexes 17 and 18 of the header.
        /// </summary>
        int jurisdiction_version_number;

        public ParserResult Parse (string normalizedText, string scannedText)
        {
			Contract.Requires(!string.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

            _fields = new Dictionary<string,string>();
            fields_desc = new Dictionary<string,string>();
            found_bar_codes = new Dictionary<string,string> ();
            _failed = new List<string> ();
            
            _fields.Add("SPEC", "AAMVA DL/ID 2009");

            this.source = normalizedText;

			int indent_level = Debug.IndentLevel;
            try {
                Debug.IndentLevel++;
                this.ParseHeader ();
                Debug.IndentLevel--;

                // ParseFields only reads found_bar_codes, which was reset empty above, so this
                // call has to fill it before either pass.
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
		
		void ParseFields (
            Dictionary<string,string> codes,
            bool mandatory)
        {
            string val;
            // A found code adds its value under its mapped name, and Add throws if the name
            // already exists. Only the mandatory pass records missing codes as failed.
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
        
        /// <summary>
        /// Passes header length 21 and version 4. Each header field after the file type sits one
        /// index later than in V03_2_AB, because the file type here is five characters.
        /// </summary>
        public V04 ()
            : base(21, 4)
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
				this.segment_terminator = this.source [3];
				
				// Indexes 4 to 8 are kept as the file type without any check. The IIN follows at
				// indexes 9 to 14.
				this.file_type = this.source.Substring (4, 5);
				
				this._fields.Add ("IIN", this.source.Substring (9, 6));
				
				// The version is at indexes 15 and 16, then the jurisdiction version at 17 and 18
				// and the entry count at 19 and 20; a count of zero or less becomes 1.
				if (this.aamva_version_number != Convert.ToInt32 (this.source.Substring (15, 2))) 
				{
					throw new ParserException (AamvaParserResources.RecordSeparatorNotFound);
				}
				
				this.jurisdiction_version_number = Convert.ToInt32 (this.source.Substring (17, 2));
				
				this.number_of_entries = Convert.ToInt32 (this.source.Substring (19, 2));
				
				if (this.number_of_entries <= 0) {
					this.number_of_entries = 1;
				}
			}
			catch(ParserException ex)
			{
				Contract.EnsuresOnThrow<ParserException>(number_of_entries > 0);
				// Redundant, but illustrative
				throw;
			}
        }

    }
}
