/*
 * Contract for types that render themselves as a JSON string.
 */
namespace RalneVan.Impl {
    public interface IJsonable {
        string ToJSON();
    }
}
