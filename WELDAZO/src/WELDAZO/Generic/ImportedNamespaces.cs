// Namespaces of the generic layer that game files import but take nothing from (CharacterButton,
// GameplayController, ConfigureCommand, ContestController, EarnCoinsController,
// EditorSocialPlatform, StatsSender): declared empty so the imports resolve.
namespace WELDAZO.Generic.Signals
{
}

namespace WELDAZO.Generic.Logic
{
}

namespace WELDAZO.Generic.Commands.SignalCommands
{
}

namespace WELDAZO.Generic.Settings.Model
{
}

namespace WELDAZO.Generic.Log
{
}

namespace WELDAZO.Generic.Services
{
}
