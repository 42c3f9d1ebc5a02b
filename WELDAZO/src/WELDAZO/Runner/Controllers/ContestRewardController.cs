/*
 * Tracks contest league prizes, the final and prize league results of the last period, and medals,
 * and saves them as JSON in PlayerPrefs under one key, then asks the cloud save controller to
 * save. Setters and mutators raise a dirty flag, the setters only when the value really changes,
 * and Save writes only while that flag is set. LoadContestPrizes fills the fields from PlayerPrefs
 * or from a given cloud ContestSave without raising the flag. GetSave builds the ContestSave
 * snapshot that the local write serialises. Each received prize is kept as one integer that
 * combines period and league.
 */
namespace WELDAZO.Runner.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class ContestRewardController
    {
        private const string ContestPrizesKey = "ContestPrizes";

        /// <summary>
        /// Kept inverted to the save format's LastWeekPrizeReceived, so true here means the prize
        /// has not been received yet.
        /// </summary>
        private bool _lastPeriodPrizeIsDue;

        private LeagueResult _lastPeriodPrizeLeague;

        private LeagueResult _lastPeriodFinalLeague;

        private bool _lastPeriodMedalReceived;       

        /// <summary>
        /// Dirty flag that Save reads and clears; loading leaves it as it was.
        /// </summary>
        private bool _modified;

        /// <summary>
        /// Each entry is 10 * period + leagueId, so league 2 in period 3 is stored as 32.
        /// </summary>
        private List<int> _receivedPrizesLeagueId = new List<int>();
        private int _currentCompetitionPeriod = -1;
        /// <summary>
        /// Pending medal IDs in arrival order; FetchNewMedal takes them from the front.
        /// </summary>
        private List<string> _newMedals = new List<string>();

        [Inject]
        public CloudSaveController CloudSaveController { get; set; }

        public bool LastPeriodPrizeIsDue
        {
            get { return _lastPeriodPrizeIsDue; }

            set
            {
                if (value != _lastPeriodPrizeIsDue)
                {
                    _lastPeriodPrizeIsDue = value;
                    _modified = true;
                }
            }
        }

        public LeagueResult LastPeriodPrizeLeague
        {
            get
            {
                return _lastPeriodPrizeLeague;
            }

            set
            {
                if (_lastPeriodPrizeLeague != value)
                {
                    _lastPeriodPrizeLeague = value;
                    _modified = true;
                }
            }
        }

        public LeagueResult LastPeriodFinalLeague
        {
            get
            {
                return _lastPeriodFinalLeague;
            }

            set
            {
                if (value != _lastPeriodFinalLeague)
                {
                    _lastPeriodFinalLeague = value;
                    _modified = true;
                }
            }
        }

        public bool LastPeriodMedalReceived
        {
            get
            {
                return _lastPeriodMedalReceived;
            }

            set
            {
                if (value != _lastPeriodMedalReceived)
                {
                    _lastPeriodMedalReceived = value;
                    _modified = true;
                }
            }
        }

        public int CurrentCompetitionPeriod
        {
            get
            {
                return _currentCompetitionPeriod;
            }
            set
            {
                if (value != _currentCompetitionPeriod)
                {
                    _currentCompetitionPeriod = value;
                    _modified = true;
                }
            }
        }

        #region Public section

        public bool IsLeaguePrizesReceived(int leagueId, int period)
        {
            // Builds the same combined key as AddLeaguePrizeToReceived and looks it up with a
            // linear search.
            int uniqueId = 10 * period + leagueId;
            return _receivedPrizesLeagueId.Contains(uniqueId);
        }

        public void AddLeaguePrizeToReceived(int leagueId, int period)
        {
            int uniqueId = 10 * period + leagueId;
            if (!IsLeaguePrizesReceived(leagueId, period))
            {
                _receivedPrizesLeagueId.Add(uniqueId);
                _modified = true;
            }          
        }

        public void ClearReceivedPrizes(int period)
        {            
            // Integer division recovers the period from each key, so every entry from this period
            // or earlier goes: with period 3, keys 25 and 32 are removed while 41 stays.
            if(_receivedPrizesLeagueId.RemoveAll(i => i/10 <= period) > 0)
            {
                _modified = true;
            }
        }

        protected void AddNewMedal(string medalID)
        {
            _newMedals.Add(medalID);
            _modified = true;
        }

        public string FetchNewMedal()
        {
            // Returns the oldest pending medal and removes it, or null when the queue is empty.
            string medalID = null;

            if(_newMedals.Count > 0)
            {
                medalID = _newMedals[0];
                _newMedals.RemoveAt(0);
                _modified = true;
            }            

            return medalID;
        }

        public void Save()
        {
            // Nothing is written when no value has changed since the last save.
            if (_modified)
            {
                SaveContestPrizes();
                _modified = false;
            }
        }

        #endregion Public section


        #region Private methods

        private void SaveContestPrizes()
        {
            // Serialises the GetSave snapshot with fastJSON, and PlayerPrefs.Save flushes it
            // before the cloud save is requested.
            PlayerPrefs.SetString(ContestPrizesKey, fastJSON.JSON.Instance.ToJSON(GetSave()));
            PlayerPrefs.Save();
            CloudSaveController.SaveData();
        }

        /// <summary>
        /// With no argument it reads the local JSON and returns false when the key is absent; with
        /// a cloud save every value comes from that object. It returns true once the fields are
        /// filled.
        /// </summary>
        public bool LoadContestPrizes(CloudSaveController.ContestSave save = null)
        {
            var transferFromSave = save != null;
            if (!transferFromSave)
            {
                if (!PlayerPrefs.HasKey(ContestPrizesKey))
                {
                    return false;
                }
                string playerPrefsString = PlayerPrefs.GetString(ContestPrizesKey, null);
                save = fastJSON.JSON.Instance.ToObject<CloudSaveController.ContestSave>(playerPrefsString);
            }
            // Fields are assigned directly, not through the properties, so loading does not mark
            // the state dirty.
            _lastPeriodFinalLeague = new LeagueResult(save.LastWeekLeagueId,save.LastWeekRank, save.LastWeekScores);
            _lastPeriodPrizeLeague = new LeagueResult(save.LastPeriodPrizeLeagueId, save.LastPeriodPrizeRank, save.LastPeriodPrizeScore);
            _currentCompetitionPeriod = save.CurrentCompetitionPeriod;
            // The save stores "received", so it is negated back into "due".
            _lastPeriodPrizeIsDue = !save.LastWeekPrizeReceived;

            _lastPeriodMedalReceived = save.LastPeriodMedalReceived;

            // ToList gives the controller its own list of medals, separate from the save object's.
            _newMedals = save.NewMedals.ToList();

            _receivedPrizesLeagueId = save.ReceivedPrizesLeagueId;
            // Entries whose value divided by 10 is zero have no period part, so they get the
            // current period: with period 5, entry 2 becomes 52.
            for (int i = 0; i < _receivedPrizesLeagueId.Count; ++i)
            {
                if(_receivedPrizesLeagueId[i] / 10 == 0)
                {
                    _receivedPrizesLeagueId[i] = _currentCompetitionPeriod * 10 + _receivedPrizesLeagueId[i];
                }
            }
            // A save taken over from the cloud is written locally right away, once everything,
            // the prize list too, is taken from it.
            if (transferFromSave)
            {                
                SaveContestPrizes();
            }
            return true;
        }

        public CloudSaveController.ContestSave GetSave ()
	    {
            // A fresh snapshot: prize keys are copied one by one into the save's own list, and
            // medals are copied with ToList.
            var save = new CloudSaveController.ContestSave();

            foreach(var id in _receivedPrizesLeagueId)
            {
                save.ReceivedPrizesLeagueId.Add(id);
            }
            save.LastWeekRank = _lastPeriodFinalLeague.Rank;
            save.LastWeekLeagueId = _lastPeriodFinalLeague.LeagueId;
            save.LastWeekScores = _lastPeriodFinalLeague.Score;

            save.LastPeriodPrizeLeagueId = _lastPeriodPrizeLeague.LeagueId;
            save.LastPeriodPrizeRank = _lastPeriodPrizeLeague.Rank;
            save.LastPeriodPrizeScore = _lastPeriodPrizeLeague.Score;

            save.CurrentCompetitionPeriod = _currentCompetitionPeriod;
            // Negated back to the received flag that the save format uses.
            save.LastWeekPrizeReceived = !_lastPeriodPrizeIsDue;
            save.LastPeriodMedalReceived = _lastPeriodMedalReceived;

            save.NewMedals = _newMedals.ToList();

            return save;
	    }       

        #endregion Private methods
    }
}
