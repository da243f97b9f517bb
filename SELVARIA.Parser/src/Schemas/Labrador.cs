/*
 * More jurisdiction schemas that rewrite the first two characters through Convert and differ only
 * in the length rule. LB accepts ten or more characters, MN thirteen or more, and KS exactly ten.
 * Labrador derives from Canada but replaces its LicenseNumber rule.
 */
using System;
using System.Diagnostics.Contracts;
namespace SELVARIA.Schemas
{
	[Schema("LB")]
	class Labrador : Canada
	{
		public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
		{
			id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));

			if (id.Length < 10)
				return false;

			id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);

			return true;
		}
	}

	[Schema("MN")]
	class Minnesota : Schema
	{
		public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
		{
			id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));

			if (id.Length < 13)
				return false;

			id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);

			return true;
		}
	}

	[Schema("KS")]
	class Kansas : Schema
	{
		public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
		{
			id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));

			if (id.Length < 9)
				return false;

			// Nine characters pass the first check but still return false, with id holding the
			// trimmed value.
			if (id.Length == 10)
			{
				id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
				return true;
			}

			return false;
		}
	}
}
