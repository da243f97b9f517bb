/*
 * Turns the text of a dependent-record Common Access Card PDF417 barcode into a field dictionary.
 * The constructor picks the fixed-width element layout for the version. Parse resets the
 * dictionaries and checks the header. It then slices the fields with ParseText and uses the
 * "IsSponsor" field to return null for sponsor records. For other records it reformats height and
 * name and wraps the fields in a ParserResult. Any exception restores the debug indent and yields
 * null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;

namespace SELVARIA.CAC
{
    public abstract class DependantBaseCacPaser : BaseCacPaser
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DependantBaseCacPaser"/> class.
        /// </summary>
        /// <param name="version">The version.</param>
        protected DependantBaseCacPaser(int version): base(version)
        {

            // Versions 1 and 2 get their own layouts; 3 and any other value fall through to the
            // version 3 layout.
            switch (version)
            {
                case 1:
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_Dependent_v1);
                    break;
                case 2:
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_Dependent_v2);
                    break;
                case 3:
                default:
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_Dependent_v3);
                    break;
            }

        }

        /// <summary>
        /// Parses the specified normalized text.
        /// </summary>
        /// <param name="normalizedText">The normalized text.</param>
        /// <param name="scannedText">The scanned text.</param>
        /// <returns></returns>
        public override ParserResult Parse(string normalizedText, string scannedText)
        {
            Contract.Requires(!String.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);

            _fields = new Dictionary<string, string>();
            _fields_desc = new Dictionary<string, string>();
            _found_bar_codes = new Dictionary<string, string>();

            // The version is part of the spec name, e.g. "Common Access Card v3".
            _fields.Add("SPEC", "Common Access Card v" + _version);

            _source = normalizedText;

            int indent = Debug.IndentLevel;

            try
            {
                Debug.IndentLevel++;
                // Throws ParserException unless the text starts with "IDUS" followed by a digit
                // equal to _version.
                ParseHeader(normalizedText);
                Debug.IndentLevel--;

                Debug.IndentLevel++;
                // IsSponsor throws when "IsSponsor" is missing or is neither "0" nor "1"; the
                // catch below turns that into null as well.
                ParseText();
                // A sponsor record returns null, which leaves it to another parser.
                if (IsSponsor())
                {
                    // The early return skips the decrement further down, so the saved indent is
                    // put back here.
                    Debug.IndentLevel = indent;
                    return null;
                }

                // Height gets a foot mark after its first character and an inch mark at the end,
                // e.g. "510" becomes 5'10".
                ModifyHeight();
                ModifyNames();
                Debug.IndentLevel--;

                IdentityCardPresenter presenter = new IdentityCardPresenter(_fields);

                return new ParserResult(presenter, _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (SELVARIA.aamva_parser.ParserException ex)
            {
                Error(indent, ex);
            }
            catch (Exception ex)
            {
                Error(indent, ex);
            }

            return null;
        }

        /// <summary>
        /// Modifies the names.
        /// </summary>
        private void ModifyNames()
        {
            string value;
            if (_fields.TryGetValue("Name", out value))
            {
                // Every space becomes ", ", including any padding kept from the fixed-width slice,
                // e.g. "DOE JOHN" gives "DOE, JOHN".
                _fields["Name"] = value.Replace(" ", ", ");
            }
        }
    }
}
