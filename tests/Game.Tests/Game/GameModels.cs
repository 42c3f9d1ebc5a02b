/*
 * Builds Characters and Collections from a loaded RunnerConfig, handing each Configure the tables
 * it takes, so several test classes share one setup.
 */
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;

namespace Game.Tests.Game
{
    /// <summary>
    /// The characters and collections as ConfigureCommand configures them from the shipped config.
    /// </summary>
    internal static class GameModels
    {
        public static Characters NewCharacters(RunnerConfig config)
        {
            var characters = new Characters();
            // Characters takes the characters, uniforms, uniform parts and categories tables, in
            // this order.
            characters.Configure(config.GetTable<CharactersConfigTable>(), config.GetTable<UniformsConfigTable>(),
                config.GetTable<UniformPartsConfigTable>(), config.GetTable<CategoriesConfigTable>());
            return characters;
        }

        public static Collections NewCollections(RunnerConfig config)
        {
            var collections = new Collections();
            collections.Configure(config.GetTable<CollectionsTable>(), config.GetTable<CollectionItemsTable>());
            return collections;
        }
    }
}
