using System;
using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using Game.Tests.Social;
using Commands = UnityPlayer.Commands;

namespace Game.Tests.Meta
{
    /// <summary>
    /// Runs for the meta jobs' tests, played from the main menu as a player plays them.
    /// </summary>
    internal static class MetaGame
    {
        /// <summary>
        /// The main menu once the popups it opens by itself on a start (the day's event, the
        /// first time reward) have come and been closed.
        /// </summary>
        public static void OnQuietMainMenu(this GameSession game)
        {
            for (var i = 0; i < 3; i++)
            {
                game.RunUntil(() => false, 2);
                game.OnMainMenu();
            }
        }

        /// <summary>
        /// Play, then a shield as soon as the run is under way.
        /// </summary>
        public static void StartRun(this GameSession game)
        {
            var state = game.Get<IGameState>();
            game.Click("MainMenuView/Play");
            Check(game.RunUntil(() => state.IsRunning, 20), "the run");
            for (var i = 0; i < 10 && !state.IsShieldActive; i++)
            {
                game.KeepShieldUp();
                game.RunUntil(() => state.IsShieldActive, 0.5f);
            }
            Check(state.IsShieldActive, "a shield up");
        }

        /// <summary>
        /// A double tap while no shield is up and the player holds one: the shield takes the next
        /// crash, so the run goes on.
        /// </summary>
        public static void KeepShieldUp(this GameSession game)
        {
            var state = game.Get<IGameState>();
            if (state.IsRunning && !state.IsShieldActive && game.Get<IInventory>().Shields > 0)
            {
                game.Command("tap");
                game.Command("tap");
            }
        }

        /// <summary>
        /// Runs on (the shield kept up) until the condition holds or the run ends; whether it
        /// holds.
        /// </summary>
        public static bool RunOnUntil(this GameSession game, Func<bool> done, float seconds)
        {
            var state = game.Get<IGameState>();
            for (var s = 0f; s < seconds && state.IsRunning && !done(); s += 0.2f)
            {
                game.KeepShieldUp();
                game.RunUntil(done, 0.2f);
            }
            return done();
        }

        /// <summary>
        /// Waits for the run to end, then goes back to the main menu.
        /// </summary>
        public static void EndRun(this GameSession game)
        {
            var state = game.Get<IGameState>();
            Check(game.RunUntil(() => !state.IsRunning, 300), "the end of the run");
            // The screens after a run (save me, new record, game over) are left with the back
            // button; the boxes picked up are opened with a tap.
            for (var i = 0; i < 20 && !game.RunUntil(() => FocusableUiView.CurrInteractibleView is MainMenuView, 2); i++)
            {
                if (game.IsShowing<BagOpeningView>())
                {
                    game.Command("click BagOpeningView");
                    continue;
                }
                Player.SetKey(KeyCode.Escape, true);
                game.Command("wait 0.1");
                Player.SetKey(KeyCode.Escape, false);
            }
            Check(FocusableUiView.CurrInteractibleView is MainMenuView, "the main menu");
        }

        /// <summary>
        /// Clicks the object at the path once it is on screen and its button takes clicks.
        /// </summary>
        public static void Click(this GameSession game, string path)
        {
            Check(game.RunUntil(() =>
            {
                var go = Commands.Find(path);
                var button = go == null ? null : go.GetComponent<UIButton>();
                return go != null && (button == null || button.isEnabled);
            }, 10), path);
            game.Command("click " + path);
        }

        /// <summary>
        /// The text of the active label at the path, or null.
        /// </summary>
        public static string Label(string path)
        {
            var go = Commands.Find(path);
            return go == null ? null : go.GetComponent<UILabel>().text;
        }

        public static void Check(bool reached, string what)
        {
            if (!reached)
            {
                throw new InvalidOperationException("The game did not reach " + what);
            }
        }
    }
}
