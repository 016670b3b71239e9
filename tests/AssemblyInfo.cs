// The tests share one in-process business-server stand-in, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
