/*
 * License number rules for jurisdictions, each picked by the code in its Schema attribute. Each
 * override reads LicenseNumber or CustomerIdNumber and trims it. When the length fits, it rewrites
 * the first two characters through Convert and returns true. id keeps the trimmed value even when
 * false is returned.
 */
using System;
using System.Diagnostics.Contracts;
namespace SELVARIA.Schemas
{
	[Schema("KY")]
	class Kentucky : Schema
	{
		public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
		{
			id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));

			// Any length of nine or more is accepted.
			if (id.Length < 9)
				return false;

			id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);

			return true;
		}
	}

	[Schema("MA")]
	class Massachusetts : Schema
	{
		public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
		{
			id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));

			if (id.Length < 9)
				return false;

			// Nine characters pass the first check, but only exactly ten are rewritten and
			// accepted.
			if (id.Length == 10)
			{
				id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
				return true;
			}

			return false;
		}
	}

	[Schema("HI")]
	class Hawaii : Schema
	{
		public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
		{
			id = Trim(proxy.GetAnyValue("LicenseNumber", "CustomerIdNumber"));

			if (id.Length < 9)
				return false;

			// As in Massachusetts, nine characters pass the first check but return false.
			if (id.Length == 10)
			{
				id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Nunavut takes every rule from Canada unchanged.
	/// </summary>
	[Schema("NU")]
	class Nunavut : Canada
	{
	}
}
