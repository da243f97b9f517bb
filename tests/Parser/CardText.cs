using System;
using System.Linq;

namespace SELVARIA.Tests.Parser
{
    /// <summary>Builds synthetic card texts (no real people) in the layouts the parsers read.</summary>
    static class CardText
    {
        /// <summary>
        /// A PDF417 text: "@", the separators, the file type, IIN, version fields, one DL
        /// designator, then the elements separated by LF and ended by CR.
        /// </summary>
        public static string Pdf417(string fileType, string iin, string versions, params string[] elements)
        {
            var header = "@\n\x1e\r" + fileType + iin + versions + "01";
            var data = "DL" + string.Join("\n", elements) + "\r";
            return header + "DL" + (header.Length + 10).ToString("0000") + data.Length.ToString("0000") + data;
        }

        public static readonly string[] Elements2009 =
        {
            "DCSSAMPLE", "DACJANE", "DADQUINN", "DAQD1234567", "DBB07041985", "DBA07042030", "DBD07042022",
            "DBC2", "DAG100 TEST ROAD", "DAISACRAMENTO", "DAJCA", "DAK958190000", "DAYBRO", "DAU065 IN", "DCGUSA",
        };
    }
}
