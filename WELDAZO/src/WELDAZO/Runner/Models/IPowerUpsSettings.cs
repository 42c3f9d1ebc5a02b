/*
 * Declares read access to power-up configuration. It gives force and duration per power-up type
 * and grade, the effect set and lifetime, improvement records and their string ids, the highest
 * grade per target, HUD countdown icon and color, and the prefab name for a bonus value. Grades
 * are always looked up per power-up type together with an improvement target.
 */
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Level;
using UnityEngine;

namespace WELDAZO.Runner.Models
{
    public interface IPowerUpsSettings : IConfigurable
    {
        float GetForce(PowerupType powerupType, int grade);
        int GetDuration(PowerupType powerupType, int grade);
        EffectSet GetEffectSet(PowerupType powerupType);
        PowerupLifeTime GetLifeTime(PowerupType powerupType);
        PowerupImprovement[] GetImprovements(PowerupType powerupType, ImprovementTarget target);
        PowerupImprovement GetImprovement(string id);
        string GetId(PowerupType powerupType, ImprovementTarget target, int grade);
        PowerupType GetPowerupType(int id);
        int GetMaxGrade(PowerupType powerupType, ImprovementTarget target);
        string GetCountdownIconName(PowerupType powerupType);
        Color GetCountdownColor(PowerupType powerupType);
        string GetPrefabName(string bonusValue);
    }
}
