using WELDAZO.Generic.Config;

namespace WELDAZO.Generic
{
    /// <summary>
    /// Words a config cell error so it points at the spreadsheet: data row 0 is line 2 of the
    /// file (under the header) and column 0 is column A.
    /// </summary>
    public static class ConfigValidationMessage
    {
        public static string Format(IConfigTable table, int row, int column, string message)
        {
            return string.Format("{0}, line {1}, column {2}: {3}", table.ReadableName, row + 2, ColumnName(column), message);
        }

        /// <summary>
        /// Spreadsheet letters: 0 is A, 25 is Z, 26 is AA.
        /// </summary>
        private static string ColumnName(int column)
        {
            var name = string.Empty;
            for (var n = column + 1; n > 0; n = (n - 1) / 26)
            {
                name = (char)('A' + (n - 1) % 26) + name;
            }
            return name;
        }
    }
}
