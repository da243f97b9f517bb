/*
 * Attribute that attaches a set of integer version numbers to a property, possibly several times
 * on one property.
 */
using System;

namespace SELVARIA
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    sealed class CACAttribute : Attribute
    {
        public CACAttribute(params int[] versions)
        {
            Versions = versions;
        }

        public int[] Versions { get; private set; }
    }
}
