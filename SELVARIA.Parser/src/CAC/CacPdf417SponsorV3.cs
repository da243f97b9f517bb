/*
 * Parses Common Access Card sponsor text. The abstract base constructor picks a version-specific
 * element map. Parse resets the field dictionaries, then reads the header and parses the text. It
 * then applies the sponsor check, adjusts height and wraps the fields in a presenter. Any
 * exception is logged at the indent level held on entry and yields null, as does a card that fails
 * the sponsor check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using System.Linq;
using SELVARIA.aamva_parser;

namespace SELVARIA.CAC
{
    /// <summary>
    /// Subclasses pass a version number, which selects the element map and labels the SPEC field.
    /// </summary>
    public abstract class SponsorBaseCacPaser : BaseCacPaser
    {
        protected SponsorBaseCacPaser(int version)
            : base(version)
        {
            // Versions other than 1 and 2 use the version 3 element map.
            switch (version)
            {
                case 1:
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_Sponsor_V1);
                    break;
                case 2:
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_Sponsor_V2);
                    break;
                case 3:
                default:
                    _elements = DataElementMap(CommonAccessCardResources.CacPDF417_TextData_Sponsor_V3);
                    break;
            }
        }




        public override ParserResult Parse(string normalizedText, string scannedText)
        {
            #region Contract

            Contract.Requires(!String.IsNullOrEmpty(normalizedText), AamvaParserResources.TextCannotBeEmpty);
            #endregion


            // New dictionaries on each call keep fields from an earlier parse out of this result.
            _fields = new Dictionary<string, string>();
            _fields_desc = new Dictionary<string, string>();
            _found_bar_codes = new Dictionary<string, string>();

            // For example, version 3 gives the SPEC value "Common Access Card v3".
            _fields.Add("SPEC", "Common Access Card v" + _version);

            _source = normalizedText;

            // Saved so the error log and the early return restore the entry indent level, even
            // when an exception skips a decrement.
            var level = Debug.IndentLevel;
            try
            {

                Debug.IndentLevel++;
                ParseHeader(normalizedText);
                Debug.IndentLevel--;

                
                Debug.IndentLevel++;
                // ParseText must run before IsSponsor, which decides from the parsed fields
                // whether this card is a sponsor card.
                ParseText();
                if (IsSponsor() == false)
                {
                    // Non-sponsor cards return null so another parser can handle them.
                    Debug.IndentLevel = level;
                    return null;
                }

                // Height is adjusted only for cards accepted as sponsor cards.
                ModifyHeight();
                Debug.IndentLevel--;
                

                var presenter = new IdentityCardPresenter(_fields);

                return new ParserResult(presenter, _fields.Keys.ToArray(), _failed.ToArray());
            }
            catch (ParserException ex)
            {
                Error(level, ex);
                return null;
            }
            catch (Exception ex)
            {
                Error(level, ex);
                return null;
            }
        }







    }





    [CACPDF417Parser("Common Access Card v3", Priority = 1, Guid = "{CAEE6508-805A-4E05-B3E1-4D32F48A65B1}")]
    public class CacPdf417SponsorV3 : SponsorBaseCacPaser
    {
        /// <summary>
        /// Fixes the version at 3, so the version 3 sponsor element map is used.
        /// </summary>
        public CacPdf417SponsorV3()
            : base(3)
        {

        }
    }
}
