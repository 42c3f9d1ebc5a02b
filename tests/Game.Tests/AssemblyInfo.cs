using Xunit;

// Every test drives the one Unity stand-in (its scene, frames and PlayerPrefs): run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
