/*
 * Kinds of avatar source passed to the backend when creating download tasks.
 */
namespace RalneVan.Impl.Users {
	enum UserAvatarSourceType {
		Cache,
		Web,
		Gamecenter,
		Unknown,
	}
}
