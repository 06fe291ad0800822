// The tests share the process's environment, registry and locale.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
