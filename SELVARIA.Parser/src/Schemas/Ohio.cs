/*
 * Jurisdiction schemas, each selected by its Schema attribute code, that rewrite a license number
 * read from a card. Each one takes the license or customer ID value, trims it and passes its
 * leading characters through Convert.
 */
using System;
using SELVARIA.aamva_parser;
namespace SELVARIA.Schemas
{
    [Schema("OH")]
    class Ohio: Schema
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));

            // The ref id already holds the trimmed value, so the caller gets it even when false is
            // returned. Only a length of exactly 10 succeeds; 9 or more than 10 returns false.
            if (id.Length < 9)
            {
                return false; //too short
            }
            if (id.Length == 10)
            {
                // Characters 0 to 1 and 2 to 3 are converted as separate pairs, and the rest from
                // index 4 is kept as read.
                id = Convert(id.Substring(0, 2))
                    + Convert(id.Substring(2, 2))
                    + id.Substring(4, id.Length - 4);
                return true;
            }
            return false;
        }
    }

    //california
    [Schema("CA")]
    class California : Schema
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));

            if (id.Length < 8)
            {
                return false; //too short
            }
            // Any length of 8 or more is accepted, and only the first two characters go through
            // Convert.
            id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
            return true;
        }
    }
}
