/*
 * Turns log rows into copies that carry a category. Copying uses reflection over the properties of
 * LogRow, and cloning and conversion to ExtraLogRow both go through it. A row's category is the
 * name of the first group that has a member whose DLID equals the row's Number. The ToExtraRows
 * overloads map each row lazily through that lookup or through a caller-supplied function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVARIA.DalroVo.Groups;

namespace SELVARIA.DalroVo.Data
{
    public static class LogRowExtension
    {
        public static void Copy(this LogRow source, LogRow target)
        {
            CopyRow(source, target);
        }

        public static void CopyRow(LogRow source, LogRow target)
        {
            // Reflects over typeof(LogRow) rather than the runtime type, so for an ExtraLogRow
            // target only LogRow's properties are set. Properties lacking a getter or setter are
            // skipped. Reference-typed values end up shared between source and target.
            Type rowType = typeof(LogRow);
            var properties = rowType.GetProperties();
            foreach (var p in properties)
            {
                if (p.CanRead && p.CanWrite)
                {
                    object value = p.GetValue(source, null);
                    p.SetValue(target, value, null);
                }
            }
        }

        public static LogRow Clone(this LogRow row)
        {
            LogRow target = new LogRow();
            Copy(row, target);
            return target;
        }

        public static ExtraLogRow ToExtraRow(this LogRow row)
        {
            ExtraLogRow target = new ExtraLogRow();
            Copy(row, target);
            return target;
        }

        public static ExtraLogRow ToExtraRow(this LogRow row, string category)
        {
            ExtraLogRow target = row.ToExtraRow();
            target.Category = category;
            return target;
        }

        public static IEnumerable<ExtraLogRow> ToExtraRows(this IEnumerable<LogRow> rows, Func<LogRow, string> categoryFinder)
        {
            // The sequence is lazy, so categoryFinder runs for each row only as the result is
            // enumerated. A null finder gives every row a null Category.
            return rows.Select(r => r.ToExtraRow(categoryFinder == null ? null : categoryFinder(r)));
        }

        public static IEnumerable<ExtraLogRow> ToExtraRows(this IEnumerable<LogRow> rows, IEnumerable<IGroup> groups)
        {
            Func<LogRow, string> find = (r) => FindCategory(r, groups);
            return ToExtraRows(rows, find);
        }

        public static string FindCategory(LogRow row, IEnumerable<IGroup> groups)
        {
            if (row == null || groups == null)
                return null;

            // Groups are taken in enumeration order. If the row's Number matches members of both
            // group A and group B, A's name is returned.
            var cats = groups.Where(g => g.Members.Where(m => m.DLID == row.Number).Any());
            if (!cats.Any())
                return null;
            else
                return cats.First().Name;

        }
    }
}
