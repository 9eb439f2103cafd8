using Xunit;

// The engine stand-in is one static player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
