/*
 * Shows one character entry in a team list. It switches between selected, available, coin-locked,
 * collection-locked and Facebook-unlock looks by toggling three state objects. When clicked, it
 * opens the team panel centred on its character.
 */
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Runner.Views;
using WELDAZO.Runner.Views.Common;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
    [RequireComponent(typeof (UIPlayTween))]
    public class CharacterData : MonoBehaviour
    {
        [SerializeField] private UISprite _avatar;
        [SerializeField] private UILabel _costCoins;
        [SerializeField] private UILabel _costCollection;
        [SerializeField] private GameObject _stateSelected;
        [SerializeField] private GameObject _stateLockedCoins;
        [SerializeField] private GameObject _stateLockedCollection;

        private bool _selected;
        private bool _available;

        public Character Character { get; set; }
        public GameCenterView View { get; set; }

        /// <summary>
        /// Either value hides both lock states. Only the selected marker follows the value.
        /// </summary>
        public bool Selected
        {
            get { return _selected; }

            set
            {
                _stateLockedCoins.SetActive(false);
                _stateLockedCollection.SetActive(false);
                _selected = value;
                _stateSelected.SetActive(value);
            }
        }

        public void SetAvatar(string spriteName)
        {
            _avatar.SetSprite(spriteName);
        }

        /// <summary>
        /// Does not change _selected, so Selected can still report true after this call.
        /// </summary>
        public void SetAvailable()
        {
            _stateSelected.SetActive(false);
            _stateLockedCoins.SetActive(false);
            _stateLockedCollection.SetActive(false);
        }

        public void SetLockedCoins(int cost)
        {
            _stateSelected.SetActive(false);
            _stateLockedCoins.SetActive(true);
            _stateLockedCollection.SetActive(false);
            _costCoins.SetText(cost);
        }

        public void SetLockedCollection(int min, int max)
        {
            _stateSelected.SetActive(false);
            _stateLockedCoins.SetActive(false);
            _stateLockedCollection.SetActive(true);
            _costCollection.SetText(string.Format("{0}/{1}", min, max));
        }

        /// <summary>
        /// Reuses the collection lock object, putting the localized free text where the count would
        /// go.
        /// </summary>
        public void SetFacebookUnlock()
        {
            _stateSelected.SetActive(false);
            _stateLockedCoins.SetActive(false);
            _stateLockedCollection.SetActive(true);
            _costCollection.SetText(string.Format(Localization.Get("FBG_TEAM_SCREEN_FREE")));
        }

        /// <summary>
        /// Switches to the team panel and refreshes the cards before centring on the character's
        /// first uniform. First needs the character to have at least one uniform.
        /// </summary>
        public void TeamButtonClick()
        {
            View.SwitchToPanel(GameScope.Team);
            View.UpdateCharactersCards();
            View.CenterOnCharacter(Character.Name, Character.Uniforms.First(), true);
        }
    }
}
