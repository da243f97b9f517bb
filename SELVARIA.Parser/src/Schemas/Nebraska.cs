/*
 * Registers the NE schema, which accepts license numbers of at least four characters and passes
 * the first two through Convert.
 */
namespace SELVARIA.Schemas
{
    [SchemaAttribute("NE")]
    class Nebraska : Schema
    {
        public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
        {
            id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));
            if (id.Length < 4)
                return false;

            id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
            return true;
        }
    }
}
