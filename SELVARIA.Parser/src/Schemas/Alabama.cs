/*
 * Supplies the AL rules. A license number is accepted only at exactly eight characters, with its
 * first two passed through Convert. Name parts come from a five-field, comma-separated Name value,
 * falling back to the base schema when Name does not fit that pattern.
 */
using System.Text.RegularExpressions;

namespace SELVARIA.Schemas
{
    [SchemaAttribute("AL")]
    class Alabama : Schema
    {
        /// <summary>
        /// Five comma-separated fields in the order fn, mn, poutix, ln, suffix, where fn and ln
        /// must be non-empty. For example, 'JOHN,PAUL,,DOE,JR' gives fn 'JOHN', mn 'PAUL', an empty
        /// poutix, ln 'DOE' and suffix 'JR'.
        /// </summary>
        private const string namePattern = @"^(?<fn>[^,]+),(?<mn>[^,]*),(?<poutix>[^,]*),(?<ln>[^,]+),(?<suffix>[^,]*)$";

        /// <summary>
        /// Lengths below 7, exactly 7 and above 8 all return false, and id still holds the trimmed
        /// value in those cases.
        /// </summary>
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 7)
                return false;

            if (id.Length == 8)
            {
                id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each name method runs the pattern on Name on its own, so a Name that fails it sends
        /// every part to the base schema.
        /// </summary>
        public override bool FirstName(IdentityCardPresenter proxy, ref string fn)
        {
            var name  = proxy.GetAnyValue("Name");
            var match = Regex.Match(name, namePattern);
            if (match.Success)
            {
                fn = match.Groups["fn"].Value;
                return true;
            }

            return base.FirstName(proxy, ref fn);
        }

        public override bool LastName(IdentityCardPresenter proxy, ref string ln)
        {
            var name = proxy.GetAnyValue("Name");
            var match = Regex.Match(name, namePattern);
            if (match.Success)
            {
                ln = match.Groups["ln"].Value;
                return true;
            }

            return base.LastName(proxy, ref ln);
        }

        public override bool MiddleName(IdentityCardPresenter proxy, ref string mn)
        {
            var name  = proxy.GetAnyValue("Name");
            var match = Regex.Match(name, namePattern);
            if (match.Success)
            {
                mn = match.Groups["mn"].Value;
                return true;
            }

            return base.MiddleName(proxy, ref mn);
        }

        public override bool NameSuffix(IdentityCardPresenter proxy, ref string result)
        {
            var name  = proxy.GetAnyValue("Name");
            var match = Regex.Match(name, namePattern);
            if (match.Success)
            {
                result = match.Groups["suffix"].Value;
                return true;
            }

            return base.NameSuffix(proxy, ref result);
        }

        public override bool NamePrefix(IdentityCardPresenter proxy, ref string result)
        {
            var name  = proxy.GetAnyValue("Name");
            var match = Regex.Match(name, namePattern);
            if (match.Success)
            {
                result = match.Groups["poutix"].Value;
                return true;
            }

            return base.NamePrefix(proxy, ref result);
        }

        
    }
}
