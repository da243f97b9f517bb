/*
 * Builds the Florida id from LicenseNumber or CustomerIdNumber. It fails under 13 characters;
 * otherwise the first two characters are passed through Convert.
 */
using System;

namespace SELVARIA.Schemas
{

[Schema("FL")]
class Florida : Schema {

	public override bool LicenseNumber( IdentityCardPresenter proxy, ref string id ) {
		id = Trim( proxy.GetAnyValue( "LicenseNumber", "CustomerIdNumber" ) );
		if (id.Length < 13) {
			return false;
		}
		id = Convert(id.Substring( 0, 2 )) + id.Substring( 2, id.Length - 2 );
		return true;
	}
}

}
