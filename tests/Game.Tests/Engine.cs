using Xunit;

// The tests share the engine stand-in's one world, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
