/*
 * Declares config access: fetching tables by type, or by name when the type is an
 * INamedConfigTable, and loading and validating all tables.
 */
using System;
using System.IO;

namespace WELDAZO.Generic.Config
{
    public interface IConfig
    {
        T GetTable<T>() where T : class, IConfigTable;
        T GetTable<T>(string name) where T : class, INamedConfigTable;
        void LoadAll();
        bool ValidateAll(Action<string> errorHandler);
		T LoadTable<T>(StreamReader reader) where T : class, IConfigTable, new();
    }
}
