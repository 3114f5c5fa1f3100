/*
 * Singleton that keeps a list of pending local notifications, saves it to PlayerPrefs as
 * Base64-encoded DataContract XML, and hands it to the Android notification plugin.
 * ScheduleLocalNotification drops requests that are not allowed or that land at night, then
 * cancels any entry with the same id. CreateAndroidNotification then adds the entry, saves,
 * cancels everything in the plugin and resends every future entry. A coroutine runs every 10
 * seconds, drops entries about to fire, and resyncs when any were dropped.
 * ScheduleAndroidNotifications works only after CancelAndroidNotifications clears its flag, so a
 * schedule must follow a cancel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Cryptography;

using Assets.SimpleAndroidNotifications;

using UnityEngine;
using UnityEngine.SceneManagement;

//Class for working with local notifications
public class PushNotificationsManager : MonoBehaviour
{
#region Static fields, properties, constants
    private static PushNotificationsManager instance;
#endregion Static fields, properties, constants

#region Instance fields and properties
    /// <summary>
    /// Persisted entry. ScheduledTime is an absolute timestamp in seconds from
    /// Utils.getSystemTimestamp, and scheduling derives the channel from Id.
    /// </summary>
    [Serializable]
    struct AndroidPushNotification
    {
        public LocalPushNotificationIds Id;
        public long                     ScheduledTime;
        public string                   Title;
        public string                   Message;
        public string                   ChannelName;
    }

    /// <summary>
    /// Seconds between cleanup passes. It is also the removal margin, and new entries need a delay
    /// above this plus 10 seconds.
    /// </summary>
    private int    NotificationsCheckInterval = 10;

    private string AndroidNotificationsKey        = "ZBCANDROIDNOTS";
    private string AndroidNofiticationsGroupName  = "Zombie Blast Crew";
    private string AndroidNofiticationsChannelId  = "Zombie Blast Crew";

    private bool   ApplicationHasFocus            = true;
    /// <summary>
    /// Starts true, so ScheduleAndroidNotifications does nothing until a cancel has reset it.
    /// </summary>
    private bool   AndroidNotificationsScheduled = true;

    private List<AndroidPushNotification> AndroidNotifications           = new List<AndroidPushNotification>();

#region Local Push Notifications
    //Singleton
    public static PushNotificationsManager Instance
    {
        get
        {
            // Returns null once the instance has been destroyed, because the Unity bool test fails
            // then.
            if( instance )
                return instance.GetComponent<PushNotificationsManager>();
            else
                return null;
        }
    }
#endregion Local Push Notifications
#endregion Instance fields and properties

#region Instance methods
    private void Awake()
    {
        // A second copy destroys itself, so the first instance survives scene loads alone.
        if( instance != null && instance != this )
        {
            Destroy( this.gameObject );
            return;
        }
        else
        {
            instance = this;
            DontDestroyOnLoad( this.gameObject );
        }
    }

    // Use this for initialization
    void Start()
    {
        // Each launch turns notifications on and loads the saved list. The loaded entries reach
        // the plugin only on the next cancel-and-schedule.
        GameData.Instance.allowedNotifications = true;
        LoadAndroidNotificationsFromPrefs();
        StartCoroutine( ClearIncomingNotifications() );

        HashSet<string> cats = new HashSet<string>();
        cats.Add( "custom_event" );
    } //End of Start()

    private void TestNot()
    {
        ScheduleLocalNotification( LocalPushNotificationIds.NOTIFY_TEST, TimeSpan.FromSeconds( 30 ), "Zombie Blast Crew", "Test 1 after 30 seconds" );
        ScheduleLocalNotification( LocalPushNotificationIds.NOTIFY_BASE_ATTACK, TimeSpan.FromSeconds( 50 ), "Zombie Blast Crew", "Test 2 after 50 seconds" );
        ScheduleLocalNotification( LocalPushNotificationIds.NOTIFY_BASE_UPGRADECOMPLETE, TimeSpan.FromSeconds( 70 ), "Zombie Blast Crew", "Test 3 after 70 seconds" );
        ScheduleLocalNotification( LocalPushNotificationIds.NOTIFY_CHEST, TimeSpan.FromSeconds( 90 ), "Zombie Blast Crew", "Test 4 after 90 seconds" );
        ScheduleLocalNotification( LocalPushNotificationIds.NOTIFY_EVENTS, TimeSpan.FromSeconds( 110 ), "Zombie Blast Crew", "Test 5 after 110 seconds" );
    }

    /// <summary>
    /// Localized display name of the Android channel: chest notifications use the rewards channel,
    /// both event ids use the events channel, and everything else uses common.
    /// </summary>
    string GetChannelName( LocalPushNotificationIds NotificationId )
    {
        var channelName = "";
        switch( NotificationId )
        {
            case LocalPushNotificationIds.NOTIFY_CHEST:
                channelName = Localizer.text( "NOTIF_CHANNEL_REWARDS" );
                break;
            case LocalPushNotificationIds.NOTIFY_EVENTS:
                channelName = Localizer.text( "NOTIF_CHANNEL_EVENTS" );
                break;
            case LocalPushNotificationIds.NOTIFY_EVENTS_END:
                channelName = Localizer.text( "NOTIF_CHANNEL_EVENTS" );
                break;
            default:
                channelName = Localizer.text( "NOTIF_CHANNEL_COMMON" );
                break;
        }

        return channelName;
    }

    /// <summary>
    /// Channel id is a fixed prefix plus one suffix per category, mirroring GetChannelName's
    /// grouping.
    /// </summary>
    string GetChannelId( LocalPushNotificationIds NotificationId )
    {
        var channelId = "com.fennoren.modernpioneer.";
        switch( NotificationId )
        {
            case LocalPushNotificationIds.NOTIFY_CHEST:
                channelId += "rewards";
                break;
            case LocalPushNotificationIds.NOTIFY_EVENTS:
                channelId += "events";
                break;
            case LocalPushNotificationIds.NOTIFY_EVENTS_END:
                channelId += "eventsend";
                break;
            default:
                channelId += "common";
                break;
        }

        return channelId;
    }

    IEnumerator ClearIncomingNotifications()
    {
        // One realtime wait object is reused; it is not affected by Time.timeScale.
        var WFSR = new WaitForSecondsRealtime( NotificationsCheckInterval );
        while( true )
        {
            yield return WFSR;
            var curTime = Utils.getSystemTimestamp();
            bool notifChanged = false; 
            for( int i = AndroidNotifications.Count - 1; i >= 0; i-- )
            {
                // Entries due before the next pass are dropped. With now = 1000, an entry at 1008
                // is removed and one at 1012 is kept.
                if( AndroidNotifications[i].ScheduledTime < curTime + NotificationsCheckInterval )
                {
                    notifChanged = true;
                    AndroidNotifications.RemoveAt( i );
                }
            }

            // The plugin is resynced and the list saved only when something was removed.
            if( notifChanged )
            {
                CancelAndroidNotifications();
                ScheduleAndroidNotifications();
                SaveAndroidNotificationsToPrefs();
            }
        }
    }

    public void OnApplicationQuit()
    {
        SaveAndroidNotificationsToPrefs();
    } //End of OnApplicationQuit(void)

    void SaveAndroidNotificationsToPrefs()
    {
        // The whole list is serialized and stored as one Base64 string; PlayerPrefs.Save writes it
        // to disk immediately.
        MemoryStream s = new MemoryStream();
        DataContractSerializer bf = new DataContractSerializer( typeof( List<AndroidPushNotification> ) );
        bf.WriteObject( s, AndroidNotifications );
        PlayerPrefs.SetString( AndroidNotificationsKey, Convert.ToBase64String( s.ToArray() ) );
        PlayerPrefs.Save();
        s.Close();
    }

    void LoadAndroidNotificationsFromPrefs()
    {
        // A missing or empty key leaves the current list untouched.
        if( !string.IsNullOrEmpty( PlayerPrefs.GetString( AndroidNotificationsKey ) ) )
        {
            byte[] data = Convert.FromBase64String( PlayerPrefs.GetString( AndroidNotificationsKey ) );
            // The list is reset before parsing, so data that fails to deserialize leaves it empty
            // rather than partly filled.
            AndroidNotifications = new List<AndroidPushNotification>();

            if( data.Length > 0 )
            {
                MemoryStream s = new MemoryStream();
                s.Write( data, 0, data.Length );
                s.Seek( 0, SeekOrigin.Begin );

                DataContractSerializer bf = new DataContractSerializer( typeof( List<AndroidPushNotification> ) );

                try
                {
                    AndroidNotifications = ( List<AndroidPushNotification> )bf.ReadObject( s );
                }
                catch( Exception )
                {

                } 
                s.Close();
            }
        }
    } //End of LoadAndroidNotificationsFromPrefs()

    void CancelAndroidNotifications()
    {
        // Clears every notification the plugin has scheduled and marks the list as not yet sent.
        NotificationManager.CancelAll();
        AndroidNotificationsScheduled = false;
    }

    void ScheduleAndroidNotifications()
    {
        // Runs only after a cancel and only when there are entries.
        if( !AndroidNotificationsScheduled && AndroidNotifications.Count > 0 )
        {
            var curTime = Utils.getSystemTimestamp();
            bool notifChanged = false;
            for( int i = AndroidNotifications.Count - 1; i >= 0; i-- )
            {
                // Future entries are sent with their remaining seconds as delay. Past-due ones are
                // removed, and the list is saved if any were.
                if( AndroidNotifications[i].ScheduledTime > curTime )
                {
                    long delay = AndroidNotifications[i].ScheduledTime - curTime;
                    // The plugin id comes from the enum value, so scheduling the same Id again
                    // replaces the previous one.
                    NotificationManager.SendCustom(
                        new NotificationParams {
                            Id                = ( int )AndroidNotifications[i].Id,
                            Delay             = TimeSpan.FromSeconds( delay ),
                            Title             = AndroidNotifications[i].Title,
                            Message           = AndroidNotifications[i].Message,
                            Ticker            = AndroidNotifications[i].Message,
                            Sound             = true,
                            Vibrate           = true,
                            Light             = true,
                            SmallIcon         = NotificationIcon.SpacePioneer,
                            SmallIconColor    = ListConfig<ColorSpecs,ColorIds>.getSpecs( ColorIds.COLOR_GALACTIC ).color,
                            LargeIcon         = "app_icon",
                            GroupName         = AndroidNofiticationsGroupName,
                            GroupSummary      = Localizer.text( "NOTIF_GROUP_SUMMARY" ),
                            Multiline         = true,
                            ChannelId         = GetChannelId( AndroidNotifications[i].Id ),
                            ChannelName       = GetChannelName( AndroidNotifications[i].Id ),
                            CustomSound       = "notify"
                        }
                    );
                } else
                {
                    AndroidNotifications.RemoveAt( i );
                    notifChanged = true;
                }
            }

            if( notifChanged )
                SaveAndroidNotificationsToPrefs();

            AndroidNotificationsScheduled = true;
        }
    }

    void RemoveAndroidNotification( LocalPushNotificationIds Id )
    {
        // Removes every entry with this Id, then resyncs the plugin; the list is not saved here.
        for( int i = AndroidNotifications.Count - 1; i >= 0; i-- )
        {
            if( AndroidNotifications[i].Id == Id )
                AndroidNotifications.RemoveAt( i );
        }

        CancelAndroidNotifications();
        ScheduleAndroidNotifications();
    }

    void CreateAndroidNotification( LocalPushNotificationIds Id, TimeSpan delay, string title, string message, string channel = "")
    {
        // An existing entry with this Id is updated in place. When reached from
        // ScheduleLocalNotification, that Id was just removed, so only the add branch can apply.
        var targetIndex = -1;
        var curTime = Utils.getSystemTimestamp();
        for( var i = 0; i < AndroidNotifications.Count; i++ )
        {
            if( AndroidNotifications[i].Id == Id )
            {
                var notif = AndroidNotifications[i];
                notif.ScheduledTime = curTime + ( long ) delay.TotalSeconds;
                notif.Title = title;
                notif.Message = message;

                if( !string.IsNullOrEmpty( channel ) )
                    notif.ChannelName = channel;

                AndroidNotifications[i] = notif;
                targetIndex = i;
                break;
            }
        }

        // New entries need a delay over 20 seconds; a 15-second request with no existing entry
        // adds nothing, though the save and resync still run.
        if ( targetIndex == -1 && (long)delay.TotalSeconds > ( NotificationsCheckInterval + 10 ) )
        {
            var newNot = new AndroidPushNotification();
            newNot.Id            = Id;
            newNot.ScheduledTime = curTime + ( long ) delay.TotalSeconds;
            newNot.Title         = title;
            newNot.Message       = message;
            AndroidNotifications.Add( newNot );
        }

        SaveAndroidNotificationsToPrefs();

        CancelAndroidNotifications();
        ScheduleAndroidNotifications();
    }

    public void ScheduleLocalNotification( LocalPushNotificationIds Id, TimeSpan delay, string title, string message )
    {
        // The night test uses the device's local time at the moment the notification would fire.
        DateTime dt = DateTime.Now + delay;

        int dtNightStart = 23;
        int dtNightEnd = 8;
        int dtH = dt.Hour;

        bool isNight = false;
        // Hours 23:00 through 07:59 count as night. For example, a 2-hour delay requested at 22:30
        // lands at 00:30 and is dropped, and an earlier entry with that Id is then not cancelled
        // either.
        if( dtH >= dtNightStart || dtH < dtNightEnd )
        {
            isNight = true;
        }

        if( GameData.Instance.allowedNotifications == true && !isNight )
        {
            CancelNotification( Id );

            CreateAndroidNotification( Id, delay, title, message );
        }
    }

    public void Register()
    {
        HashSet<string> cats = new HashSet<string>();
        cats.Add( "custom_event" );
    } //End of Register(void)

    public void CancelNotification( LocalPushNotificationIds Id )
    {
        RemoveAndroidNotification( Id );
    } //End of CancelNotification(LocalPushNotificationIds)

    public void CancelAllNotifications()
    {
        // Empties the list and the plugin's notifications; the empty list is only written at the
        // next save.
        AndroidNotifications = new List<AndroidPushNotification>();
        CancelAndroidNotifications();
    }
#endregion Instance methods
}
