/*
 * Pairs a scanned card with an accompanying system message text.
 */
namespace SELVARIA.Shared
{
    public sealed class Scan
    {
        public Card Card { get; set; }
        public string SystemMessage { get; set; }
    }
}
