/*
 * Tests the gifting tab of the rating view. Sending a gift to Max must start a 24-hour cooldown
 * and leave no friend who can be gifted. A second account, Ann, is made by hand on the local
 * server with a gift held for the player; the player collects it through the bag view and then
 * sends one back. The last test uses FriendGiftingStatusSaving on its own, with no GameSession,
 * and checks the cooldown at fixed times. OpenGifting and Place are the shared helpers for finding
 * the tab and a friend's row.
 */
using System;
using System.Linq;
using Assets.Scripts.Models.FriendGifting;
using RalneVan;
using RalneVan.Default.Server;
using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Views;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests.Social
{
    /// <summary>
    /// The shipped config has one football player standing in for a friend (FAKE_PLAYER_1, "Max")
    /// and a cooldown of 24 hours between two gifts to the same friend, as the local server has.
    /// </summary>
    public class FriendGiftingTests
    {
        [Fact]
        public void AGiftSentToAFriendStartsItsCooldown()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                OpenGifting(game);
                var max = game.Get<IFriendGiftingState>().FriendList.Single(f => f.PlayerName == "Max");
                Assert.True(max.IsAbleToGifting);

                game.Command("click Grid/GiftPlace/Send");
                game.Command("wait 1");

                Assert.False(max.IsAbleToGifting);
                // The cooldown is in seconds: 24 * 3600 is 86400, and the lower bound allows up to
                // a minute to pass between the send and this check.
                Assert.InRange(max.GiftingCooldown, 24 * 3600 - 60, 24 * 3600);
                Assert.Null(UnityPlayer.Commands.Find("Grid/GiftPlace/Send"));
                // Max is the only friend, so once his cooldown starts nobody can be sent a gift.
                Assert.False(game.Get<IFriendGiftingState>().CanSendGiftsToAny);
            }
        }

        [Fact]
        public void AGiftToAnotherAccountIsHeldForItOnTheServerAndOneFromItIsCollected()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                var player = SdkMain.Accounts.MainAccount.Id;
                // Ann needs three things on the server: metadata that gives her name, a friends
                // leaderboard score that lists her, and a MisteryBox gift from her held for the
                // player.
                var ann = Guid.NewGuid();
                AccountsServer.Current.Metadata[ann] = "{\"username\":\"Ann\"}";
                AccountsServer.Save();
                LeaderboardsServer.Report("friends", ann, 300);
                GiftsServer.Send(ann, player, "MisteryBox", null);
                OpenGifting(game);
                var friend = game.Get<IFriendGiftingState>().FriendList.Single(f => f.PlayerName == "Ann");
                Assert.True(friend.IsAbleToGifting);
                Assert.Equal("MisteryBox", friend.Gift);

                // The button is pressed through Ann's row because each row has its own GetAndSend
                // button.
                Place("Ann").Find("GetAndSend").SendMessage("OnClick");
                Assert.True(game.RunUntil(game.IsShowing<BagOpeningView>, 5));
                // The held gift is removed from the server as soon as it is collected, while the
                // bag view is still open.
                Assert.Empty(GiftsServer.Held(player));
                game.Command("click BagOpeningView");
                game.Command("wait 3");
                game.Command("click BagOpeningView");
                game.Command("wait 2");

                OpenGifting(game);
                Place("Ann").Find("Send").SendMessage("OnClick");
                game.Command("wait 1");
                // The server now holds one gift for Ann, and the player is its sender.
                Assert.Equal(player, GiftsServer.Held(ann).Single().Sender);
                Assert.InRange(friend.GiftingCooldown, 24 * 3600 - 60, 24 * 3600);
                var status = SdkMain.Gifts.RequestRecipientsStatus("MisteryBox", new[] { ann.ToString() });
                Assert.True(game.RunUntil(() => status.Finished, 1));
                // The server's cooldown end must also fall between 23.9 and 24 hours from now,
                // matching the client's cooldown.
                Assert.InRange(status.Result.Single().CooldownEndingDate.Value, DateTime.UtcNow.AddHours(23.9), DateTime.UtcNow.AddHours(24));
            }
        }

        [Fact]
        public void AFriendCanBeSentAGiftAgainOnceTheCooldownHasRunOut()
        {
            // Resets the player and gives RunnerContext a bare host component, so
            // FriendGiftingStatusSaving can be made without booting a game.
            Player.Reset();
            RunnerContext.MonoInstance = new GameObject("Context").AddComponent<Host>();
            var statuses = new FriendGiftingStatusSaving();
            var sent = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);
            // Records that "friend" cannot be gifted until 24 hours after the send.
            statuses.UpdateGiftingStatus("friend", "MisteryBox", false, sent.AddHours(24));

            Assert.False(statuses.GetGiftingAvailable("friend", sent.AddHours(23)));
            // At 23 hours, one hour of cooldown is left: 3600 seconds, compared to one decimal
            // place.
            Assert.Equal(3600f, statuses.GetGiftingCooldown("friend", sent.AddHours(23)), 1);
            // The friend can be gifted again at the exact moment the cooldown ends.
            Assert.True(statuses.GetGiftingAvailable("friend", sent.AddHours(24)));
            // A friend with no recorded status cannot be gifted.
            Assert.False(statuses.GetGiftingAvailable("someone else", sent));
        }

        private static void OpenGifting(GameSession game)
        {
            game.OnMainMenu();
            game.Command("click Friends");
            game.Command("wait 1");
            game.Command("click Tabs/Gifting");
            game.Command("wait 1");
        }

        /// <summary>
        /// The friend's row of the gifting tab.
        /// </summary>
        private static Transform Place(string friend)
        {
            // Single fails the test if no row, or more than one row, carries the friend's name.
            return SocialGame.Active<FriendGiftingPlaceView>().Single(p => p.GetComponentsInChildren<UILabel>().Any(l => l.text == friend)).transform;
        }

        private class Host : MonoBehaviour
        {
        }
    }
}
