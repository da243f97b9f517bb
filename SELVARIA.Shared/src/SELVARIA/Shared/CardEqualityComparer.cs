/*
 * Treats two cards as equal when they are the same reference or when both Number and IIN match; a
 * null never equals a non-null card.
 */
using System.Collections.Generic;


namespace SELVARIA.Shared
{
    public class CardEqualityComparer : IEqualityComparer<Card>
    {
        public bool Equals(Card x, Card y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            if (x.Number == y.Number && x.IIN == y.IIN)
            {
                return true;
            }
                    
            return false;
        }

        public int GetHashCode(Card obj)
        {
            // Equal cards always share this constant hash, so hashed collections tell cards apart
            // only through Equals.
            return 1;
        }
    }
}
