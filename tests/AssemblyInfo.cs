using Xunit;

// The tests share one scratch registry, one drive file and the program's singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
