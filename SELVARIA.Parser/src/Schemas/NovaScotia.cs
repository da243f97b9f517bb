/*
 * Canada schema tagged with code NS, adding nothing of its own.
 */
using SELVARIA;

namespace SELVARIA.Schemas
{
    [Schema ("NS")]
    internal class NovaScotia : Canada
    {
        public NovaScotia () : base ()
        {
        }        
    }
}
