using System.Linq;
using System.Reflection;

namespace SELVARIA
{
    /// <summary>
    /// Copies values between objects whose public properties share the same names.
    /// </summary>
    public static class SmartCopy
    {

        /// <summary>
        /// Every property of T with a same-named property on the source gets its value; the rest
        /// keep T's defaults.
        /// </summary>
        public static T CopyProperties<T>(this object original) where T : new()
        {
            var result = new T();
            var resultProperties = result.GetType().GetProperties();
            var originalProperties = original.GetType().GetProperties();

            foreach (var property in resultProperties)
            {
                //look for the property with the same name and member type in the original
                var matching = originalProperties.Where(p => p.Name == property.Name && p.MemberType == property.MemberType).SingleOrDefault();
                if (matching != null)
                {
                    //found the same property on the corresponding object, copy the value
                    var value = matching.GetValue(original, null);
                    // Throws if the types are not assignable or the target property has no setter.
                    property.SetValue(result, value, null);
                }
            }

            return result;
        }

    }
}
