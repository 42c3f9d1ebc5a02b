/*
 * Turns three config tables into in-memory power-up settings and answers lookups from them.
 * Configure takes the first table of each expected type, then parses power-up rows, improvement
 * rows and HUD countdown rows in that order. Improvement and countdown rows refer to power-ups by
 * id through _powerups, so the power-up pass must run first. Each improvement holds its own copy
 * of its power-up, and the per-grade getters scan the improvement list for a matching type, target
 * and grade. Most single-item lookups that match nothing return default struct values; GetId and
 * GetMaxGrade check first and return null or -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Generic.Config;
using WELDAZO.Runner.Level;
using WELDAZO.Runner.Model.Config;
using UnityEngine;


namespace WELDAZO.Runner.Models
{
    public class PowerUpsSettings : IConfigurable,IPowerUpsSettings
    {
        /// <summary>
        /// Power-up rows keyed by the id in column 0; Add throws on a duplicate id.
        /// </summary>
        private readonly Dictionary<int, Powerup> _powerups = new Dictionary<int, Powerup>();
        /// <summary>
        /// One entry per improvement row, in table order; lookups take the first match.
        /// </summary>
        private readonly List<Improvement> _improvements = new List<Improvement>();
        private readonly List<PowerupCountdown> _countdowns = new List<PowerupCountdown>();

        /// <summary>
        /// Tables kept from Configure; the Parse methods read RowsCount from them directly, so each
        /// of the three must be among the arguments or parsing throws.
        /// </summary>
        private PowerUpsConfigTable _powerUpsTable;
        private PowerUpsImprovesConfigTable _improvesTable;
        private PowerUpsHudConfigTable _countdownTable;

        public void Configure(params IConfigTable[] configTables)
        {
            _powerUpsTable = configTables.OfType<PowerUpsConfigTable>().FirstOrDefault();
            _improvesTable = configTables.OfType<PowerUpsImprovesConfigTable>().FirstOrDefault();
            _countdownTable = configTables.OfType<PowerUpsHudConfigTable>().FirstOrDefault();
            // Order matters: ParseImprovements and ParseCountdownSettings index _powerups by id
            // and throw KeyNotFoundException for an id not yet parsed.
            ParsePowerups();
            ParseImprovements();
            ParseCountdownSettings();
        }

        public float GetForce(PowerupType powerup, int grade)
        {
            return GetValue(powerup, ImprovementTarget.Force, grade);
        }
        /// <summary>
        /// Value is already stored as an int, so this cast only changes the type back from float.
        /// </summary>
        public int GetDuration(PowerupType powerup, int grade)
        {
            return (int)GetValue(powerup, ImprovementTarget.Duration, grade);
        }

        public EffectSet GetEffectSet(PowerupType powerup)
        {
            // FirstOrDefault on a struct list gives a default Improvement when nothing matches, so
            // an unknown type, or one with no improvement rows, yields the zero EffectSet rather
            // than an exception.
            var res = _improvements.FirstOrDefault(param => param.Powerup.PowerupType == powerup).Powerup.EffectSet;
            return res;
        }

        public PowerupLifeTime GetLifeTime(PowerupType powerup)
        {
            // Read through the improvement list, like GetEffectSet, so a power-up with no
            // improvement rows returns the zero lifetime.
            var res = _improvements.FirstOrDefault(param => param.Powerup.PowerupType == powerup).Powerup.LifeTime;
            return res;
        }

        public PowerupImprovement[] GetImprovements(PowerupType powerupType, ImprovementTarget target)
        {
            IEnumerable<Improvement> grades = _improvements.Where(param => param.Powerup.PowerupType == powerupType
                                                                             && param.ImprovementTarget == target);
            
            // Builds new PowerupImprovement objects on each call; an empty array comes back when
            // no row matches.
            return grades.Select(grade => new PowerupImprovement(grade.Powerup.PowerupType, grade.ImprovementTarget, grade.Grade){Value = grade.Value})
                         .ToArray();
        }

        public string GetCountdownIconName(PowerupType powerupType)
        {
            // No match gives a null icon name, and GetCountdownColor then gives a color with all
            // components zero.
            return _countdowns.FirstOrDefault(countdown => countdown.PowerupType == powerupType).Icon;
        }
        public Color GetCountdownColor(PowerupType powerupType)
        {
            return _countdowns.FirstOrDefault(countdown => countdown.PowerupType == powerupType).Color;
        }
        public PowerupImprovement GetImprovement(string id)
        {
            // An unknown id gives a default Improvement, so the result has the zero power-up type,
            // grade 0 and value 0.
            var improvement = _improvements.FirstOrDefault(i => i.Id == id);
            return new PowerupImprovement(improvement.Powerup.PowerupType,improvement.ImprovementTarget,improvement.Grade){Value = improvement.Value};
        }

        public string GetId(PowerupType powerupType, ImprovementTarget target, int grade)
        {
            // All over no matching row is true, including on an empty list, so null marks an
            // unknown combination before the lookup below.
            if (_improvements.All(param => param.Powerup.PowerupType != powerupType ||
                                              param.ImprovementTarget != target||
                                              param.Grade != grade))
            {
                return null;
            }
            return _improvements.FirstOrDefault(param => param.Powerup.PowerupType == powerupType && 
                                                         param.ImprovementTarget == target&&
                                                         param.Grade == grade).Id;
        }
        public PowerupType GetPowerupType(int id)
        {
            // Scans the dictionary instead of indexing it, so an unknown id returns the zero
            // PowerupType rather than throwing.
            return _powerups.FirstOrDefault(p => p.Key==id).Value.PowerupType;
        }
        public int GetMaxGrade(PowerupType powerupType, ImprovementTarget target)
        {
            // -1 means no improvement row exists for this type and target.
            if (_improvements.All(param => param.Powerup.PowerupType != powerupType || 
                                              param.ImprovementTarget != target))
            {
                return -1;
            }

            // Takes the highest grade among matching rows; grades 1, 2 and 3 give 3 whatever their
            // row order.
            return _improvements.Where(param => param.Powerup.PowerupType == powerupType &&
                                                param.ImprovementTarget == target).Max(i => i.Grade);
        }
        public string GetPrefabName(string bonusValue) {
            // Enum.Parse runs for each pair and throws if bonusValue is neither a PowerupType name
            // nor a number; a numeric string such as "2" parses to that underlying value. Null
            // comes back when no power-up has that type.
            return _powerups.Where(pair => (int) pair.Value.PowerupType == (int) System.Enum.Parse(typeof (PowerupType), bonusValue)).Select(pair => pair.Value.Prefab).FirstOrDefault();
        }

        private float GetValue(PowerupType powerup, ImprovementTarget target, int grade)
        {
            // A missing row gives Value 0, so GetForce and GetDuration return 0 for an unknown
            // grade.
            var res = _improvements.FirstOrDefault(param => param.Powerup.PowerupType == powerup &&
                                                         param.Grade == grade &&
                                                         param.ImprovementTarget == target).Value;
            return res;
        }

        private void ParsePowerups()
        {

            for (int row = 0; row < _powerUpsTable.RowsCount; row++)
            {
                // Rows whose first cell is empty are skipped entirely.
                if(string.IsNullOrEmpty(_powerUpsTable.GetString(row,0))){continue;}

               
                var powerup = new Powerup();
    
                // Columns are matched by position: id, type name, effect set name, lifetime name,
                // prefab; columns past 4 are ignored.
                for (int column = 0; column < _powerUpsTable.ColumnsCount; column++)
                {
                    switch (column)
                    {
                        case 0: powerup.Id = _powerUpsTable.GetInt(row, column); break;
                        // Enum.Parse throws on a name that does not match an enum member.
                        case 1: powerup.PowerupType = (PowerupType)Enum.Parse(typeof(PowerupType), _powerUpsTable.GetString(row, column)); break;
                        case 2: powerup.EffectSet = (EffectSet)Enum.Parse(typeof(EffectSet), _powerUpsTable.GetString(row, column)); break;
                        case 3: powerup.LifeTime = (PowerupLifeTime)Enum.Parse(typeof(PowerupLifeTime), _powerUpsTable.GetString(row, column)); break;
                        case 4: powerup.Prefab = _powerUpsTable.GetString(row, column); break;
                    }
                }
                // A duplicate id throws ArgumentException here.
                _powerups.Add(powerup.Id, powerup);
            }
        }

        private void ParseImprovements()
        {

            for (int row = 0; row < _improvesTable.RowsCount; row++)
            {
                if(string.IsNullOrEmpty(_improvesTable.GetString(row,0))){continue;}

    
                var improvement = new Improvement();
                for (int column = 0; column < _improvesTable.ColumnsCount; column++)
                {
                    switch (column)
                    {
                            case 0: improvement.Id = _improvesTable.GetString(row, column); break;
                            // Column 1 is a power-up id; the struct from _powerups is copied into
                            // the improvement.
                            case 1: var powerup = _powerups[_improvesTable.GetInt(row, column)];
                            improvement.Powerup = powerup; break;
                            case 2: improvement.ImprovementTarget = 
                                    (ImprovementTarget)Enum.Parse(typeof(ImprovementTarget),
                                                                  _improvesTable.GetString(row, column)); break;
                            case 3: improvement.Grade = _improvesTable.GetInt(row, column); break;
                            // The float cell is truncated toward zero, so 1.5 becomes 1 and -1.5
                            // becomes -1; GetForce then returns the truncated value.
                            case 4:
                                float val = _improvesTable.GetFloat(row, column);
                                improvement.Value = (int) val; 
                                break;
                    }
                }
                // Rows are appended in table order, and that order decides which row
                // FirstOrDefault returns for duplicates.
                _improvements.Add(improvement);
            }
        }
        private void ParseCountdownSettings()
        {
            for (int row = 0; row < _countdownTable.RowsCount; row++)
            {
                if (string.IsNullOrEmpty(_countdownTable.GetString(row, 0))) { continue; }

                var countdown = new PowerupCountdown();

                for (int column = 0; column < _countdownTable.ColumnsCount; column++)
                {
                    switch (column)
                    {
                            case 0:
                                // Column 0 is a power-up id, stored here as that power-up's type.
                                var type = _powerups[_countdownTable.GetInt(row, column)].PowerupType;
                                countdown.PowerupType = type; break;
                            case 1: countdown.Icon = _countdownTable.GetString(row, column); break;
                            case 2:
                                // Expects "r,g,b" with 0-255 components; fewer than three parts
                                // throw IndexOutOfRangeException.
                                string[] rgb = _countdownTable.GetString(row, column).Split(',');
                                // InverseLerp maps each component to 0-1 and clamps it, so
                                // "255,128,0" gives about (1, 0.502, 0). The three-argument Unity
                                // Color sets alpha to 1.
                                countdown.Color = new Color(Mathf.InverseLerp(0, 255, float.Parse(rgb[0])),
                                    Mathf.InverseLerp(0, 255, float.Parse(rgb[1])),
                                    Mathf.InverseLerp(0, 255, float.Parse(rgb[2]))); break;
                            
                    }
                }
                _countdowns.Add(countdown);
            }
        }


        /// <summary>
        /// One row of the power-up table.
        /// </summary>
        private struct Powerup
        {
            public Int32   Id;
            public PowerupType PowerupType;
            public EffectSet   EffectSet;
            public PowerupLifeTime LifeTime;
            public String  Prefab;
        }
        /// <summary>
        /// One row of the improvement table, with its power-up copied in.
        /// </summary>
        private struct Improvement
        {
            public String  Id;
            public Powerup Powerup;
            public Int32   Grade;
            public ImprovementTarget ImprovementTarget;
            public Int32   Value;
        }

        /// <summary>
        /// HUD countdown settings for one power-up type.
        /// </summary>
        private struct PowerupCountdown
        {
            public PowerupType PowerupType;
            public string      Icon;
            public Color       Color;
        }
    }
    /// <summary>
    /// Selects which value an improvement row sets: force or duration.
    /// </summary>
    public enum ImprovementTarget
    {
        Force,Duration
    }

    /// <summary>
    /// Identifies an improvement by power-up type, target and grade.
    /// </summary>
    public class PowerupImprovementKey
    {
        public PowerupType Powerup { get; set; }
        public ImprovementTarget Target { get; set; }
        public int Grade { get; set; }
    }

    public class PowerupImprovement
    {
        public PowerupImprovementKey Key { get; set; }
        /// <summary>
        /// Public field, set through an object initializer after construction.
        /// </summary>
        public float Value;
        public PowerupImprovement(PowerupType powerup, ImprovementTarget target, int grade)
        {
            Key = new PowerupImprovementKey{Powerup = powerup, Target = target, Grade = grade};
        }
    }
}
