/*
 * Builds the Illinois license number from the license number or the customer id. Trimmed values
 * shorter than 12 characters are rejected, and the first two characters are rewritten by Convert.
 */
using SELVARIA.AamvaPDF417;

namespace SELVARIA.Schemas
{
    /// <summary>
    /// Illinois Drivers License Barcode Format
    /// </summary>
    [SchemaAttribute("IL")]
    class Illinois : Schema
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = Trim(proxy.GetAnyValue(AamvaFields.LicenseNumber, AamvaFields.CustomerIdNumber));

            if (id.Length < 12)
            {
                return false;
            }

            id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
            return true;
        }
    }
}
