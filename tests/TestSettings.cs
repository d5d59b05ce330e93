// Tests run one at a time: several of them load plug-ins and start the server stand-in, and
// assemblies loaded from parallel threads while ActivatorWrap registers types can dead-lock
// Mono's loader.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
