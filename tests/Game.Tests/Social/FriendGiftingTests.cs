using System;
using System.Linq;
using Assets.Scripts.Models.FriendGifting;
using UnityEngine;
using UnityEngine.Host;
using WELDAZO.Runner;
using WELDAZO.Runner.Model;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests.Social
{
    /// <summary>
    /// The shipped config has one football player standing in for a friend (FAKE_PLAYER_1, "Max")
    /// and a cooldown of 24 hours between two gifts to the same friend.
    /// </summary>
    public class FriendGiftingTests
    {
        [Fact]
        public void AGiftSentToAFriendStartsItsCooldown()
        {
            using (var game = new GameSession())
            {
                game.BootToMainMenu();
                game.OnMainMenu();
                game.Command("click Friends");
                game.Command("wait 1");
                game.Command("click Tabs/Gifting");
                game.Command("wait 1");
                var max = game.Get<IFriendGiftingState>().FriendList.Single(f => f.PlayerName == "Max");
                Assert.True(max.IsAbleToGifting);

                game.Command("click Grid/GiftPlace/Send");
                game.Command("wait 1");

                Assert.False(max.IsAbleToGifting);
                Assert.InRange(max.GiftingCooldown, 24 * 3600 - 60, 24 * 3600);
                Assert.Null(UnityPlayer.Commands.Find("Grid/GiftPlace/Send"));
                Assert.False(game.Get<IFriendGiftingState>().CanSendGiftsToAny);
            }
        }

        [Fact]
        public void AFriendCanBeSentAGiftAgainOnceTheCooldownHasRunOut()
        {
            Player.Reset();
            RunnerContext.MonoInstance = new GameObject("Context").AddComponent<Host>();
            var statuses = new FriendGiftingStatusSaving();
            var sent = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);
            statuses.UpdateGiftingStatus("friend", "MisteryBox", false, sent.AddHours(24));

            Assert.False(statuses.GetGiftingAvailable("friend", sent.AddHours(23)));
            Assert.Equal(3600f, statuses.GetGiftingCooldown("friend", sent.AddHours(23)), 1);
            Assert.True(statuses.GetGiftingAvailable("friend", sent.AddHours(24)));
            Assert.False(statuses.GetGiftingAvailable("someone else", sent));
        }

        private class Host : MonoBehaviour
        {
        }
    }
}
