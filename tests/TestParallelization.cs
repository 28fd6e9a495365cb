// Test classes run one after another: with parallel classes the Mono 6.8 test host now and
// then crashes in native code (SIGSEGV/SIGABRT while loading or compiling a test, or an abort
// reaching a thread-pool thread inside another application domain).
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
