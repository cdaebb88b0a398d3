// The tests share one session, one dispatcher and one settings file, as the running program does.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
