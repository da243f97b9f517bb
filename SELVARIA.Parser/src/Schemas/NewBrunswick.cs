/*
 * Canada schema tagged with code NB, adding nothing of its own.
 */
using SELVARIA;

namespace SELVARIA.Schemas
{
    [Schema ("NB")]
    internal class NewBrunswick : Canada
    {
        public NewBrunswick () : base ()
        {
        }
    }
}
