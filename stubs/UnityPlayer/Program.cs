// Stand-in for the Unity player (the host's part): loads the game's assemblies, makes the first scene's start
// object (a GameObject "Context" with the game's ContextView), runs frames with a fixed time step, and reads
// plain commands from standard input:
//   wait <seconds>            runs frames for that long
//   click <name or path>      NGUI's OnClick sent to the active object ("Button" or "MainMenuView(Clone)/Play"),
//                             else the IMGUI button with that text pressed (the SDK's test-purchase "Buy")
//   swipe <left|right|up|down>, tap   a finger (the mouse) on the screen, as the game's input reads it
//   key <KeyCode>             a key pressed for a frame, then released ("key Escape": the phone's back key)
//   screen                    prints the active views and their labels' texts, and an IMGUI dialog's buttons
//   quit                      ends (so does the end of the input); every script hears OnApplicationQuit
// Debug.Log is written to standard output by the engine stand-in.
using System;
using System.IO;

namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Game.Boot();
            var commands = new Commands(Console.Out);
            string line;
            while (!UnityEngine.Host.Player.QuitRequested && (line = Console.In.ReadLine()) != null)
            {
                if (!commands.Run(line))
                {
                    break;
                }
            }
            Game.Quit();
            return 0;
        }
    }
}
