namespace RalneVan.Push {

    /// <summary>
    /// Component for dealing with cross-platform push notifications.
    /// 
    /// Allows subscribing to push channels and take messages from them.
    /// 
    /// Support calling local notifications directly and via dating the GCM notification with special keyword.
    /// Notifications will be generated automatically. Have options for the customization of the notification's appearance.
    /// </summary>
    public interface IPushManager {

        /// <summary>
        /// Initialize push manager. After initialization can send "subscribe" request.
        /// </summary>
        /// <param name="senderId">
        /// Identifier of the Google Cloud Messaging project. Used for obtaining registration id during subscription.
        /// This option is only used for Android, iOS settings should be performed in Unity-iOS editor.
        /// </param>
        /// <param name="smallIcon">
        /// Small icon for Android statusbar. Remote gcmnotification will be displayed with the specified icon. 
        /// No effect for iOS.
        /// </param>
        /// <param name="sound">
        /// Name of sound resource to play with the notification.
        /// For android should be without extension.
        /// </param>
        ITask Init(
                string senderId,
                string smallIcon,
                string largeIcon,
                string title,
                string sound,
                IPushNotificationListener listener);

        /// <summary>
        /// Subscribes to channels. 
        /// On Android will first request registration id from the GCM server and then send it to backend.
        /// On iOS will send health request to server to check whether the app is live and send registration id to backend.
        /// 
        /// Channels can be a bit confusing because they can be obtained in two mutually exclusive ways:
        /// - If channel subscriptions are enabled in BRATETOR admin panel (true by default), *BRATETOR-registered channels*
        /// must always be requested from BRATETOR server.
        /// BRATETOR channels can be obtained via <see cref="IPushManager.Subscribe"/>(<see cref="BratetorPushChannels.ANDROID_CHANNEL"/>) or 
        /// <see cref="IPushManager.Subscribe"/>(<see cref="BratetorPushChannels.IOS_CHANNEL"/>), respectively. 
        /// Note that all channels become available only after the token is obtained (on iOS).
        /// - If channel subscriptions are disabled in BRATETOR admin panel, *device-registered channels* are extracted from one via the cross-platform
        /// commands <see cref="IPushManager.Subscribe"/>(<see cref="BratetorPushChannels.ALL"/>), <see cref="IPushManager.Subscribe"/>(<see cref="BratetorPushChannels.ADVERTISING_TARGETING_CHANNEL"/>).
        /// However, for user targeting purposes device-registered tags can still be used as before.
        /// </summary>
        ITask Subscribe(params string[] channels);
    }
}
