/*
 * Declares three marker attributes with no members or usage limits.
 */
using System;

namespace SELVARIA
{
    public class AddressAttribute : Attribute
    {
    };
    public class NameAttribute : Attribute
    {
    }
    public class DocumentAttribute : Attribute
    {
    }
}
