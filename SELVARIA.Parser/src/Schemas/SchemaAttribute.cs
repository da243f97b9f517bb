/*
 * Marks a schema class with its jurisdiction code; allowed once per class and not inherited by
 * subclasses.
 */
using System;

namespace SELVARIA.Schemas
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class SchemaAttribute : Attribute
    {
        public SchemaAttribute(string jc)
        {
            JC = jc;
        }

        public String JC { get; private set; }
    }
}
