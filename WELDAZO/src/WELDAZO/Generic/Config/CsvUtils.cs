using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WELDAZO.Generic
{
    /// <summary>
    /// Reads comma-separated text as exported by a spreadsheet.
    /// </summary>
    public static class CsvUtils
    {
        /// <summary>
        /// One array of cells per record. A quoted cell may hold commas and line breaks, and "" in
        /// it stands for one quote. Empty lines are skipped; line ends may be \n or \r\n.
        /// </summary>
        public static string[][] LoadTable(TextReader reader)
        {
            var rows = new List<string[]>();
            var row = new List<string>();
            var cell = new StringBuilder();
            var quoted = false;
            var text = reader.ReadToEnd();
            if (text.Length > 0 && text[0] == '\uFEFF')
            {
                text = text.Substring(1);
            }
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        cell.Append(c);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(cell.ToString());
                    cell.Length = 0;
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    EndRecord(rows, row, cell);
                    row = new List<string>();
                }
                else
                {
                    cell.Append(c);
                }
            }
            EndRecord(rows, row, cell);
            return rows.ToArray();
        }

        private static void EndRecord(List<string[]> rows, List<string> row, StringBuilder cell)
        {
            row.Add(cell.ToString());
            cell.Length = 0;
            // A line with nothing on it is no record; a line of bare commas is a row of empty
            // cells.
            if (row.Count > 1 || row[0].Length > 0)
            {
                rows.Add(row.ToArray());
            }
        }
    }
}
