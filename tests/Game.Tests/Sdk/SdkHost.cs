using System.Reflection;
using RalneVan;
using UnityEngine.Host;

namespace Game.Tests.Sdk
{
    /// <summary>
    /// Starts the SDK's parts as the game has them: the platform assembly loaded (Platform searches
    /// only loaded assemblies, for Log's logger too), and a MessageQueue running on the Unity
    /// stand-in's frames.
    /// </summary>
    internal static class SdkHost
    {
        public static void LoadPlatform()
        {
            Assembly.Load("RalneVan.Default");
        }

        public static void StartQueue()
        {
            LoadPlatform();
            Player.Reset();
            MessageQueue.CreateMessageQueue();
            Player.Step();
        }
    }
}
