using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;

namespace Game.Tests.Game
{
    /// <summary>
    /// The game's parts as the start makes them: a fresh player (empty PlayerPrefs), the shipped
    /// config read through RunnerConfig from the Resources folder, and the coroutine host.
    /// </summary>
    internal static class GameWorld
    {
        public static RunnerConfig LoadConfig()
        {
            Player.Reset();
            PlayerPrefs.DeleteAll();
            var config = new RunnerConfig(new LocalConfigResources());
            config.LoadAll();
            config.ProcessAll();
            return config;
        }

        /// <summary>
        /// GameState starts its controllers' coroutines on the context's host when it is made.
        /// </summary>
        public static GameState NewGameState()
        {
            RunnerContext.MonoInstance = new GameObject("Context").AddComponent<CoroutineHost>();
            return new GameState();
        }

        private class CoroutineHost : MonoBehaviour
        {
        }
    }
}
