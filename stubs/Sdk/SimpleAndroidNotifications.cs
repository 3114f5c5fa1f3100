// Stand-in for Assets.SimpleAndroidNotifications: SendCustom records the notification in Scheduled, CancelAll clears it; nothing is shown. (NotificationIcon is declared in src, so SmallIcon is held as Enum.)
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public bool Sound;
        public bool Vibrate;
        public bool Light;
        public Enum SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
        public string GroupName;
        public string GroupSummary;
        public bool Multiline;
        public string ChannelId;
        public string ChannelName;
        public string CustomSound;
    }

    public static class NotificationManager
    {
        public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();

        public static int SendCustom(NotificationParams notificationParams)
        {
            Scheduled.Add(notificationParams);
            return notificationParams.Id;
        }

        public static void CancelAll() => Scheduled.Clear();
    }
}
