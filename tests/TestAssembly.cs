using Xunit;

// The mod keeps static state (translations, patches, pest levels), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
