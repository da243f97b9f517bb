/*
 * Returns true when every line holds only digits, A–Z, whitespace, '<' or '*'; an empty line fails
 * and an empty array passes.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace SELVARIA.MRZ
{
    static class CharactersValidator
    {
        public static bool IsValid(string[] mrzText)
        {
            return mrzText.All(
                s => Regex.IsMatch(s, "^[0-9A-Z\\s\\<\\*]+$", RegexOptions.Compiled));
        }
    }
}
