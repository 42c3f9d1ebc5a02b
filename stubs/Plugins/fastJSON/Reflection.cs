// Stands in for fastJSON's Reflection class: only its GenericGetter delegate, the type of the in-tree
// fastJSON.Getters.Getter field.
namespace fastJSON
{
    public sealed class Reflection
    {
        public delegate object GenericGetter(object obj);
    }
}
