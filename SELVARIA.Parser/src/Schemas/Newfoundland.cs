/*
 * Builds the Newfoundland license number from the license number or the customer id. Trimmed
 * values shorter than 10 characters are rejected, and the first two characters are rewritten by
 * Convert.
 */
using System;
using XC = SELVARIA.AamvaPDF417;

namespace SELVARIA.Schemas
{
    [SchemaAttribute("NF")]
    class Newfoundland : Canada
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = Trim(proxy.GetAnyValue(AamvaFields.LicenseNumber, AamvaFields.CustomerIdNumber));

            if (id.Length < 10)
            {
                return false;
            }

            id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
            return true;
        }
    }
}
