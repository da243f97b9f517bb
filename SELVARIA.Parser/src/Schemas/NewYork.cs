using System;

namespace SELVARIA.Schemas
{
    /// <summary>
    /// https://www.aamva.org/uploadedFiles/MainSite/Content/DigitalLicense/03_AAMVADL-ID_IG_2016_v1_0_20161014.pdf page 40
    /// </summary>
    [Schema("NY")]
    class NewYork : Schema
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            // Only the raw number fields are read, not Cardholder, so the generic fallback value
            // is replaced.
            id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));

            if (id.Length < 9)
                return false;

            // If the license number is 20 chars long, then the front two chars are compressed
            if (id.Length == 20)
            {
                id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
                return true;
            }

            return false;
        }
    }
}
