/*
 * Immutable bonus record, with a factory that builds one from a config row by matching each cell
 * to its column header.
 */
using WELDAZO.Generic.Extensions;

namespace WELDAZO.Runner.Models.Bonuses
{
    public class Bonus
    {
        public Bonus(int id, BonusType bonusType, string bonusValue)
        {
            ID = id;
            BonusType = bonusType;
            BonusValue = bonusValue;
        }

        public int ID { get; private set; }

        public BonusType BonusType { get; private set; }

        public string BonusValue { get; private set; }

        /// <summary>
        /// Cell i is read with header i, case-insensitively, so column order is free and unknown
        /// columns are ignored. Missing columns leave the defaults -1, Undefined and "UNKNOWN".
        /// int.Parse and Enum.Parse throw on malformed text, and Enum.Parse here is case-sensitive.
        /// </summary>
        public static Bonus ParseFromTable(string[] row, string[] header)
        {
            var id = -1;
            var bonusValue = "UNKNOWN";
            var bonusType = BonusType.Undefined;

            row.Length.Times(i =>
            {
                var val = row[i];
                switch(header[i].ToLower())
                {
                    case "id":
                        id = int.Parse(val);
                        break;
                    case "bonustype":
                        bonusType = (BonusType) System.Enum.Parse(typeof (BonusType), val);
                        break;
                    case "bonusvalue":
                        bonusValue = val;
                        break;
                }
            });
            return new Bonus(id, bonusType, bonusValue);
        }
    }
}
