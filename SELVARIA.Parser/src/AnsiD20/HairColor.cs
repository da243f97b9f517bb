/*
 * Maps hair color codes to display names: GetColor returns the name for a known code and the code
 * itself otherwise, and Contains tells whether a code is known. Lookups use the default
 * case-sensitive comparer, so "blk" comes back unchanged, and a null code throws
 * ArgumentNullException.
 */
using System.Collections.Generic;

namespace SELVARIA.AnsiD20
{
    public static class HairColor
    {
        public static string GetColor(string colorCode)
        {
            string color;
            if (hairColor.TryGetValue(colorCode, out color))
            {
                return color;
            }

            return colorCode;
        }

        public static bool Contains(string colorCode)
        {
            return hairColor.ContainsKey(colorCode);
        }
        /// <summary>
        /// Holds both three-letter and two-letter codes; BRO and BRN both give Brown, while BN
        /// gives Blond.
        /// </summary>
        static readonly Dictionary<string, string> hairColor = new Dictionary<string, string>()
        {
            {"BAL", "Bald"}
            ,
            {"BLK", "Black"}
            ,
            {"BLN", "Blond"}
            ,
            {"BRO", "Brown"}
            ,
            {"GRY", "Grey"}
            ,
            {"RED", "Red/Auburn"}
            ,
            {"BRN", "Brown"}
            ,
            {"SDY", "Sandy"}
            ,
            {"WHI", "White"}
            ,
            {"UNK", "Unknown"}
            ,
            {"BD", "Bald"}
            ,
            {"BK", "Black"}
            ,
            {"BN", "Blond"}
            ,
            {"BR", "Brown"}
            ,
            {"GY", "Grey"}
            ,
            {"RD", "Red/Auburn"}
            ,
            {"WH", "White"}
        };
    }
}
