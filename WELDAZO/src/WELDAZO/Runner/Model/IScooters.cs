/*
 * Contract for the configurable scooter catalogue: it lists scooter names, returns a scooter
 * object by name for the run or the shop, and holds duration and cooldown settings.
 */
using System.Collections.Generic;
using WELDAZO.Generic.Config;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
  public interface IScooters : IConfigurable
  {
    string DefaultScooterName { get; }
    int Duration { get; set; }
    int Cooldown { get; set; }

    List<string> GetScootersList();

    GameObject GetScooter(string scooterName, bool shop);

    GameObject GetDefaultScooter();
  }
}
