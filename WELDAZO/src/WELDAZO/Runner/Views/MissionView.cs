/*
 * Full-screen mission set screen. It shows the run multiplier, the localized set number, up to
 * _displayedMissions pending missions, a "more missions" line for the rest and a done/total
 * progress bar. Awake mounts the money panel and caches the row views that SetValues fills.
 * OnClose only dispatches CloseClicked.
 */
using System;
using System.Linq;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.NGUI;
using WELDAZO.Runner.Utility;
using WELDAZO.Unity;
using UnityEngine;
using UnityEngine.Serialization;

namespace WELDAZO.Runner.Views
{
    public class MissionView : FocusableUiView
    {
        [SerializeField, Tooltip("Количество отображаемых заданий (в пределах одного набора)")]
        private int _displayedMissions = 3;

        [SerializeField]
        private UILabel _multiplier;

        [SerializeField]
        private GameObject _moneyPanel;

        [SerializeField]
        private Transform _moneyPanelMountpoint;

        [SerializeField, Header("Missions")]
        private UILabel _missionSetNumberText;

        [SerializeField] 
        private GameObject _moreMission;

        [SerializeField, Header("Quest Progress Bar")]
        private UILabel _progressLabel;

        [SerializeField]
        private UISprite _progressFill;

        private MissionPartView[] _missions;

        public event Action CloseClicked;

        public override bool IsFullScreen
        {
            get { return true; }
        }

        protected override System.Collections.Generic.IEnumerable<UIWidgetContainer> Buttons
        {
            get
            {
                return this.GetComponentsInChildren<UIButton>();
            }
        }

        public void OnClose()
        {
            this.CloseClicked.Dispatch();
        }

        public void SetValues(ushort missionSet, uint runMultiplier, ShopLot[] lots, params Quest[] quests)
        {
            this._multiplier.SetText(runMultiplier);

            this._missionSetNumberText.text = string.Format(Localization.Get("MISSION_SET"), missionSet);

            int doneMissions = quests.Count(quest => quest.Accomplished);
      
            // Counts the quests that are neither done nor shown. For example, 7 quests, 2 done and
            // 3 slots leave 2 more; a result of zero or less hides the line.
            int moreMissions = quests.Length - doneMissions - this._displayedMissions;
            // OrderBy on a bool puts pending quests (false) before done ones and keeps their
            // original order, so the rows take the first pending quests.
            quests = quests.OrderBy(quest => quest.Accomplished).ToArray();

            // _missions must hold at least _displayedMissions rows, or this loop indexes past its
            // end. Slots with no quest or with a done quest are hidden.
            for (int i = 0; i < this._displayedMissions; i++)
            {
                if(i >= quests.Length || quests[i].Accomplished)
                {
                    this._missions[i].gameObject.SetActive(false);
                }
                else
                {
                    this._missions[i].gameObject.SetActive(true);
                    this._missions[i].Description = Localization.Get("MISSION" + quests[i].ID);
                    // This branch sees only pending quests, so Progress always gets the count.
                    // Math.Max clamps a negative count to 0, which Convert.ToUInt32 would
                    // otherwise reject.
                    this._missions[i].Progress = quests[i].Accomplished ? null : (uint?)Convert.ToUInt32(Math.Max(0, quests[i].QuestInfo.Count));
                    this._missions[i].ProgressText = Localization.Get("MISSION_PROGRESS");
                }
            }

            if(moreMissions > 0)
            {
                this._moreMission.SetActive(true);

                string missionsMore = Localization.Get("MISSIONS_MORE");
                this._moreMission.GetComponentInChildren<UILabel>().SetText(String.Format(missionsMore, moreMissions));
            } else
            {
                this._moreMission.SetActive(false);
            }

            this._progressLabel.SetText(string.Format("{0}/{1}", doneMissions, quests.Length));
            // Widths are ints, so the per-quest step is truncated before the multiply: a 300-wide
            // parent with 7 quests gives 42 per quest and 84 for 2 done. An empty quest list
            // divides by zero here.
            this._progressFill.width = (int)((this._progressFill.parent.GetComponent<UIWidget>().width / quests.Length) * doneMissions);
        }

        protected override void Awake()
        {
            GameObjectUtils.InstantiatePrefab(this._moneyPanel, this._moneyPanelMountpoint);
            
            // Rows are collected in hierarchy order, which is the order in which slots are filled.
            this._missions = this.GetComponentsInChildren<MissionPartView>();

            base.Awake();
        }

        protected override void EnableButtonsActions(bool enable)
        {
        }
    }
}
