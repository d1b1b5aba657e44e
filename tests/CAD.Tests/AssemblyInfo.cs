using Xunit;

// The tests share the static state of CADVariables and of the engine stand-in's scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
