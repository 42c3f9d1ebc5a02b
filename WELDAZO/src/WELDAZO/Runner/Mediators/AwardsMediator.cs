/*
 * Keeps the awards view in step with AwardsController, the inventory and the Facebook state. Fill
 * rebuilds the whole view when it starts showing, after a successful share and after a login while
 * it is showing; a received reward updates only that one award. For collect awards, Fill gathers
 * each collection's items and owned counts once per collection id. _sharedAwardId ties a share
 * request to the PostingFinished event that follows it.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Mediators
{
    /// <summary>
    /// Mediator for the awards screen: fills it with every award and its progress each time it is
    /// shown, claims an unlocked reward, shares a completed award on Facebook (marking it shared),
    /// and logs in to Facebook from its login buttons. Closing it returns to the main menu.
    /// </summary>
    internal class AwardsMediator : FocusableUiViewMediator<AwardsView>
    {
        [Inject]
        public AwardsController AwardsController { private get; set; }

        [Inject]
        public IInventory Inventory { private get; set; }

        [Inject]
        public Model.Collections Collections { private get; set; }

        [Inject]
        public IRunnerFacebookHelper FacebookHelper { private get; set; }

        [Inject]
        public FacebookLoginController LoginController { private get; set; }

        [Inject]
        public SaveDataSignal SaveDataSignal { private get; set; }

        [Inject]
        public ShowMainMenuSignal ShowMainMenuSignal { private get; set; }

        private string _sharedAwardId;

        public override void OnRegister()
        {
            View.StartShowing += OnStartShowing;
            View.TryReceiveReward += OnTryReceiveReward;
            View.ShareReward += OnShareReward;
            View.Login += OnLogin;
            AwardsController.RewardReceived += OnRewardReceived;
            FacebookHelper.PostingFinished += OnPostingFinished;
            LoginController.LoginFinished += OnLoginFinished;
            base.OnRegister();
        }

        public override void OnRemove()
        {
            base.OnRemove();
            View.StartShowing -= OnStartShowing;
            View.TryReceiveReward -= OnTryReceiveReward;
            View.ShareReward -= OnShareReward;
            View.Login -= OnLogin;
            AwardsController.RewardReceived -= OnRewardReceived;
            FacebookHelper.PostingFinished -= OnPostingFinished;
            LoginController.LoginFinished -= OnLoginFinished;
        }

        protected override void OnViewCanceled()
        {
            ShowMainMenuSignal.Dispatch(false);
        }

        private void OnStartShowing(BaseUIView view)
        {
            Fill();
        }

        private void Fill()
        {
            var collectAwards = AwardsController.GetCollectAwards().ToList();
            var collectionsInfo = new Dictionary<string, Tuple<List<CollectionItem>, Dictionary<string, int>>>();
            // The Where is evaluated lazily while the dictionary grows, so later awards of an
            // already added collection are skipped; awards in collections A, A, B give two
            // entries, A and B.
            foreach (var award in collectAwards.Where(a => !collectionsInfo.ContainsKey(a.CollectionId)))
            {
                collectionsInfo.Add(award.CollectionId, CollectionInfo(award.CollectionId));
            }
            // Progress for all awards is read in one call, and the login state is passed along
            // with the data.
            View.Fill(AwardsController.GetCommonAwards(), collectAwards, Inventory.GetAllAwardProgress(), collectionsInfo,
                FacebookHelper.IsLoggedIn);
        }

        /// <summary>
        /// The collection's items and how many of each the player holds.
        /// </summary>
        private Tuple<List<CollectionItem>, Dictionary<string, int>> CollectionInfo(string collectionId)
        {
            // The list and the dictionary are built from one materialized list of item infos, so
            // both cover the same item ids.
            var infos = Collections.GetCollection(collectionId).GetItemsInfo().ToList();
            return Tuple.New(infos.Select(i => Collections.GetItem(i.Id)).ToList(),
                infos.ToDictionary(i => i.Id, i => Inventory.GetCollectionItemsCount(i.Id)));
        }

        private void OnTryReceiveReward(string awardId)
        {
            // The view is not touched here; it updates only when the controller raises
            // RewardReceived.
            AwardsController.TryReceiveReward(awardId);
        }

        private void OnRewardReceived(Award award)
        {
            var collect = award as CollectAward;
            // Only a CollectAward carries collection info; any other award passes null.
            View.UpdateAward(award, Inventory.GetAwardProgress(award.Id), FacebookHelper.IsLoggedIn,
                collect == null ? null : CollectionInfo(collect.CollectionId));
        }

        private void OnShareReward(string awardId)
        {
            // Remembered before posting so OnPostingFinished can tell this post from posts started
            // elsewhere.
            _sharedAwardId = awardId;
            FacebookHelper.ShareAward(AwardsController.GetAward(awardId).HeaderKey);
        }

        /// <summary>
        /// Only a post made from this screen marks its award shared.
        /// </summary>
        private void OnPostingFinished(bool success)
        {
            if (_sharedAwardId == null)
            {
                return;
            }
            if (success)
            {
                // The shared mark is saved at once and the view refilled to show it; a failed post
                // just clears the id, so a later post from elsewhere cannot mark this award.
                Inventory.SetAwardShared(_sharedAwardId);
                SaveDataSignal.Dispatch();
                Fill();
            }
            _sharedAwardId = null;
        }

        private void OnLogin()
        {
            LoginController.TryToLoginFacebook("awards");
        }

        private void OnLoginFinished(bool success)
        {
            // A login finished while the screen is hidden does not refill it, since OnStartShowing
            // fills it on the next show.
            if (success && View.IsShowing)
            {
                Fill();
            }
        }
    }
}
