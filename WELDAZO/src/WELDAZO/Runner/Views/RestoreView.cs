/*
 * Fills a full-screen summary of a saved game from a RestoreMediator DTO. Fill writes the save
 * date and the counters into labels, adds one level marker per power-up level and one row per
 * character, then starts a coroutine that lays out the outer table over the next two frames. The
 * view manages no buttons of its own, and BtnOkClick goes through the inherited cancel path.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Monads;
using WELDAZO.Runner.Mediators;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Unity;
using WELDAZO.Unity.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    public class RestoreView : FocusableUiView
    {
        [SerializeField]
        private UITable _containerTable;

        [SerializeField]
        private GameObject _charPrefab;

        [SerializeField]
        private GameObject _powerupLvlPrefab;

        [SerializeField]
        private Transform _charTable;

        [SerializeField]
        private UILabel _date;

        [SerializeField]
        private UILabel _score;

        [SerializeField]
        private UILabel _multiplier;

        [SerializeField]
        private UILabel _coins;

        [SerializeField]
        private UILabel _toots;

        [SerializeField]
        private UILabel _shields;

        [SerializeField]
        private UILabel _scoreBoosts;

        [SerializeField]
        private UILabel _superballs;

        [SerializeField]
        private Transform _shieldTime;

        [SerializeField]
        private Transform _bootsTime;

        [SerializeField]
        private Transform _scoreTime;

        [SerializeField]
        private Transform _glovesForce;

        [SerializeField]
        private Transform _glovesTime;

        [SerializeField]
        private Transform _superballTime;


        public override bool IsFullScreen
        {
            get { return true; }
        }

        protected override IEnumerable<UIWidgetContainer> Buttons
        {
            // An empty sequence means the base view has no buttons from this view to enable,
            // disable or focus.
            get { return Enumerable.Empty<UIWidgetContainer>(); }
        }

        protected override void EnableButtonsActions(bool enable)
        {
            // not implemented
        }

        public void Fill(RestoreMediator.RestoreDTO dto)
        {
            // The UILocalize component is disabled so it cannot replace the composed text with the
            // plain localized string. Its key is still read below as a format string.
            UILocalize localizedComponent = _date.GetComponent<UILocalize>();
            localizedComponent.enabled = false;
            // The localized string must hold a {0} placeholder. It is filled with the save time as
            // two-digit day, two-digit month and four-digit year, separated by dots.
            _date.SetText(string.Format(Localization.Get(localizedComponent.key), dto.SaveUpdateTime.ToString("dd.MM.yyyy")));
            _score.SetText(dto.Score);
            _multiplier.SetText(dto.Multiplier);
            _coins.SetText(dto.Coins);
            _toots.SetText(dto.Toots);
            _shields.SetText(dto.Shields);
            _scoreBoosts.SetText(dto.ScoreBoosts);
            _superballs.SetText(dto.Superballs);

            // Each power-up row gets as many level markers as its count. A count of 3 adds three
            // markers, and zero or a negative count adds none.
            FillPowerup(_shieldTime, dto.ShieldTime);
            FillPowerup(_bootsTime, dto.BootsTime);
            FillPowerup(_scoreTime, dto.ScoreTime);
            FillPowerup(_glovesForce, dto.GlovesForce);
            FillPowerup(_glovesTime, dto.GlovesTime);
            FillPowerup(_superballTime, dto.SuperballTime);

            FillCharData(dto.CharData);

            // Layout is finished in a coroutine because the nested tables flagged below only
            // reposition on a later update.
            StartCoroutine(PostFill());
        }

        IEnumerator PostFill()
        {
            // Waiting one frame lets the nested tables flagged with repositionNow lay out first,
            // so the container positions them at their new sizes.
            yield return null;
            _containerTable.Reposition();
            // The second pass one frame later lets the container settle after any changes the
            // nested tables made during the first pass.
            yield return null;
            _containerTable.Reposition();
        }

        void FillCharData(IEnumerable<RestoreMediator.RestoreDTO.Character> chars)
        {
            foreach (RestoreMediator.RestoreDTO.Character item in chars)
            {
                // Every character entry gets its own prefab instance under _charTable, and
                // RestoreCharView.SetVals fills it.
                RestoreCharView charRepr = _charPrefab.InstantiatePrefabAndGetComponent<RestoreCharView>(_charTable);
                charRepr.SetVals(item);
            }
            // Setting repositionNow defers the layout to the table's next update, so all the rows
            // added above are laid out in one pass.
            _charTable.GetComponent<UITable>().Do(x => x.repositionNow = true);
        }

        void FillPowerup(Transform tr, int cnt)
        {
            // Markers are only ever added here and never removed, so calling Fill a second time
            // adds to the markers already there.
            for (int i = 0; i < cnt; i++)
                _powerupLvlPrefab.InstantiatePrefab(tr);

            tr.GetComponent<UITable>().Do(x => x.repositionNow = true);
        }

        public void BtnOkClick()
        {
            OnCancel();
        }
    }
}
