using Xunit;

// Tests share the stand-in engine's static state: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
