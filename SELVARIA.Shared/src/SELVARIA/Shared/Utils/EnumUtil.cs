/*
 * Maps enum values to and from display text taken from their DescriptionAttribute, falling back to
 * ToString when a member has none.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace SELVARIA.Shared.Utils
{
    public static class EnumUtil
    {
        public static String GetDescription(Enum en)
        {
            var type = en.GetType();

            // A value with no single named member, such as an undefined 5 or a flags combination,
            // has no matching member, so its ToString text is returned.
            var memInfo = type.GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                var attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }

            return en.ToString();
        }

        public static String[] GetDescriptions(Type enumType)
        {
            var items = new List<String>();

            foreach (Object item in Enum.GetValues(enumType))
            {
                items.Add(GetDescription((Enum)item));
            }

            return items.ToArray();
        }

        /// <summary>
        /// Compares the exact, case-sensitive text against each value's description in the order
        /// Enum.GetValues returns them. Returns the first match as a boxed enum, or null if nothing
        /// matches.
        /// </summary>
        public static Object ParseFromDescription(Type enumType, String value)
        {
            foreach (Object item in Enum.GetValues(enumType))
            {
                if (value == GetDescription((Enum)item))
                {
                    return item;
                }
            }

            return null;
        }
    }
}
