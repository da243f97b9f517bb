using System;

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

        public static readonly string[] Elements2000 =
        {
            "DAASAMPLE,JOHN,Q", "DAQ12345678", "DAG100 TEST ROAD", "DAIAUSTIN", "DAJTX", "DAK78701",
            "DBA20300704", "DBB19850704", "DBC1", "DBD20220704",
        };

        public static readonly string[] Elements2009 =
        {
            "DCSSAMPLE", "DACJANE", "DADQUINN", "DAQ12345678", "DBB07041985", "DBA07042030", "DBD07042022",
            "DBC2", "DAG100 TEST ROAD", "DAIAUSTIN", "DAJTX", "DAK787010000", "DCGUSA",
        };

        public static readonly string[] ElementsCanada =
        {
            "DCSSAMPLE", "DCTJOHN,Q", "DAQ123456789", "DBB19850704", "DBA20300704", "DBC1",
            "DAG100 TEST AVE", "DAITORONTO", "DAJON", "DAKM5V 2T6", "DCGCAN",
        };

        /// <summary>A standard AAMVA 3-track stripe, a track a line; ohio licence AB123456 as 0102123456.</summary>
        public const string Stripe =
            "%OHCOLUMBUS^SAMPLE$JANE$Q^100 TEST ROAD^?\n" +
            ";6360230102123456=300719850704?\n" +
            "%0 43215      D NONE      NONE2508180BROBLU?";

        /// <summary>An AAMVA 019 stripe: a separator between the IIN and the number; Arizona licence 123456789.</summary>
        public const string Stripe019 =
            "%AZPHOENIX^SAMPLE$JANE^100 TEST ROAD^?;636026=123456789=300719850704?%0 85001      D NONE      NONE2508180BROBLU?";

        /// <summary>A CAC v3 record: "IDUS3", four header characters, then the fixed-width fields.</summary>
        public static string Cac(string isSponsor, string name)
        {
            return "IDUS3ABCD" + isSponsor + name.PadRight(27) + "1234567890" + "00" + "04JUL1985" + "510180BROBLU" +
                "YYYYY" + "01JAN2020" + "01JAN2030" + "DD2   " + "01JAN2022" + "01JAN2030" + "AN" + "ACT" + "N" +
                "LT    " + "O3  " + "IIIO+ ";
        }

        /// <summary>A health card stripe: IIN and number, name, expiry YYMM, "799", sex, birth date, issue date.</summary>
        public const string HealthCard =
            "%B6101501234567890^SAMPLE/JANE Q^300779921985070400000002207040?" +
            ";6101501234567890=3007?;0000000000?";
    }
}
