namespace WELDAZO.Runner.Level
{
    /// <summary>
    /// A pickup drawn for a spawn point of a segment template: what prefab to place there.
    /// Power-ups and collection items are plain pickups.
    /// </summary>
    public class BasePickup
    {
        public BasePickup(string prefabName, int spawnPointIndex)
        {
            PrefabName = prefabName;
            SpawnPointIndex = spawnPointIndex;
        }

        public string PrefabName { get; private set; }

        /// <summary>
        /// Index into the template's Pickups.
        /// </summary>
        public int SpawnPointIndex { get; private set; }

        public void SetPrefabName(string prefabName)
        {
            PrefabName = prefabName;
        }
    }

    /// <summary>
    /// The draw gave nothing: the spawn point stays empty.
    /// </summary>
    public class Nothing : BasePickup
    {
        public Nothing(int spawnPointIndex) : base(null, spawnPointIndex)
        {
        }
    }

    public class Bag : BasePickup
    {
        public Bag(string prefabName, int spawnPointIndex, string contents) : base(prefabName, spawnPointIndex)
        {
            Contents = contents;
        }

        /// <summary>
        /// The bag (gift) id the pickup opens into.
        /// </summary>
        public string Contents { get; private set; }
    }

    public class DailyChallengePart : BasePickup
    {
        public DailyChallengePart(string prefabName, int spawnPointIndex) : base(prefabName, spawnPointIndex)
        {
        }
    }

    public class ContestItem : BasePickup
    {
        public ContestItem(string prefabName, int spawnPointIndex) : base(prefabName, spawnPointIndex)
        {
        }
    }
}
