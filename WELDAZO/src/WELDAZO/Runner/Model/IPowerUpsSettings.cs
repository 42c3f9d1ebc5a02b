/*
 * Declares config-driven power-up lookups keyed by PowerupType, improvement target and grade. They
 * cover force, duration, effect set, lifetime, improvements, ids, maximum grade, countdown icon
 * and colour, and prefab name.
 */
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Level;
using UnityEngine;

namespace WELDAZO.Runner.Model
{
	
public interface IPowerUpsSettings : IConfigurable {
    float GetForce(PowerupType powerupType, int grade);

    int GetDuration(PowerupType powerupType, int grade);
    
    EffectSet GetEffectSet(PowerupType powerupType);

    PowerupLifeTime GetLifeTime(PowerupType powerupType);

    PowerupImprovement[] GetImprovements(PowerupType powerupType, ImprovementTarget target);

    PowerupImprovement GetImprovement(string id);

    string GetId(PowerupType powerupType, ImprovementTarget target, int grade);

    PowerupType GetPowerupType(int id);

    int GetMaxGrade(PowerupType powerupType, ImprovementTarget target);

    /// <summary>
    /// Both results come back through out parameters.
    /// </summary>
    void GetCountdownIconAndColor(PowerupType powerupType, out string name, out Color color);

    string GetPrefabName(string bonusValue);
}
	
}
