using Xunit;

// The tests share ports on 127.0.0.1 (SMTP on 25), the user's documents folder and the
// add-in's static state, so they run one class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
