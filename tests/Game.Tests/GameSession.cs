using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner;
using WELDAZO.Runner.Views;
using Commands = UnityPlayer.Commands;
using PlayerGame = UnityPlayer.Game;

namespace Game.Tests
{
    /// <summary>
    /// The game started as the player starts it (Context with the game's ContextView, the shipped
    /// config and Resources), on saves of its own, driven by the player's frames and commands.
    /// </summary>
    public class GameSession : IDisposable
    {
        private readonly string _saves = Path.Combine(Path.GetTempPath(), "WELDAZO-tests", Path.GetRandomFileName());
        private readonly Commands _commands = new Commands(TextWriter.Null);

        /// <summary>
        /// The game reads the machine's clock for its day (the day's event, the daily challenge,
        /// the daily video) and the contest's week, which the server ends on Monday at 00:00 UTC:
        /// a session started in the last two minutes of either waits for its end, so that no test
        /// sees its day or its week change under it.
        /// </summary>
        public GameSession()
        {
            var utc = DateTime.UtcNow;
            var weekEnd = utc.Date.AddDays(7 - ((int)utc.DayOfWeek + 6) % 7) - utc;
            var dayEnd = DateTime.Today.AddDays(1) - DateTime.Now;
            var end = weekEnd < dayEnd ? weekEnd : dayEnd;
            if (end < TimeSpan.FromMinutes(2))
            {
                System.Threading.Thread.Sleep(end + TimeSpan.FromSeconds(1));
            }
        }

        /// <summary>
        /// A fresh engine on this session's saves (PlayerPrefs and the SDK's local data), the static
        /// state as a new process finds it, the same random draws each time, then the start.
        /// </summary>
        public void Boot()
        {
            Player.Reset();
            NewProcess.Start();
            UnityEngine.Random.InitState(1);
            Player.PrefsPath = Path.Combine(_saves, "PlayerPrefs.json");
            Player.DataPath = _saves;
            PlayerGame.Boot();
        }

        /// <summary>Boots on an empty save, creates the account the first boot asks for, and waits for the main menu.</summary>
        public void BootToMainMenu()
        {
            Boot();
            Assert(RunUntil(IsShowing<AccountView>, 120), "the account window");
            Command("click Create");
            Assert(RunUntil(IsShowing<MainMenuView>, 30), "the main menu");
        }

        /// <summary>A player command: click, swipe, tap, wait...</summary>
        public bool Command(string line)
        {
            return _commands.Run(line);
        }

        public T Get<T>()
        {
            return RunnerContext.GetInstance<T>();
        }

        public bool IsShowing<T>() where T : WELDAZO.Runner.UI.NGUI.BaseUIView
        {
            return Get<IRootUIViewManager>().IsShowing<T>();
        }

        public bool RunUntil(Func<bool> done, float seconds)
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

        /// <summary>The messages the game logs while the action runs: those of the one type, if given.</summary>
        public static List<string> Logged(Action action, LogType? only = null)
        {
            var logged = new List<string>();
            Application.LogCallback record = (message, stackTrace, type) =>
            {
                if (only == null || type == only) logged.Add(message);
            };
            Application.logMessageReceived += record;
            try
            {
                action();
            }
            finally
            {
                Application.logMessageReceived -= record;
            }
            return logged;
        }

        public void Dispose()
        {
            Player.Reset();
            if (Directory.Exists(_saves))
            {
                Directory.Delete(_saves, true);
            }
        }

        private static void Assert(bool reached, string what)
        {
            if (!reached)
            {
                throw new InvalidOperationException("The game did not reach " + what);
            }
        }
    }
}
