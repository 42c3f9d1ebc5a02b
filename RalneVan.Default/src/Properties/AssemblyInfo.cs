using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// RalneVan.Impl.Platform picks this assembly by its Guid in the editor and on every platform it
// has no assembly for.
[assembly: Guid("05a9ed06-7210-498e-a7ba-97c40d3f6f6c")]
// The tests set the test store to paid (InAppPurchaseManagerDefault.StorePaid) and answer the
// test-purchase dialog.
[assembly: InternalsVisibleTo("Game.Tests")]
