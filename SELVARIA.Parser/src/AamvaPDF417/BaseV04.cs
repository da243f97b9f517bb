/*
 * Loads the mandatory and optional element tables from tab-separated resource strings into
 * code-to-name maps at construction. The ParseFields method of a derived parser then copies each
 * found value under its mapped name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace SELVARIA.AamvaPDF417
{
    class BaseV04 : AamvaPDF417
    {
        public BaseV04 (
            int header_length,
            int aamva_version_number)
            : base(header_length, aamva_version_number)
        {

            Contract.Requires (header_length > 0);

            this.mandatory = DataElementMap (AamvaParserResources.Aamva2D04MandatoryElements);
            this.optional = DataElementMap (AamvaParserResources.Aamva2D04OptionalElements);
        }

        Dictionary<string, string> DataElementMap (string list)
        {
            Contract.Requires (!string.IsNullOrEmpty (list));

            var dt = new Dictionary<string, string> ();
            // Each non-empty line is a code, a tab, then a name. A repeated code makes Add throw.
            var codes = list.Split ('\n');
            foreach (var code in codes) {
                if (!string.IsNullOrEmpty (code)) {
                    var tmp = code.Split ('\t');
                    dt.Add (tmp [0], tmp [1]);
                }
            }
            return dt;
        }

    }
}
