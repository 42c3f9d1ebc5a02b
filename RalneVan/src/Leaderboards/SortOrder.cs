/*
 * Ascending or descending order, with Ascending as value 0.
 */
namespace RalneVan.Leaderboards {
    public enum SortOrder {
        Ascending,
        Descending
    }
}
