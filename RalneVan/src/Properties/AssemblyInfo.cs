using System.Runtime.CompilerServices;

// The platform assemblies build on the core's internal types (Assert, LeaderboardBase,
// CompetitionBase, AuthTaskRegistry, EmbededResources...), and the tests check its internal rules.
[assembly: InternalsVisibleTo("RalneVan.Android")]
[assembly: InternalsVisibleTo("RalneVan.Default")]
[assembly: InternalsVisibleTo("Game.Tests")]
