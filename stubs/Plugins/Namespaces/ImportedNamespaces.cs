// Stands in for third-party namespaces that game files import but never use (RSG in PowerUpsManager.cs,
// Tide in ContestChestFlowFXView.cs, IO.Ads in QuitGamePopupMediator.cs): declared empty.
namespace RSG
{
}

namespace Tide
{
}

namespace IO.Ads
{
}
