using System;
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using Commands = UnityPlayer.Commands;
using PlayerGame = UnityPlayer.Game;
using WELDAZO.Runner;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using Xunit;

namespace Game.Tests.Start
{
    /// <summary>
    /// The game started as the player starts it: Context with the game's ContextView, the shipped
    /// config and Resources, frames until the main menu shows.
    /// </summary>
    public class BootTests : IDisposable
    {
        private readonly string _saves = Path.Combine(Path.GetTempPath(), "WELDAZO-tests", Path.GetRandomFileName());

        public void Dispose()
        {
            Player.Reset();
            if (Directory.Exists(_saves))
            {
                Directory.Delete(_saves, true);
            }
        }

        [Fact]
        public void AnEmptySaveBootsToTheMainMenuOnceTheAccountIsCreated()
        {
            Boot();

            Assert.True(RunUntil(IsShowing<AccountView>, 120));
            Assert.False(IsShowing<MainMenuView>());
            new Commands(TextWriter.Null).Run("click Create");

            Assert.True(RunUntil(IsShowing<MainMenuView>, 30));
            Assert.False(IsShowing<LoaderView>());
        }

        [Fact]
        public void ASecondBootReadsTheSaveTheFirstLeft()
        {
            Boot();
            RunUntil(IsShowing<AccountView>, 120);
            new Commands(TextWriter.Null).Run("click Create");
            Assert.True(RunUntil(IsShowing<MainMenuView>, 30));
            RunnerContext.GetInstance<IInventory>().Coins += 250;
            RunnerContext.GetInstance<SaveDataSignal>().Dispatch();
            PlayerGame.Quit();

            Boot();

            Assert.True(RunUntil(IsShowing<MainMenuView>, 120));
            Assert.Equal(250, RunnerContext.GetInstance<IInventory>().Coins);
        }

        /// <summary>
        /// A fresh engine on this test's saves (PlayerPrefs and the SDK's local data), then the start.
        /// </summary>
        private void Boot()
        {
            Player.Reset();
            Player.PrefsPath = Path.Combine(_saves, "PlayerPrefs.json");
            Player.DataPath = _saves;
            PlayerGame.Boot();
        }

        private static bool IsShowing<T>() where T : WELDAZO.Runner.UI.NGUI.BaseUIView
        {
            return RunnerContext.GetInstance<IRootUIViewManager>().IsShowing<T>();
        }

        private static bool RunUntil(Func<bool> done, float seconds)
        {
            var end = Time.unscaledTime + seconds;
            while (!done())
            {
                if (Time.unscaledTime >= end)
                {
                    return false;
                }
                PlayerGame.Step();
            }
            return true;
        }
    }
}
