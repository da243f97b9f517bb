using System;
using System.Text.RegularExpressions;

namespace SELVARIA.Schemas
{
    /// <summary>
    /// The rules of one jurisdiction. Each rule returns true when it set the value, false to leave
    /// the generic reading in force; this base sets none.
    /// </summary>
    abstract class Schema
    {
        public virtual bool LicenseNumber(IdentityCardPresenter proxy, ref string id) { return false; }

        public virtual bool Address1(IdentityCardPresenter proxy, ref string address) { return false; }

        public virtual bool NamePrefix(IdentityCardPresenter proxy, ref string result) { return false; }

        public virtual bool NameSuffix(IdentityCardPresenter proxy, ref string result) { return false; }

        public virtual bool FirstName(IdentityCardPresenter proxy, ref string fn) { return false; }

        public virtual bool LastName(IdentityCardPresenter proxy, ref string ln) { return false; }

        public virtual bool MiddleName(IdentityCardPresenter proxy, ref string mn) { return false; }

        protected static string Trim(string id)
        {
            return (id ?? String.Empty).Trim();
        }

        /// <summary>
        /// A magnetic stripe stores a leading letter of the number as two digits, 01 = A ... 26 = Z;
        /// anything else is kept as it is.
        /// </summary>
        protected static string Convert(string code)
        {
            int n;
            if (Regex.IsMatch(code, @"^\d{2}$") && (n = Int32.Parse(code)) >= 1 && n <= 26)
                return ((char)('A' + n - 1)).ToString();
            return code;
        }
    }
}
