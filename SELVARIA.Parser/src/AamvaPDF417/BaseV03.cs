using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace SELVARIA.AamvaPDF417
{
    using aamva_parser;

    /// <summary>
    /// Shared by the 2005 parsers: loads the mandatory and optional code-to-name maps.
    /// </summary>
    internal class BaseV03 : AamvaPDF417
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseV03" /> class.
        /// </summary>
        /// <param name="header_length">Length of the mandatory header</param>
        /// <param name="aamva_version_number"></param>
        public BaseV03(int header_length, int aamva_version_number)
            : base(header_length, aamva_version_number)
        {
            Contract.Requires(header_length > 0);

            mandatory = DataElementMap(AamvaParserResources.Aamva2D03MandatoryElements);
            optional = DataElementMap(AamvaParserResources.Aamva2D03OptionalElements);
        }

        /// <summary>
        /// Datas the element map.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        private Dictionary<string, string> DataElementMap(string list)
        {
            Contract.Requires(!String.IsNullOrEmpty(list));

            Dictionary<string, string> map = new Dictionary<string, string>();

            foreach (string s1 in list.Split('\n'))
            {
                if (String.IsNullOrEmpty(s1))
                {
                    continue;
                }

                // Each line is "code<TAB>field name"; a repeated code makes Add throw.
                string[] pair = s1.Split('\t');
                map.Add(pair[0], pair[1]);
            }

            return map;
        }
    }
}
