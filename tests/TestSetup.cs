using Xunit;

// The program keeps its options, caches and threads in static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
