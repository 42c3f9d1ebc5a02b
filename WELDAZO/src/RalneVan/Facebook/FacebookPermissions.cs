/*
 * Holds Facebook Login permission names as static readonly strings, grouped by kind, so callers
 * can use fields instead of typing the literals. FacebookLogin reads Email and UserFriends to make
 * sure those two are always requested. Because the fields are static readonly rather than const,
 * other code reads the values when it runs instead of having them copied in when it is compiled.
 */
using System.Net.Security;
using UnityEngine;


namespace RalneVan.Facebook
{
    public class FacebookPermissions
    {
        /// <summary>
        /// Requested on every login by FacebookLogin.ConvertPermissions, even if the caller leaves
        /// it out.
        /// </summary>
        public static readonly string Email = "email";

        /// <summary>
        /// Basic profile and friend list. UserFriends is also added automatically on login.
        /// </summary>
        public static readonly string PublicProfile = "public_profile";
        public static readonly string UserFriends = "user_friends";

        /// <summary>
        /// Permissions for reading a user's own data. The user_actions.* entries use a dot between
        /// the group and the sub-kind instead of an underscore.
        /// </summary>
        public static readonly string UserAboutMe = "user_about_me";
        public static readonly string UserActionsBooks = "user_actions.books";
        public static readonly string UserActionsFitness = "user_actions.fitness";
        public static readonly string UserActionsMusic = "user_actions.music";
        public static readonly string UserActionsNews = "user_actions.news";
        public static readonly string UserActionsVideo = "user_actions.video";
        public static readonly string UserActivities = "user_activities";
        public static readonly string UserBirthday = "user_birthday";
        public static readonly string UserEducationHistory = "user_education_history";
        public static readonly string UserEvents = "user_events";
        public static readonly string UserGamesActivity = "user_games_activity";
        public static readonly string UserGroups = "user_groups";
        public static readonly string UserHometown = "user_hometown";
        public static readonly string UserInterests = "user_interests";
        public static readonly string UserLikes = "user_likes";
        public static readonly string UserLocation = "user_location";
        public static readonly string UserPhotos = "user_photos";
        public static readonly string UserRelationships = "user_relationships";
        public static readonly string UserRelationshipDetails = "user_relationship_details";
        public static readonly string UserReligionPolitics = "user_religion_politics";
        public static readonly string UserStatus = "user_status";
        public static readonly string UserTaggedPlaces = "user_tagged_places";
        public static readonly string UserVideos = "user_videos";
        public static readonly string UserWebsite = "user_website";
        public static readonly string UserWorkHistory = "user_work_history";

        /// <summary>
        /// Read access to friend lists, insights, mailboxes and the stream.
        /// </summary>
        public static readonly string ReadFriendlists = "read_friendlists";
        public static readonly string ReadInsights = "read_insights";
        public static readonly string ReadMailbox = "read_mailbox";
        public static readonly string ReadPageMailboxes = "read_page_mailboxes";
        public static readonly string ReadStream = "read_stream";

        /// <summary>
        /// Management, publishing and event-reply permissions. ManageNotification holds the plural
        /// string "manage_notifications".
        /// </summary>
        public static readonly string ManageNotification = "manage_notifications";
        public static readonly string ManagePages = "manage_pages";
        public static readonly string PublishActions = "publish_actions";
        public static readonly string RsvpEvent = "rsvp_event";
    }
}
