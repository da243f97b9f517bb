using System.Collections.Generic;
using System.Data;

namespace SELVARIA.DalroVo.Data
{
	static class DataExtentions
	{
		public static DataTable AsDataTable<T>(this IEnumerable<T> varlist)
		{
			DataTable dtReturn = new DataTable();

			System.Reflection.PropertyInfo[] oProps = null;

			// A null sequence gives an empty table with no columns. An empty sequence gives the
			// same.
			if (varlist == null)
			{
				return dtReturn;
			}

			foreach (T rec in varlist)
			{
				// Columns come from the first record's runtime type. Later records are read with
				// those same properties; one that a record's type lacks is left empty.
				if (oProps == null)
				{
					oProps = rec.GetType().GetProperties();
					foreach (System.Reflection.PropertyInfo pi in oProps)
					{
						var colType = pi.PropertyType;
						// DataColumn cannot take Nullable<T>, so the inner type is used. For
						// example, int? becomes an int column.
						if (colType.IsGenericType && colType.GetGenericTypeDefinition() == typeof(System.Nullable<>))
						{
							colType = colType.GetGenericArguments()[0];
						}

						dtReturn.Columns.Add(new DataColumn(pi.Name, colType));
					}
				}

				DataRow dr = dtReturn.NewRow();

				foreach (System.Reflection.PropertyInfo pi in oProps)
				{
					// Null values are stored as DBNull, which is how DataTable marks a missing
					// value.
					dr[pi.Name] = !pi.DeclaringType.IsInstanceOfType(rec) || pi.GetValue(rec, null) == null ? System.DBNull.Value : pi.GetValue(rec, null);
				}

				dtReturn.Rows.Add(dr);
			}
			return dtReturn;
		}
	}

}
