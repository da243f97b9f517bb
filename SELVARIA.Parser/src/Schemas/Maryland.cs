/*
 * Maryland license numbers: ids shorter than 13 characters after trimming are rejected, and longer
 * ones have their first two characters passed through Convert with the rest kept.
 */
using System;
using System.Runtime.CompilerServices;
namespace SELVARIA.Schemas
{
	[Schema("MD")]
	internal class Maryland : Schema
	{
		public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
		{
			id = Trim(proxy.GetAnyValue(new[] {"LicenseNumber", "CustomerIdNumber"}));
			if (id.Length < 13)
				return false;

			id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
			return true;
		}
	}
}
