// The collections share per-user files and settings (rtdlocal_config.xml, preferences, the
// remembered login, the add-in's static module), so they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
