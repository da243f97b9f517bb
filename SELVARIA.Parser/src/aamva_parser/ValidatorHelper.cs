using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace SELVARIA.aamva_parser
{
    /// <summary>
    /// Helper class to simplify validation code
    /// </summary>
    public static class ValidatorHelper
    {
        /// <summary>
        /// Validaes the field. required field should contain at least spaces or other chars, but the key should exists
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        [Pure]
        public static bool ValidateField(this Dictionary<String, String> fields, string key)
        {
            String value;
            // Only checks that the key exists and is non-null, so an empty or space-only value
            // still passes.
            return fields.TryGetValue(key, out value) && value != null;
        }
    }
}
