using System.Runtime.InteropServices;

// RalneVan.Impl.Platform picks this assembly by its Guid when the game runs on Android.
[assembly: Guid("c7b565d4-7110-4925-9c14-4e98fe1d66e5")]
