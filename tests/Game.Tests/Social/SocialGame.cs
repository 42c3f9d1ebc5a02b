using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using PlayerGame = UnityPlayer.Game;

namespace Game.Tests.Social
{
    /// <summary>
    /// Starts for the social jobs' tests: a player past the tutorial, and the machine's region.
    /// </summary>
    internal static class SocialGame
    {
        /// <summary>
        /// The first boot (account made), the tutorial marked done as its end does, and a second
        /// boot to the main menu on the same saves.
        /// </summary>
        public static void BootPastTutorial(this GameSession game)
        {
            game.BootToMainMenu();
            game.Get<IGameState>().TutorialFinished = true;
            game.Get<SaveDataSignal>().Dispatch();
            PlayerGame.Quit();
            game.Boot();
            if (!game.RunUntil(game.IsShowing<MainMenuView>, 120))
            {
                throw new InvalidOperationException("The game did not reach the main menu");
            }
        }

        /// <summary>
        /// Closes with the back button what covers the main menu (a poster, a popup), as a player
        /// would, until the menu has the focus and its buttons answer.
        /// </summary>
        public static void OnMainMenu(this GameSession game)
        {
            for (var i = 0; i < 5 && !game.RunUntil(MenuFocused, 2); i++)
            {
                Player.SetKey(KeyCode.Escape, true);
                game.Command("wait 0.1");
                Player.SetKey(KeyCode.Escape, false);
            }
            if (!MenuFocused())
            {
                throw new InvalidOperationException("The main menu stays covered");
            }
        }

        private static bool MenuFocused()
        {
            return FocusableUiView.CurrInteractibleView is MainMenuView;
        }

        /// <summary>
        /// The active objects with the component.
        /// </summary>
        public static T[] Active<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
        }

        /// <summary>
        /// What the game writes to the console (its log, the pages it opens) while the action runs.
        /// </summary>
        public static string Output(Action action)
        {
            var console = Console.Out;
            var output = new System.IO.StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        /// <summary>
        /// The regional settings the game runs under (as LANG sets them), for the test's thread.
        /// </summary>
        public static IDisposable Region(string culture)
        {
            var previous = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = culture.Length == 0 ? CultureInfo.InvariantCulture : new CultureInfo(culture);
            return new Restore(() => CultureInfo.CurrentCulture = previous);
        }

        private class Restore : IDisposable
        {
            private readonly Action _restore;

            public Restore(Action restore)
            {
                _restore = restore;
            }

            public void Dispose()
            {
                _restore();
            }
        }
    }
}
