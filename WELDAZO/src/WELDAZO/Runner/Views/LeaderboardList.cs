/*
 * Shows a plain leaderboard of rating places by plugging a serialized RatingPlaceView prefab into
 * the generic PlayerList, and it remembers the player's row.
 */
using UnityEngine;
using WELDAZO.Unity.ObjectPool;
using WELDAZO.Unity.Services.Facebook.Graph;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Utility;

namespace WELDAZO.Runner.Views {
    public class LeaderboardList : PlayerList<RatingPlaceView, RatingPlaceRecordInfo> {
        [SerializeField] private RatingPlaceView _ratingPlacePrefab;

        protected override RatingPlaceView PlacePrefab {
            get {
                return _ratingPlacePrefab;
            }
        }

        /// <summary>
        /// After the base setup, the transform of the player's own row is kept in
        /// playerItemTransfrom.
        /// </summary>
        protected override void PlacePrefabSetup(RatingPlaceView prefab, RatingPlaceRecordInfo info, int gridPlace) {
            base.PlacePrefabSetup(prefab, info, gridPlace);
            if (info.IsPlayerRecord) {
                playerItemTransfrom = prefab.transform;
            }
        }
    }
}
