/*
 * Two jurisdiction schemas, selected by their SchemaAttribute codes, read the license number from
 * LicenseNumber or CustomerIdNumber and trim it. When the length is accepted, the first two
 * characters are replaced by Convert's output. Otherwise they return false, with id still holding
 * the trimmed value.
 */
using System;

namespace SELVARIA.Schemas
{
    [SchemaAttribute("WI")]
    class Wisconsin : Schema
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref String id)
        {
            id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));

            // Wisconsin needs at least 14 characters.
            if (id.Length < 14)
                return false;

            // For a 14-character id, the first two pass through Convert and the last 12 stay as
            // read.
            id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);

            return true;
        }
    }

    [SchemaAttribute("AZ")]
    class Arizona : Schema
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref String id)
        {
            id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));

            if (id.Length < 9)
                return false;

            // Arizona accepts exactly 10 characters; 9 or 11 and more return false.
            if (id.Length == 10)
            {
                id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
                return true;
            }

            return false;
        }
    }

}
