/*
 * Holds a spreadsheet table once LoadData has split it into a header and data rows. Each typed
 * getter fetches the raw text through GetString, which checks bounds with CheckCell. It then runs
 * the matching static Validate check and only then parses, so a bad cell throws
 * ConfigValidationException with a position built by CellMessage rather than a parser's exception.
 * Validation is the path that does not throw: it reports problems through the ValidationFailed
 * event for subclasses overriding Validate. Process is the second hook subclasses may override.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace WELDAZO.Generic.Config
{
    /// <summary>
    /// A settings table read from a spreadsheet export: the first row is the header, the rest are
    /// the data rows, addressed from 0. Typed getters throw ConfigValidationException on a cell
    /// that is missing or does not parse; an empty cell reads as an empty string.
    /// </summary>
    public abstract class ConfigTable : IConfigTable
    {
        /// <summary>
        /// Jagged: each data row keeps the length it had in the file, so bounds must be checked per
        /// row.
        /// </summary>
        protected string[][] _table = new string[0][];
        protected string[] _header = new string[0];
        private IEnumerable<string> _sourceFiles = Enumerable.Empty<string>();

        /// <summary>
        /// Arguments are the table, data row, column and message; only Validation raises it, while
        /// the getters throw instead.
        /// </summary>
        public event Action<IConfigTable, int, int, string> ValidationFailed;

        public string Type
        {
            get { return GetType().Name; }
        }

        /// <summary>
        /// The file the table was read from, or its type name when it came from elsewhere.
        /// </summary>
        public string ReadableName
        {
            // Several files are joined, giving for example "a.csv, b.csv".
            get { return _sourceFiles.Any() ? string.Join(", ", _sourceFiles.ToArray()) : Type; }
        }

        public IEnumerable<string[]> Rows
        {
            get { return _table; }
        }

        public string[] Header
        {
            get { return _header; }
        }

        public IEnumerable<string> SourceFiles
        {
            get { return _sourceFiles; }
        }

        public int RowsCount
        {
            get { return _table.Length; }
        }

        /// <summary>
        /// The header's width; a data row may be shorter or longer.
        /// </summary>
        public int ColumnsCount
        {
            get { return _header.Length; }
        }

        /// <summary>
        /// Column index of a spreadsheet letter: 'A' is 0, 'C' is 2.
        /// </summary>
        protected static int CI(char column)
        {
            // Upper-casing first makes 'c' give 2 as well; a non-letter gives a value outside 0 to
            // 25, such as '@' giving -1.
            return char.ToUpperInvariant(column) - 'A';
        }

        public void LoadData(string[][] stringTable, IEnumerable<string> sourceFiles)
        {
            _sourceFiles = sourceFiles ?? Enumerable.Empty<string>();
            // An empty input gives an empty header and no rows; a header-only table has
            // ColumnsCount but RowsCount 0.
            _header = stringTable.Length > 0 ? stringTable[0] : new string[0];
            _table = stringTable.Skip(1).ToArray();
        }

        public void LoadData(string[][] stringTable)
        {
            // With no source files, ReadableName falls back to the type name.
            LoadData(stringTable, null);
        }

        public virtual bool Validate()
        {
            return true;
        }

        public virtual void Process()
        {
        }

        public void DropData()
        {
            // Only the rows are cleared; the header and source files stay, so ColumnsCount and
            // ReadableName still answer.
            _table = new string[0][];
        }

        public bool CheckCell(int row, int column)
        {
            // Tests the row's own length, not the header width, so a cell inside the header's
            // width but past a short row is missing.
            return row >= 0 && row < _table.Length && column >= 0 && column < _table[row].Length;
        }

        /// <summary>
        /// A cell beyond the end of its row counts as empty.
        /// </summary>
        public bool CellIsEmpty(int row, int column)
        {
            return !CheckCell(row, column) || string.IsNullOrEmpty(_table[row][column]);
        }

        public string GetString(int row, int column)
        {
            if (!CheckCell(row, column))
            {
                throw new ConfigValidationException(CellMessage(row, column, "no such cell"));
            }
            return _table[row][column];
        }

        public int GetInt(int row, int column)
        {
            var value = GetString(row, column);
            // Uses invariant culture and integer style: "-12" passes, while "1,000", "1.0" and an
            // empty cell fail.
            if (!ValidateInt(value))
            {
                throw new ConfigValidationException(CellMessage(row, column, "'" + value + "' is not an integer"));
            }
            return ParseInt(value);
        }

        public float GetFloat(int row, int column)
        {
            var value = GetString(row, column);
            if (!ValidateFloat(value))
            {
                // Uses invariant culture with float style, so "1.5" and "1e3" pass but "1,5"
                // fails.
                throw new ConfigValidationException(CellMessage(row, column, "'" + value + "' is not a number"));
            }
            return ParseFloat(value);
        }

        /// <summary>
        /// The enum member named in the cell, case-sensitive.
        /// </summary>
        public T GetEnum<T>(int row, int column) where T : struct
        {
            var value = GetString(row, column);
            // Checking names first keeps Enum.Parse from throwing, and it rejects a numeric string
            // such as "1" that Enum.Parse would accept.
            if (!ValidateEnum<T>(value))
            {
                throw new ConfigValidationException(CellMessage(row, column, "'" + value + "' is not a " + typeof(T).Name));
            }
            return (T)Enum.Parse(typeof(T), value);
        }

        /// <summary>
        /// A hex colour, "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
        /// </summary>
        public Color GetColor(int row, int column)
        {
            var value = GetString(row, column);
            if (!ValidateColor(value))
            {
                throw new ConfigValidationException(CellMessage(row, column, "'" + value + "' is not a colour"));
            }
            var hex = value.TrimStart('#');
            // Each channel is two hex digits divided by 255: "FF8000" gives 1, about 0.502 and 0,
            // with alpha 1 because only six digits were given.
            Func<int, float> channel = i => byte.Parse(hex.Substring(i, 2), NumberStyles.HexNumber) / 255f;
            return new Color(channel(0), channel(2), channel(4), hex.Length == 8 ? channel(6) : 1f);
        }

        public StringID GetID(int row, int column)
        {
            var value = GetString(row, column);
            if (!ValidateID(value))
            {
                throw new ConfigValidationException(CellMessage(row, column, "'" + value + "' is not an id"));
            }
            // The string becomes a StringID through that type's conversion from string.
            return value;
        }

        /// <summary>
        /// Checks one cell; a bad or missing cell is reported through ValidationFailed and gives
        /// false.
        /// </summary>
        protected bool Validation(int row, int column, Func<string, bool> validator)
        {
            if (!CheckCell(row, column))
            {
                OnValidationFailed(row, column, "the cell is missing");
                return false;
            }
            // The validator sees the raw cell text and is usually one of the static Validate
            // methods below.
            if (!validator(_table[row][column]))
            {
                OnValidationFailed(row, column, "bad value '" + _table[row][column] + "'");
                return false;
            }
            return true;
        }

        protected void OnValidationFailed(int row, int column, string message)
        {
            // Copying the delegate first means a listener removed between the null check and the
            // call cannot cause a null reference.
            var handler = ValidationFailed;
            if (handler != null)
            {
                handler(this, row, column, message);
            }
        }

        protected static bool ValidateString(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        protected static bool ValidateInt(string value)
        {
            int result;
            // Uses the same style and culture as ParseInt, so a value that passes here is certain
            // to parse there.
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        protected static bool ValidateFloat(string value)
        {
            float result;
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Letters, digits and '_' only, at least one.
        /// </summary>
        protected static bool ValidateID(string value)
        {
            // char.IsLetterOrDigit also accepts non-ASCII letters and digits, not just A to Z and
            // 0 to 9.
            return !string.IsNullOrEmpty(value) && value.All(c => char.IsLetterOrDigit(c) || c == '_');
        }

        protected static bool ValidateColor(string value)
        {
            if (value == null)
            {
                return false;
            }
            var hex = value.StartsWith("#") ? value.Substring(1) : value;
            // Uri.IsHexDigit accepts either case, so "ff8000" and "#FF8000" both pass.
            return (hex.Length == 6 || hex.Length == 8) && hex.All(Uri.IsHexDigit);
        }

        protected static bool ValidateEnum<T>(string value) where T : struct
        {
            // Contains compares exactly, so "idle" fails for a member named Idle.
            return !string.IsNullOrEmpty(value) && Enum.GetNames(typeof(T)).Contains(value);
        }

        protected static int ParseInt(string value)
        {
            return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        protected static float ParseFloat(string value)
        {
            return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            // With source files this gives the type name followed by the file list in parentheses;
            // otherwise only the type name.
            return _sourceFiles.Any() ? Type + " (" + ReadableName + ")" : Type;
        }

        protected string CellMessage(int row, int column, string message)
        {
            return ConfigValidationMessage.Format(this, row, column, message);
        }
    }
}
