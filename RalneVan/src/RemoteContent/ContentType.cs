/*
 * Remote content kinds: text, image and binary, with Unknown as the last value.
 */
namespace RalneVan.RemoteContent {
    public enum ContentType {
        Text,
        Image,
        Binary,
        Unknown
    }
}
