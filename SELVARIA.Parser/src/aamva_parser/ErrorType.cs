/*
 * Flag values for an AAMVA parse outcome; Success sets no bits.
 */
using System;

namespace SELVARIA.aamva_parser {
    [Flags]
    internal enum ErrorType {
        Success = 0,
        Error = 0x1,
    }
}
