using Xunit;

// The engine stand-in keeps one scene in static state, as Unity keeps one per player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
