// Stand-in for the Unity player (the host's part): starts the game as Unity starts a built player.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using UnityEngine;
using UnityEngine.Host;

namespace UnityPlayer
{
    public static class Game
    {
        /// <summary>
        /// Loads every assembly of the player's folder built against UnityEngine (the game, the SDK and its
        /// platforms), as Unity loads its Managed folder, sets the build's levels (the first scene, then the main
        /// scene), then makes the first scene's start object.
        /// </summary>
        public static GameObject Boot()
        {
            LoadAssemblies();
            Player.Levels = new[] { "Start", "MainScene" };
            var context = new GameObject("Context");
            context.AddComponent<WELDAZO.Runner.RunnerContextView>();
            return context;
        }

        /// <summary>
        /// Runs frames until the given (unscaled) seconds have passed.
        /// </summary>
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - Player.TimeStep * 0.001f;
            while (Time.unscaledTime < end)
            {
                Step();
            }
        }

        /// <summary>
        /// One frame (a level loaded in it sends OnLevelWasLoaded with its index in the build's levels).
        /// </summary>
        public static void Step()
        {
            Player.Step();
        }

        /// <summary>
        /// The end of the program: every script hears OnApplicationQuit and PlayerPrefs are saved, as in Unity.
        /// </summary>
        public static void Quit()
        {
            Player.Quit();
        }

        private static void LoadAssemblies()
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name).ToList();
            foreach (var path in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                var name = Path.GetFileNameWithoutExtension(path);
                if (!loaded.Contains(name) && BuiltAgainstUnity(path))
                {
                    Assembly.Load(AssemblyName.GetAssemblyName(path));
                }
            }
        }

        private static bool BuiltAgainstUnity(string path)
        {
            using (var stream = File.OpenRead(path))
            using (var pe = new PEReader(stream))
            {
                if (!pe.HasMetadata)
                {
                    return false;
                }
                var md = pe.GetMetadataReader();
                return md.AssemblyReferences.Any(r => md.GetString(md.GetAssemblyReference(r).Name) == "UnityEngine");
            }
        }
    }
}
