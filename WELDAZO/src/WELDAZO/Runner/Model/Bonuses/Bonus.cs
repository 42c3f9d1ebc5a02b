/*
 * Holds one bonus row and builds it from a config table, matching each value to its header name.
 */
using System;
using WELDAZO.Generic.Extensions;
using UnityEngine;

namespace WELDAZO.Runner.Model.Bonuses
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

        public static Bonus ParseFromTable(string[] row, string[] header)
        {
            // These defaults remain when the header has no matching column.
            int id = -1;
            string bonusValue = "UNKNOWN";
            BonusType bonusType = BonusType.Undefined;

            row.Length.Times(i =>
            {
                string val = row[i];
                // Values are matched to header cells by position, and header names are compared in
                // lower case. Unrecognised columns are ignored. Bad id or type text makes
                // int.Parse or Enum.Parse throw.
                switch (header[i].ToLower())
                {
                    case "id":
                        {
                            id = int.Parse(val);
                            break;
                        }

                    case "bonustype":
                        {
                            bonusType = (BonusType)Enum.Parse(typeof(BonusType), val);
                            break;
                        }

                    case "bonusvalue":
                        {
                            bonusValue = val;
                            break;
                        }
                }
            });

            return new Bonus(id, bonusType, bonusValue);
        }
    }
}
