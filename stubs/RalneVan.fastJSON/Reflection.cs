// Stand-in for fastJSON's Reflection class, the copy the SDK keeps under the namespace
// RalneVan.fastJSON: only the getter delegate type that fastJSON/Getters.cs holds.
namespace RalneVan.fastJSON
{
    internal sealed class Reflection
    {
        /// <summary>
        /// Reads one member of the given object.
        /// </summary>
        public delegate object GenericGetter(object obj);
    }
}
