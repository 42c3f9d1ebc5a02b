/*
 * Unity asset describing one level segment: its length, descriptive strings, lane layout, tags and
 * six arrays of object instances. Each instance's Data for Details, Triggers, Coins and Pickups is
 * kept in typed parallel arrays for serialization. OnBeforeSerialize fills these arrays from the
 * instances. OnAfterDeserialize writes them back index by index and then clears them, so instance
 * order and count must match between the two callbacks.
 */
using System.Linq;
using UnityEngine;

namespace WELDAZO.Runner.Level
{
    public class SegmentTemplate : ScriptableObject, ISerializationCallbackReceiver
    {
        /// <summary>
        /// Wraps the built-in asset name, so renaming through this property renames the asset.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Length;
        public string DifficultyName;
        public string SettingName;
        public string TransitionType;
        public string DecorName;
        public float DeltaTau;
        public string Metadata;

        public Lanes Lanes;
        public ObjectInstance[] Environment;
        public ObjectInstance[] Details;
        public ObjectInstance[] Props;
        public ObjectInstance[] Triggers;
        public ObjectInstance[] Coins;
        public ObjectInstance[] Pickups;

        public string Tag;
        public string[] CompatibleTags;

        /*
         * Normally I'd use the [NonSerialized] attribute but it won't work because Unity tries
         * to serialize inherited fields no matter what. The typed data of each array is therefore
         * stored separately in the arrays below and restored after deserialization.
         */

        [SerializeField] private DetailsObjectInstanceData[] _detailsData;
        [SerializeField] private TriggerObjectInstanceData[] _triggersData;
        [SerializeField] private CoinsObjectInstanceData[] _coinsData;
        [SerializeField] private PickupObjectInstanceData[] _pickupsData;

        /// <summary>
        /// Both checks are substring tests. SettingName is checked only when checkSegment is true
        /// and TransitionType only when checkTransition is true; either match gives true, and
        /// skipping both gives false.
        /// </summary>
        public bool CheckForScooterCapability(bool checkSegment = false, bool checkTransition = true)
        {
            var isCapable = false;
            if (checkSegment)
            {
                isCapable = SettingName.Contains("Scooter");
            }

            if (checkTransition)
            {
                isCapable |= TransitionType.Contains("Scooter");
            }

            return isCapable;
        }

        public bool IsCheckPointSegment
        {
            get { return Name.Contains("_CP"); }
        }

        public void OnEnable()
        {
            // Only Environment is tested. If it is null, all six arrays are replaced with empty
            // ones so later enumeration has something to walk.
            if (Environment == null)
            {
                Environment = new ObjectInstance[0];
                Details = new ObjectInstance[0];
                Props = new ObjectInstance[0];
                Triggers = new ObjectInstance[0];
                Coins = new ObjectInstance[0];
                Pickups = new ObjectInstance[0];
            }
        }

        public void OnBeforeSerialize()
        {
            // The as cast stores null for any Data of another type, which keeps the slot and the
            // index alignment.
            _detailsData =
                Details.Select(x => x.Data as DetailsObjectInstanceData).ToArray();
            _triggersData =
                Triggers.Select(x => x.Data as TriggerObjectInstanceData).ToArray();
            _coinsData =
                Coins.Select(x => x.Data as CoinsObjectInstanceData).ToArray();
            // Pickups is the only array guarded against null in both callbacks.
            if (Pickups != null)
            {
                _pickupsData =
                    Pickups.Select(x => x.Data as PickupObjectInstanceData).ToArray();
            }
        }

        public void OnAfterDeserialize()
        {
            // Slot i of each typed array restores the Data of instance i.
            for (var i = 0; i < Details.Length; i++)
            {
                Details[i].Data = _detailsData[i];
            }

            for (var i = 0; i < Triggers.Length; i++)
            {
                Triggers[i].Data = _triggersData[i];
            }

            for (var i = 0; i < Coins.Length; i++)
            {
                Coins[i].Data = _coinsData[i];
            }
            if (Pickups != null)
            {
                for (int i = 0; i < Pickups.Length; i++)
                {
                    Pickups[i].Data = _pickupsData[i];
                }
            }

            // The copies are dropped once restored; the next OnBeforeSerialize rebuilds them.
            _detailsData = null;
            _triggersData = null;
            _coinsData = null;
            _pickupsData = null;
        }
    }
}
