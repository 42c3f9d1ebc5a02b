/*
 * Builds the popup that offers a login reward pack, taken from the shop lot named "FacebookLogin".
 * It shows the pack's character when that character is still locked, lists every pack item with
 * its amount, and disables other popups while it is open. Connecting shows a loading modal and
 * starts the login. When the account is linked, Close returns to the screen the poster was opened
 * from and re-enables popups once that screen is shown again.
 */
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Enums;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Mediators
{
    public class FacebookPosterMediator : FocusableUiViewMediator<FacebookPosterView>
    {
        [Inject]
        public ICharacters Characters { get; set; }

        [Inject("Shop")]
        public IShopController Shop { private get; set; }

        [Inject]
        public IInventory Inventory { private get; set; }

        [Inject]
        public FacebookLoginController LoginController { private get; set; }

        [Inject]
        public FacebookLinkedToBratetorSignal FacebookLinkedToBratetorSignal { private get; set; }

        [Inject]
        public IRootUIViewManager ViewManager { private get; set; }

        [Inject]
        public IPowerUpsSettings PowerUpsSettings { private get; set; }

        [Inject]
        public DisablePopupsSignal DisablePopupsSignal { private get; set; }

        [Inject]
        public BratetorAccountController AccountController { private get; set; }

        [Inject]
        public StashGameCenterSignal StashGameCenterSignal { private get; set; }

        public override void OnRegister()
        {
            FacebookLinkedToBratetorSignal.AddListener(OnFacebookLinkedToBratetorSignal);
            View.ConnectFacebook += OnFacebook;
            View.Close += Close;

            var lot = Shop.GetLotByName("FacebookLogin");
            // The pack's character lot carries the uniform id in ObjId. The character is the
            // available one whose first uniform matches that id.
            string uniform =
                Shop.GetPackLots(lot.ObjId).ToList().Find(l => l.Type == LotType.Character).ObjId;
            StringID characterName =
                Characters.AvailableCharacters.Find(
                    (Character character) =>
                        character.Uniforms[0] ==
                        (StringID) uniform).Name;
            IEnumerable<ShopLot> list = Shop.GetPackLots(lot.ObjId);
            List<Tuple<string, int>> list2 = new List<Tuple<string, int>>();
            // For BoostUsage lots, ObjId holds a numeric power-up index, which is turned into the
            // power-up type name. All other lots use ObjId directly as the item name.
            foreach (ShopLot current in list)
            {
                string item = current.ObjId;
                if (current.Type == LotType.BoostUsage)
                {
                    item = PowerUpsSettings.GetPowerupType(int.Parse(current.ObjId)).ToString();
                }
                list2.Add(new Tuple<string, int>(item, current.Amount));
            }
            // The character preview appears only when neither the character nor this uniform is
            // already unlocked.
            if (!Inventory.IsCharacterUnlocked((string) characterName) && !Inventory.IsUniformUnlocked(uniform))
            {
                View.SetCharacter((string) characterName,
                    Characters.GetCharacter((string) characterName, uniform, true));
            }
            View.SetData(list2);
            // Popups stay disabled until Close re-enables them after the previous screen has
            // shown.
            DisablePopupsSignal.Dispatch(true);
        }

        public override void OnRemove()
        {
            FacebookLinkedToBratetorSignal.RemoveListener(OnFacebookLinkedToBratetorSignal);
            View.ConnectFacebook -= OnFacebook;
            View.Close -= Close;
        }

        void OnShowNewCharacterSignal(string s, string s1)
        {
            ViewManager.HidePopup<FacebookPosterView>();
        }

        void OnFacebook()
        {
            // The handler is subscribed before the login starts so the result cannot be missed. It
            // unsubscribes itself when it runs.
            LoginController.LoginFinished += OnFacebookLoginFinished;
            ViewManager.ShowModal<LoadingPopupView>();
            LoginController.TryToLoginFacebook("facebook_poster");
        }

        void OnFacebookLoginFinished(bool status)
        {
            LoginController.LoginFinished -= OnFacebookLoginFinished;

            // On success the loading modal stays up. Closing is then driven by
            // FacebookLinkedToBratetorSignal.
            if (!status)
            {
                ViewManager.HideModal<LoadingPopupView>();
            }
        }

        void OnFacebookLinkedToBratetorSignal()
        {
            Close();
        }

        void Close()
        {
            BaseUIView from = null;
            switch (View.From)
            {
                case FacebookPosterView.FromScreen.MainMenu:
                    from = ViewManager.GoBackOrSwitchTo<MainMenuView>(false);
                    break;

                case FacebookPosterView.FromScreen.GameCenter:
                    from = ViewManager.GoBackOrSwitchTo<GameCenterView>(false);
                    break;
            }

            View.From = FacebookPosterView.FromScreen.None;
            ViewManager.KillPopupsOf<FacebookPosterView>();
            ViewManager.DestroyView<FacebookPosterView>();

            // Unity's object test is false both for null and for a destroyed view.
            if(from)
            {
                // The wrapper receives itself in the first lambda, which removes it from UIShown.
                // The second lambda re-enables popups when the restored screen is shown.
                from.UIShown += Generic.Once.Action<BaseUIView>(s => { from.UIShown -= s; }, b =>
                {
                    DisablePopupsSignal.Dispatch(false);
                });
            }
        }
    }
}
