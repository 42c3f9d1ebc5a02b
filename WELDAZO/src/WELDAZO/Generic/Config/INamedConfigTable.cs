/*
 * Adds a Name to a config table, as IConfig.GetTable<T>(string) requires.
 */
namespace WELDAZO.Generic.Config {
    public interface INamedConfigTable : IConfigTable {
        string Name { get; }
    }
}
