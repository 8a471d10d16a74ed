using Xunit;

// One API port, one Application.Current: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
