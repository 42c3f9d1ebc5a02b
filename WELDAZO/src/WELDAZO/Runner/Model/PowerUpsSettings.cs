/*
 * Loads power-up definitions, their graded improvements and HUD countdown styles from three config
 * tables, then answers lookups by power-up type, target and grade. Configure must run before any
 * query, and its parse order matters. ParsePowerups fills an id-keyed dictionary first, because
 * the improvement and countdown parsers resolve their power-up id columns through it. Improvements
 * are stored twice: in per-type arrays for grade queries and in an id-keyed dictionary for direct
 * lookup. Queries read only these caches and never touch the tables again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model.Config;

namespace WELDAZO.Runner.Model
{
    public class PowerUpsSettings : IConfigurable, IPowerUpsSettings
    {
        /// <summary>
        /// HUD countdown styling for one power-up type, built from one row of the countdown table.
        /// </summary>
        private struct PowerupCountdown
        {
            public PowerupType PowerupType;
            public string Icon;
            public UnityEngine.Color Color;
        }

        /// <summary>
        /// One row of the power-ups table. Columns 0 to 4 map to Id, PowerupType, EffectSet,
        /// LifeTime and Prefab.
        /// </summary>
        private class Powerup
        {
            public int Id;
            public PowerupType PowerupType;

            public EffectSet EffectSet;
            public PowerupLifeTime LifeTime;
            public string Prefab;
        }

        /// <summary>
        /// One row of the improvements table: a graded Value for one target of one power-up. Value
        /// holds the table's float truncated toward zero, so 2.7 becomes 2.
        /// </summary>
        private class Improvement
        {
            public string Id;
            public Powerup Powerup;

            public int Grade;
            public ImprovementTarget ImprovementTarget;
            public int Value;
        }

        private PowerUpsConfigTable _powerUpsTable;
        private PowerUpsImprovesConfigTable _improvesTable;
        private PowerUpsHudConfigTable _countdownTable;

        /// <summary>
        /// Keyed by the numeric id in column 0 of the power-ups table. Improvement and countdown
        /// rows refer to power-ups by this id.
        /// </summary>
        private readonly Dictionary<int, Powerup> _powerups = new Dictionary<int, Powerup>();
        /// <summary>
        /// Indexed by the power-up type's integer value. A slot stays null when that type has no
        /// improvement rows, and each non-null slot holds at least one entry.
        /// </summary>
        private readonly Improvement[][] _improvementsByType =
            new Improvement[EnumUtils.GetMaxValue<PowerupType>() + 1][];

        private readonly Dictionary<string, Improvement> _improvementsById = new Dictionary<string, Improvement>();
        private PowerupCountdown[] _countdowns;

        /// <summary>
        /// Takes the first table of each expected type from the arguments. A second call would add
        /// the same ids again, and Dictionary.Add throws on a repeated key.
        /// </summary>
        public void Configure(params IConfigTable[] configTables)
        {
            _powerUpsTable = configTables.OfType<PowerUpsConfigTable>().FirstOrDefault();
            _improvesTable = configTables.OfType<PowerUpsImprovesConfigTable>().FirstOrDefault();
            _countdownTable = configTables.OfType<PowerUpsHudConfigTable>().FirstOrDefault();

            ParsePowerups();
            ParseImprovements();
            ParseCountdownSettings();
        }

        /// <summary>
        /// Gives the Value of the Force improvement at this grade, or 0 when none matches; see
        /// GetValue.
        /// </summary>
        public float GetForce(PowerupType powerup, int grade)
        {
            return GetValue(powerup, ImprovementTarget.Force, grade);
        }

        public int GetDuration(PowerupType powerup, int grade)
        {
            // Stored values are already whole numbers, so this cast drops nothing further.
            return (int) GetValue(powerup, ImprovementTarget.Duration, grade);
        }

        public EffectSet GetEffectSet(PowerupType powerup)
        {
            // The effect set belongs to the power-up itself, so every improvement of the type
            // carries the same one, and the first is used. A type with no improvement rows gives
            // EffectSet.None even when its power-up row exists.
            var value = _improvementsByType[(int)powerup];
            var res = value != null ? value[0].Powerup.EffectSet : EffectSet.None;
            return res;
        }

        public PowerupLifeTime GetLifeTime(PowerupType powerup)
        {
            // Same lookup as GetEffectSet. It gives Undefined when the type has no improvements.
            var value = _improvementsByType[(int)powerup];
            var res = value != null ? value[0].Powerup.LifeTime : PowerupLifeTime.Undefined;
            return res;
        }

        /// <summary>
        /// Builds a new array with one entry per stored improvement of this target, in stored
        /// order. It is empty when nothing matches.
        /// </summary>
        public PowerupImprovement[] GetImprovements(PowerupType powerupType, ImprovementTarget target)
        {
            var grades = _improvementsByType[(int)powerupType];

            if (grades == null)
            {
                return new PowerupImprovement[0];
            }

            return grades.Where(param => param.ImprovementTarget == target)
                .Select(grade => new PowerupImprovement(grade.Powerup.PowerupType, grade.ImprovementTarget, grade.Grade, grade.Value))
                .ToArray();
        }

        /// <summary>
        /// Scans linearly for the first countdown row of this type. When none exists, the icon is
        /// null and the color is white.
        /// </summary>
        public void GetCountdownIconAndColor(PowerupType powerupType, out string icon, out UnityEngine.Color color)
        {
            for (var i = 0; i < _countdowns.Length; i++)
            {
                var countdown = _countdowns[i];
                if (countdown.PowerupType == powerupType)
                {
                    icon = countdown.Icon;
                    color = countdown.Color;
                    return;
                }
            }
            icon = null;
            color = UnityEngine.Color.white;
        }

        public PowerupImprovement GetImprovement(string id)
        {
            // The indexer throws KeyNotFoundException for an id that is not in the improvements
            // table.
            var improvement = _improvementsById[id];
            return new PowerupImprovement(improvement.Powerup.PowerupType, improvement.ImprovementTarget,
                improvement.Grade, improvement.Value);
        }

        /// <summary>
        /// Does the reverse of GetImprovement: gives the id of the first improvement matching both
        /// target and grade, or null.
        /// </summary>
        public string GetId(PowerupType powerupType, ImprovementTarget target, int grade)
        {
            var grades = _improvementsByType[(int) powerupType];
            if (grades == null)
            {
                return null;
            }

            var improvement = grades.FirstOrDefault(param => param.ImprovementTarget == target && param.Grade == grade);
            return improvement == null ? null : improvement.Id;
        }

        public PowerupType GetPowerupType(int id)
        {
            Powerup powerup;
            if (_powerups.TryGetValue(id, out powerup))
            {
                return powerup.PowerupType;
            }

            return PowerupType.None;
        }

        public int GetMaxGrade(PowerupType powerupType, ImprovementTarget target)
        {
            // -1 means no grade. It is returned when the type has no improvements, or none for
            // this target. For Force grades 1, 3 and 2 the result is 3.
            var res = -1;

            var grades = _improvementsByType[(int)powerupType];
            if (grades != null)
            {
                for (int i = 0; i < grades.Length; i++)
                {
                    var grade = grades[i];

                    if (grade.ImprovementTarget == target && grade.Grade > res)
                    {
                        res = grade.Grade;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Returns the prefab of the first power-up of the parsed type met while enumerating the
        /// dictionary, or null.
        /// </summary>
        public string GetPrefabName(string bonusValue) 
        {
            var type = Parse.ToEnum<PowerupType>(bonusValue);
             
            foreach (var powerup in _powerups.Values)
            {
                if (powerup.PowerupType == type)
                {
                    return powerup.Prefab;
                }
            }

            return null;
        }

        private void ParsePowerups()
        {
            for (var i = 0; i < _powerUpsTable.RowsCount; ++i)
            {
                // Rows with an empty first cell are skipped, so the table may contain blank rows.
                var key = _powerUpsTable.GetString(i, 0);
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                var powerUp = new Powerup();

                // Columns are read by position. Columns past index 4 are ignored, and a field
                // keeps its default when the table has fewer columns.
                for (var j = 0; j < _powerUpsTable.ColumnsCount; ++j)
                {
                    switch (j)
                    {
                        case 0:
                            powerUp.Id = _powerUpsTable.GetInt(i, j);
                            break;
                        case 1:
                            // Enum.Parse is case-sensitive and throws on a name the enum does not
                            // define.
                            powerUp.PowerupType = (PowerupType) Enum.Parse(typeof (PowerupType), _powerUpsTable.GetString(i, j));
                            break;
                        case 2:
                            powerUp.EffectSet = (EffectSet)Enum.Parse(typeof(EffectSet), _powerUpsTable.GetString(i, j));
                            break;
                        case 3:
                            powerUp.LifeTime = (PowerupLifeTime)Enum.Parse(typeof(PowerupLifeTime), _powerUpsTable.GetString(i, j));
                            break;
                        case 4:
                            powerUp.Prefab = _powerUpsTable.GetString(i, j);
                            break;
                    }
                }

                // Add throws on a repeated id, so every non-blank row needs a unique id.
                _powerups.Add(powerUp.Id, powerUp);
            }
        }

        private void ParseImprovements()
        {
            // Gathers improvements per type value before they are turned into arrays.
            var grades = new MultiValueDictionary<int ,Improvement>();

            for (var i = 0; i < _improvesTable.RowsCount; ++i)
            {
                var key = _improvesTable.GetString(i, 0);
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                var improvement = new Improvement();

                for (var j = 0; j < _improvesTable.ColumnsCount; ++j)
                {
                    switch (j)
                    {
                        case 0:
                            improvement.Id = _improvesTable.GetString(i, j);
                            break;
                        case 1:
                            // The referenced power-up id must already be in _powerups or the
                            // indexer throws. This is why ParsePowerups runs first.
                            improvement.Powerup = _powerups[_improvesTable.GetInt(i, j)];
                            break;
                        case 2:
                            improvement.ImprovementTarget = (ImprovementTarget) Enum.Parse(typeof (ImprovementTarget), _improvesTable.GetString(i, j));
                            break;
                        case 3:
                            improvement.Grade = _improvesTable.GetInt(i, j);
                            break;
                        case 4:
                            var val = _improvesTable.GetFloat(i, j);
                            improvement.Value = (int) val;
                            break;
                    }
                }

                // Grouping uses the power-up's type, not its id, so power-up rows that share a
                // type pool their improvements in one slot.
                grades.Add((int) improvement.Powerup.PowerupType, improvement);
                _improvementsById.Add(improvement.Id, improvement);
            }

            // Only types that have rows get an array. Every other slot keeps null, and the query
            // methods check for that.
            foreach (var pair in grades)
            {
                _improvementsByType[pair.Key] = pair.Value.ToArray();
            }
        }

        private void ParseCountdownSettings()
        {
            var countdowns = new List<PowerupCountdown>();

            for (var i = 0; i < _countdownTable.RowsCount; ++i)
            {
                var key = _countdownTable.GetString(i, 0);
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                var countdown = new PowerupCountdown();

                for (var j = 0; j < _countdownTable.ColumnsCount; ++j)
                {
                    switch (j)
                    {
                        case 0:
                            // Column 0 holds a power-up id, which is resolved to its type. An
                            // unknown id throws.
                            var type = _powerups[_countdownTable.GetInt(i, j)].PowerupType;
                            countdown.PowerupType = type;

                            break;
                        case 1:
                            countdown.Icon = _countdownTable.GetString(i, j);
                            break;
                        case 2:
                            // Expects "r,g,b" with each channel from 0 to 255, scaled to 0..1 by
                            // InverseLerp, so "255,128,0" gives about (1, 0.502, 0). InverseLerp
                            // clamps out-of-range values, and the three-argument Color constructor
                            // sets alpha to 1.
                            var colors = _countdownTable.GetString(i, j).Split(',');
                            countdown.Color = new UnityEngine.Color(
                                UnityEngine.Mathf.InverseLerp(0, 255, float.Parse(colors[0])),
                                UnityEngine.Mathf.InverseLerp(0, 255, float.Parse(colors[1])),
                                UnityEngine.Mathf.InverseLerp(0, 255, float.Parse(colors[2])));
                            break;
                    }
                }
                countdowns.Add(countdown);
            }

            _countdowns = countdowns.ToArray();
        }

        /// <summary>
        /// Returns the Value of the first improvement with both this grade and this target. It
        /// returns 0 both when the type has no improvements and when no grade matches, so callers
        /// cannot tell a missing entry from a stored 0.
        /// </summary>
        private float GetValue(PowerupType powerup, ImprovementTarget target, int grade)
        {
            var improvements = _improvementsByType[(int) powerup];
            if (improvements != null)
            {
                for (int i = 0, length = improvements.Length; i < length; i++)
                {
                    var improvement = improvements[i];
                    if (improvement.Grade == grade && improvement.ImprovementTarget == target)
                    {
                        return improvement.Value;
                    }
                }
            }
            return 0;
        }
    }
}
