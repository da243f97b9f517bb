/*
 * Registers jurisdiction code AB for a schema that inherits all of its behaviour from Canada.
 */
namespace SELVARIA.Schemas
{
    [Schema("AB")]                                                          
    class Alberta : Canada
    {
    }
}
