
/*
 * Declares one parse call taking normalized and scanned text, returning ParserResult.
 */
namespace SELVARIA {
    interface IParser {
        ParserResult Parse (string normalizedText, string scannedText);
    }
}
