using Xunit;

// XPlatform is process-wide, so tests that set it up must not run side by side.
[assembly: CollectionBehavior (DisableTestParallelization = true)]
