// Imported by Impl/JsonUtils.cs and Impl/Platform.cs, which use nothing from it: nothing in the
// tree can be attributed to this namespace, so it is declared empty for their using directives.
namespace RalneVan.Impl.Common
{
}
