/*
 * Friend-gifting list that builds its rows from the FriendGiftingPlaceView prefab set in the
 * Inspector.
 */
using WELDAZO.Runner.Model;

namespace WELDAZO.Runner.Views
{
	public class FriendGiftingList : PlayerList<FriendGiftingPlaceView, FriendGiftInfo>
	{
		[UnityEngine.SerializeField]
		private FriendGiftingPlaceView _placePrefab;

		protected override FriendGiftingPlaceView PlacePrefab
		{
			get
			{
				return _placePrefab;
			}
		}
	}
}
