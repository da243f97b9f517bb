using Xunit;

// The parsers are shared static instances that keep each scan's fields, as the program reads one
// card at a time; the tests do the same.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
