using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// The icon beside a rating place: the top places have their own sprites, any other place the
    /// common one, and no place the no-rank one.
    /// </summary>
    public class RateIconView : MonoBehaviour
    {
        [SerializeField]
        private UISprite _icon;

        /// <summary>
        /// Sprites of places 1, 2, 3... in order.
        /// </summary>
        [SerializeField]
        private string[] _topPlaceSprites = new string[0];

        [SerializeField]
        private string _placeSprite;

        [SerializeField]
        private string _noRankSprite;

        public void Show(long? rank = null)
        {
            gameObject.SetActive(true);

            if (!rank.HasValue)
            {
                _icon.spriteName = _noRankSprite;
            }
            else if (rank.Value >= 1 && rank.Value <= _topPlaceSprites.Length)
            {
                _icon.spriteName = _topPlaceSprites[rank.Value - 1];
            }
            else
            {
                _icon.spriteName = _placeSprite;
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
