/*
 * Adds gifting state to a friend's leaderboard entry by calling, on each property read, delegates
 * that take the entry's PlayerUid. FakeScore is an IScore built in memory, either from explicit
 * values or copied from another score. Its nested FakeUser reads every field from the FakeScore
 * that owns it, so later changes to the score show through the user.
 */
using System;
using System.Collections.Generic;
using RalneVan.Leaderboards;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
    public class FriendGiftInfo : PlayerRatingInfo
    {
        /// <summary>
        /// The delegates are stored, not their results, so Gift, IsAbleToGifting and
        /// GiftingCooldown always reflect current state rather than a snapshot.
        /// </summary>
        private readonly Func<string, string> _giftChecker;
        private readonly Func<string, bool> _isAbleToGiftingChecker;
        private readonly Func<string, float> _giftingCooldownGetter;
        private int _sendingInProgress;

        public FriendGiftInfo(IScore score, Texture2D avatar, IEnumerable<string> medals, Func<string, string> giftChecker, Func<string, bool> isAbleToGiftChecker, Func<string, float> giftingCooldownGetter)
            : base(score, avatar, medals)
        {
            _giftChecker = giftChecker;
            _isAbleToGiftingChecker = isAbleToGiftChecker;
            _giftingCooldownGetter = giftingCooldownGetter;
        }

        public bool IsFake { get; set; }

        public string Gift { get { return _giftChecker.Invoke(PlayerUid); } }

        public bool IsAbleToGifting { get { return _isAbleToGiftingChecker.Invoke(PlayerUid); } }

        public float GiftingCooldown { get { return _giftingCooldownGetter.Invoke(PlayerUid); } }

        /// <summary>
        /// A counter rather than a bool, so overlapping sends nest: the value stays true until each
        /// true assignment is matched by a false one. Extra false assignments push it negative, and
        /// then more true assignments are needed before it reads true.
        /// </summary>
        public bool SendingInProgress
        {
            get { return _sendingInProgress > 0; }
            set
            {
                if (value)
                {
                    _sendingInProgress++;
                }
                else
                {
                    _sendingInProgress--;
                }
            }
        }

        /// <summary>
        /// Copies the base values and IsFake only; the delegates and the sending counter of this
        /// instance are kept.
        /// </summary>
        public void SetNewValues(FriendGiftInfo other)
        {
            base.SetNewValues(other);
            IsFake = other.IsFake;
        }
    }

    public class FakeScore : IScore
    {
        private readonly FakeUser _player;
        private readonly Func<Texture2D, Texture2D> _getAvatar;

        /// <summary>
        /// With no source score, the avatar function hands back whatever placeholder it is given.
        /// </summary>
        public FakeScore()
        {
            _player = new FakeUser(this);
            _getAvatar = p => p;
            Metadata = string.Empty;
        }

        /// <summary>
        /// Copies the values from another score, while avatar requests are still forwarded to that
        /// score's player. Metadata is kept as the raw string.
        /// </summary>
        public FakeScore(IScore from)
        {
            _player = new FakeUser(this);
            _getAvatar = from.Player.GetAvatar;

            Date = from.Date;
            Rank = from.Rank;
            Value = from.Value;
            PlayerUid = from.Player.Id;
            PlayerName = from.Player.Name;
            PlayerLastSeenAt = from.Player.LastSeenAt;
            AvatarTimestamp = from.Player.AvatarTimestamp;
            AvatarURL = from.Player.AvatarURL;
            Metadata = from.Player.Metadata.RawData;
        }

        public FakeScore(string playerUid, string playerName, int rank, float value, DateTime date)
        {
            _player = new FakeUser(this);
            _getAvatar = p => p;

            Date = date;
            Rank = rank;
            Value = value;
            PlayerUid = playerUid;
            PlayerName = playerName;
            Metadata = string.Empty;
        }

        public RalneVan.Users.IUser Player { get { return _player; } }

        public float Value { get; set; }

        public long Rank { get; set; }

        public DateTime Date { get; set; }

        public DateTime AvatarTimestamp { get; set; }

        public string AvatarURL { get; set; }

        public string PlayerName { get; set; }

        public string PlayerUid { get; set; }

        public DateTime PlayerLastSeenAt { get; set; }
        public string Metadata { get; set; }

        public Texture2D GetAvatar(Texture2D placeholder = null)
        {
            return _getAvatar.Invoke(placeholder);
        }

        /// <summary>
        /// Holds no data of its own; each property reads the owning FakeScore at call time, and
        /// Metadata builds a new object on every read.
        /// </summary>
        public class FakeUser : RalneVan.Users.IUser, RalneVan.Impl.IJsonable
        {
            public event Action<RalneVan.Users.IUser> Updated;

            private readonly FakeScore _score;

            public FakeUser(FakeScore score)
            {
                _score = score;
            }

            public string ToJSON()
            {
                // Returns a readable label, e.g. Fake user 'x'.
                return "Fake user '" + Name + "'";
            }

            public Texture2D GetAvatar(Texture2D placeholder = null)
            {
                return _score.GetAvatar(placeholder);
            }

            public string Id { get { return _score.PlayerUid; } }
            public string Name { get { return _score.PlayerName; } }
            public RalneVan.Users.IMetadata Metadata { get { return new RalneVan.Users.Impl.Metadata(_score.Metadata); } }
            public DateTime LastSeenAt { get { return _score.PlayerLastSeenAt; } }
            public string AvatarURL { get { return _score.AvatarURL; } }
            public DateTime AvatarTimestamp { get { return _score.AvatarTimestamp; } }
        }
    }
}
