// The engine stand-in, the Messenger and Unity singletons are static: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
