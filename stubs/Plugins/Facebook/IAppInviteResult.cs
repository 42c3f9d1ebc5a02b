// Stands in for the Facebook SDK for Unity's IAppInviteResult, the result type of FB.Mobile.AppInvite;
// the game reads only the IResult members.
namespace Facebook.Unity
{
    public interface IAppInviteResult : IResult
    {
    }
}
