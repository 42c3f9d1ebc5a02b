using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Generic.Monads;
using WELDAZO.Runner.Model.Config;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WELDAZO.Runner.Model
{
    /// <summary>
    /// The scooters of Scooters.Scooters (the first is the default) and the ride settings of
    /// Scooters.Settings. A scooter is made from its prefab, the shop one from the prefab with
    /// "_Shop" appended, as Characters does.
    /// </summary>
    public class Scooters : IScooters
    {
        private const string ShopSuffix = "_Shop";

        private List<ScootersConfigTable.Entry> _scooters = new List<ScootersConfigTable.Entry>();

        public string DefaultScooterName
        {
            get { return _scooters.First().name; }
        }

        public int Duration { get; set; }

        public int Cooldown { get; set; }

        public void Configure(params IConfigTable[] configTables)
        {
            var settings = configTables.OfType<ScooterSettingsConfigTable>().FirstOrDefault().CheckNull("Couldn't find ScooterSettingsConfigTable");
            Duration = settings.Duration;
            Cooldown = settings.Cooldown;
            _scooters = configTables.OfType<ScootersConfigTable>().FirstOrDefault().CheckNull("Couldn't find ScootersConfigTable").Entries.ToList();
        }

        public List<string> GetScootersList()
        {
            return _scooters.Select(s => s.name).ToList();
        }

        /// <summary>
        /// An unknown name gives the default scooter.
        /// </summary>
        public GameObject GetScooter(string scooterName, bool shop)
        {
            var scooter = _scooters.FirstOrDefault(s => s.name == scooterName) ?? _scooters.First();
            var path = shop ? scooter.prefab + ShopSuffix : scooter.prefab;
            return (GameObject)Object.Instantiate(Resources.Load<GameObject>(path));
        }

        public GameObject GetDefaultScooter()
        {
            return GetScooter(DefaultScooterName, false);
        }
    }
}
