using System;
using System.Globalization;

namespace SELVARIA
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// Validates the day range. This function determines the days in month
        /// and restricts the day value of dd to that range instead of 31 as set
        /// in the standard.
        /// </summary>
        /// <returns>"day"</returns>
        /// <param name="eyy">Eyy.</param>
        /// <param name="emm">Emm.</param>
        /// <param name="dd">Dd.</param>
        public static string ValidateDaysInMonth (string eyy, string emm, string dd)
        {
            int days_in_month = DateTime.DaysInMonth (
                                    int.Parse (eyy),
                                    int.Parse (emm));

            dd = (int.Parse (dd) > days_in_month) ? days_in_month.ToString (CultureInfo.InvariantCulture) : dd;

            return dd;
        }

        /// <summary>
        /// Instance-style wrapper so a string can call DateTime.TryParseExact directly.
        /// </summary>
        public static bool TryParseExact (
            this string dts,
            string format,
            IFormatProvider fp,
            DateTimeStyles style,
            out DateTime dt)
        {
            return DateTime.TryParseExact (dts, format, fp, style, out dt);
        }
    }
}
