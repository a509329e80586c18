using Xunit;

// The app keeps its state in statics, as a phone app does: tests that touch it run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
