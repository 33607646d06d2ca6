// The tests share one started site and its database: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
