using System.Linq;
using Game.Tests.Social;
using UnityEngine;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using Xunit;

namespace Game.Tests.Meta
{
    public class GameCenterTests
    {
        /// <summary>
        /// Max costs 250 coins. On the team tab his card leads to him; the select button buys him,
        /// makes him the selected character and shows him in the new character popup.
        /// </summary>
        [Fact]
        public void Choosing_another_character_in_the_game_center_makes_it_the_selected_one()
        {
            using (var game = new GameSession())
            {
                game.BootPastTutorial();
                var inventory = game.Get<IInventory>();
                inventory.Coins = 250;
                game.OnQuietMainMenu();

                game.Click("MainMenuView/Me");
                game.Click("Tabs/Team");
                // The cards have no names of their own: his is clicked as the player's click does.
                var card = SocialGame.Active<CharacterData>().Single(c => c.Character.Name == "Max" && c.GetComponent<UIButton>() != null);
                card.SendMessage("OnClick");
                Assert.True(game.RunUntil(() => MetaGame.Label("GameCenterView/Panels/Me/Name") == "Max", 5));
                game.Click("Select/SelectOptions");

                Assert.Equal("Max", inventory.SelectedCharacter);
                Assert.True(inventory.IsCharacterUnlocked("Max"));
                Assert.Equal(0, inventory.Coins);
                Assert.True(game.RunUntil(() => UnityPlayer.Commands.Find("NewCharacterView/TapToContinue") != null, 10));
                Assert.Equal("Max", MetaGame.Label("NewCharacterView/_characterName"));
                game.Click("NewCharacterView/Touch");
                Assert.True(game.RunUntil(() => !game.IsShowing<NewCharacterView>(), 5));
            }
        }

        /// <summary>
        /// Close centres the carousel on the selected character while the screen fades out; the
        /// screen opened again takes its buttons, and closes from the team tab.
        /// </summary>
        [Fact]
        public void The_game_center_opened_again_takes_its_buttons_and_closes_from_the_team_tab()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                game.OnMainMenu();
                game.Click("MainMenuView/Me");
                game.Click("GameCenterView/Close");
                Assert.True(game.RunUntil(() => FocusableUiView.CurrInteractibleView is MainMenuView, 5));

                game.Click("MainMenuView/Me");
                game.Click("Tabs/Team");
                Assert.NotNull(UnityPlayer.Commands.Find("Panels/Team"));
                var view = SocialGame.Active<GameCenterView>().Single();
                game.Click("GameCenterView/Close");
                Assert.True(game.RunUntil(() => view.CurrState == BaseUIView.State.Hidden, 5));
            }
        }
    }
}
