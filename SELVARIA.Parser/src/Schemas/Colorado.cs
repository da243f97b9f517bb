/*
 * Colorado rules for the license number and the name parts, selected through the CO schema
 * attribute. For PDF417 results each name method prefers its own field and otherwise splits the
 * combined Name field. Other parser types fall back to Schema.
 */
using System;
using System.Runtime.CompilerServices;
namespace SELVARIA.Schemas
{
	[Schema("CO")]
	internal class Colorado : Schema
	{
		public override bool LicenseNumber(IdentityCardPresenter proxy, ref string id)
		{
			// Accepts ids of 2 to 8 characters after trimming: the first two go through Convert
			// and the rest is kept, so a 7-character id keeps its last five as they are. Shorter
			// or longer ids return false.
			id = Trim(proxy.GetAnyValue(new[] {"LicenseNumber", "CustomerIdNumber"}));
			if (id.Length < 2)
				return false;

			if (id.Length < 9)
			{
				id = Convert(id.Substring(0, 2)) + id.Substring(2, id.Length - 2);
				return true;
			}
			return false;
		}

		public override bool FirstName(IdentityCardPresenter proxy, ref string fn)
		{
			ParserType ty = proxy.ParserType;
			if (ty == ParserType.AamvaPDF417)
			{
				string fname = proxy.GetAnyValue(new[] {"FirstName"}).Trim();
				string name = proxy.GetAnyValue(new[] {"Name"}).Trim();
				name = IdentityCardPresenter.RemoveSuffix(name);
				if (string.IsNullOrEmpty(fname))
				{
					// Name is split on a comma, '$', '@' or space into at most three parts, with
					// empty parts dropped. "DOE,JOHN,A B" gives DOE, JOHN and "A B", so the first
					// name is DOE.
					string[] names = name.Split(new[] {',', '$', '@', ' '},
											 3, StringSplitOptions.RemoveEmptyEntries);
					if (names.Length > 0)
						fname = names[0].Trim(IdentityCardPresenter.nameSeparators);
				}
				fn = fname;
				return true;
			}
			return base.FirstName(proxy, ref fn);
		}

		public override bool LastName(IdentityCardPresenter proxy, ref string ln)
		{
			ParserType ty = proxy.ParserType;
			if (ty == ParserType.AamvaPDF417)
			{
				string fname = proxy.GetAnyValue(new[] {"LastName"}).Trim();
				string name = proxy.GetAnyValue(new[] {"Name"}).Trim();
				name = IdentityCardPresenter.RemoveSuffix(name).Trim(IdentityCardPresenter.nameSeparators);

				if (string.IsNullOrEmpty(fname))
				{
					// The last part is used: "DOE,JOHN,A B" gives "A B", and "DOE JOHN" gives
					// JOHN.
					var names = name.Split(new[] {',', '$', '@', ' '},
						                     3,
						                     StringSplitOptions.RemoveEmptyEntries);
					if (names.Length > 0)
						fname = names[names.Length - 1].Trim(IdentityCardPresenter.nameSeparators);
				}
				ln = fname;
				return true;
			}
			return base.LastName(proxy, ref ln);
		}

		public override bool MiddleName(IdentityCardPresenter proxy, ref string mn)
		{
			ParserType ty = proxy.ParserType;
			if (ty == ParserType.AamvaPDF417)
			{
				string fname = proxy.GetAnyValue(new[] {"MiddleName"}).Trim();
				string name = proxy.GetAnyValue(new[] {"Name"}).Trim();
				name = IdentityCardPresenter.RemoveSuffix(name).Trim(IdentityCardPresenter.nameSeparators);

				if (string.IsNullOrEmpty(fname))
				{
					var names = name.Split(new[] {',', '$', '@', ' '},
						                     3,
						                     StringSplitOptions.RemoveEmptyEntries);
					// A middle name comes only from three parts, so "DOE JOHN" leaves it empty,
					// and true is still returned.
					if (names.Length > 2)
						fname = names[1].Trim(IdentityCardPresenter.nameSeparators);
				}
				mn = fname;
				return true;
			}
			return base.MiddleName(proxy, ref mn);
		}
	}
}
