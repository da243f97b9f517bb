/*
 * Builds the mandatory and optional element maps for subclasses from resource text, turning each
 * tab-separated line into a code-to-column-name entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace SELVARIA.AamvaPDF417
{
    class BaseV02 : AamvaPDF417
    {
        public BaseV02(int header_length, int aamva_version_number)
            : base(header_length, aamva_version_number)
        {
            Contract.Requires(header_length > 0);

            mandatory = DataElementMap(AamvaParserResources.Aamva2D03MandatoryElements);
            optional = DataElementMap(AamvaParserResources.Aamva2D03OptionalElements);
        }

        /// <summary>
        /// Splits on '\n' and skips blank lines; the first tab-separated part is the key and the
        /// second the value, and a repeated key makes Add throw.
        /// </summary>
        private Dictionary<string, string> DataElementMap(string list)
        {
            Contract.Requires(!string.IsNullOrEmpty(list));

            Dictionary<string, string> f = new Dictionary<string, string>();

            string[] arr = list.Split(new char[] { '\n' });

            foreach (string l in arr)
            {
                if (!string.IsNullOrEmpty(l))
                {
                    string[] data = l.Split(new char[] { '\t' });
                    f.Add(data[0], data[1]);
                }
            }

            return f;
        }
    }
}
