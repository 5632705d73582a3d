// The program under test is one process-wide container (Mvx), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
