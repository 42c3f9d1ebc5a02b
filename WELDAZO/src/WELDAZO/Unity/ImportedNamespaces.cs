// Namespaces of the Unity layer that game files import but take nothing from (DayEventController,
// FacebookPosterView, HudView, LeaderboardList, RatingPlaceView, RestoreCharView, MessagePopupView,
// NewCharacterView, PlayerView, PowerUpsManager): declared empty so the imports resolve.
namespace WELDAZO.Unity.CoroutineManagerModule
{
}

namespace WELDAZO.Unity.Utils
{
}

namespace WELDAZO.Unity.Types
{
}

namespace WELDAZO.Unity.Services.Facebook.Graph
{
}

namespace WELDAZO.Unity.InputDetector
{
}

namespace WELDAZO.Unity.SwipeDetector.Details
{
}

namespace WELDAZO.Unity.SceneHandling
{
}

namespace WELDAZO.Unity.Exceptions
{
}

namespace WELDAZO.Unity.SimpleMinMax
{
}

namespace WELDAZO.Unity.DebugUtils
{
}
