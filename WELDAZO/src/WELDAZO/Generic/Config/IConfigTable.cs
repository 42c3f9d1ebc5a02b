/*
 * Declares one config table filled from a jagged string array, optionally with its source file
 * names. It also has members to validate, process and drop that data, and typed cell reads
 * addressed by row and column.
 */
using System;
using System.Collections.Generic;

namespace WELDAZO.Generic.Config
{
    public interface IConfigTable
    {
        string Type { get; }
        string ReadableName { get; }

        IEnumerable<string[]> Rows { get; }
        string[] Header { get; }
        IEnumerable<string> SourceFiles { get; }

        /// <summary>
        /// Handlers receive the failing table, two ints and a message string.
        /// </summary>
        event Action<IConfigTable, int, int, string> ValidationFailed;

        void LoadData(string[][] stringTable, IEnumerable<string> sourceFiles);
        void LoadData(string[][] stringTable);

        bool Validate();

        void Process();

        void DropData();

        int GetInt(int row, int column);

        float GetFloat(int row, int column);

        string GetString(int row, int column);

        bool CheckCell(int row, int column);
    }
}
