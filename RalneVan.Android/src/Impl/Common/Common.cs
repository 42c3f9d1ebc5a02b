// Imported by Login/LoginManagerAndroid.cs, which uses nothing from it: nothing in the tree can be
// attributed to this namespace, and an empty namespace of the core assembly is not seen from
// here, so it is declared empty in this assembly too.
namespace RalneVan.Impl.Common
{
}
