// The parts keep static state (message manager, kernel, engine logs): test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
