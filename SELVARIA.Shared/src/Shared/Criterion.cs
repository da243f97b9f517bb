/*
 * Generic predicate that returns true when an item meets a condition.
 */
namespace Shared
{
    public delegate bool Criterion<T>(T item);
}
