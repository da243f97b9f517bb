/*
 * Reports details of the assembly that contains CommonParser: its full version string and its
 * revision number. The name is the GuidAttribute value on CommonParser when that attribute is
 * present, otherwise the assembly's simple name.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SELVARIA
{
    public static class ParserDescriptor
    {
        public static string GetVersion ()
        {
            var type = typeof (CommonParser);
            var version = type.Assembly.GetName ().Version;
            return version.ToString ();
        }

        public static string GetName ()
        {
            var type = typeof (CommonParser);
            var attr = (GuidAttribute)Attribute.GetCustomAttribute (
                           type, typeof (GuidAttribute));
            return (attr != null) ? attr.Value : type.Assembly.GetName ().Name;
        }

        public static int GetRevision ()
        {
            var type = typeof (CommonParser);
            return type.Assembly.GetName ().Version.Revision;
        }
    }
}
