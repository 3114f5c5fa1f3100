/*
 * Schedules local push notifications once, when the component starts. Five reminders are tied to
 * days away, and each fires at a configured hour of the local day. One reward reminder fires after
 * a configured number of minutes. Start reads the hour and the minutes from remote resource
 * attributes, with fallback defaults, and each call hands a notification id, a delay and a text to
 * the push manager.
 */
using System;
using UnityEngine;

public class AbsenceNotificationsScheduler : MonoBehaviour
{
    void Start()
    {
        // Falls back to 18 when the attribute is missing. The value must be 0–23, or the DateTime
        // constructor in ScheduleAbsenceNotification throws.
        int notificationHour = SWRVE.GetResourceAttribute<int>("Notifications", "AbsenceNotificationHour", 18);
        
        ScheduleAbsenceNotification(LocalPushNotificationIds.NOTIFY_ONEDAY_ABSENCE, 1, Localizer.Instance.getLocalizedText("NOTIFICATION_DAY_1"), notificationHour);            
        ScheduleAbsenceNotification(LocalPushNotificationIds.NOTIFY_THREEDAYS_ABSENCE, 3, Localizer.Instance.getLocalizedText("NOTIFICATION_DAY_3"), notificationHour);            
        ScheduleAbsenceNotification(LocalPushNotificationIds.NOTIFY_FIVEDAYS_ABSENCE, 5, Localizer.Instance.getLocalizedText("NOTIFICATION_DAY_5"), notificationHour);            

        ScheduleAbsenceNotification(LocalPushNotificationIds.NOTIFY_TWODAYS_EVENTSABSENCE, 2, Localizer.Instance.getLocalizedText("NOTIFICATION_EVENTS_1"), notificationHour);            
        ScheduleAbsenceNotification(LocalPushNotificationIds.NOTIFY_THREEDAYS_EVENTSABSENCE, 3, Localizer.Instance.getLocalizedText("NOTIFICATION_EVENTS_2"), notificationHour);            
        
        // 4320 minutes is 72 hours. Unlike the reminders above, this delay is not snapped to a
        // fixed hour of the day.
        int minutesRequired = SWRVE.GetResourceAttribute<int>("LongAbsenceReward", "TimeRequired", 4320 /* 3 days*/);
        DateTime timeCalc = DateTime.Now + TimeSpan.FromMinutes(minutesRequired);
        PushNotificationsManager.Instance.ScheduleLocalNotification(LocalPushNotificationIds.NOTIFY_LONG_ABSENCE, timeCalc - DateTime.Now, "Zombie Blast Crew", "DON'T LET THEM TAKE CONTROL OVER THE CITY, TAP AND CLAIM YOUR REWARDS!");
    }
    
    public static void ScheduleAbsenceNotification(LocalPushNotificationIds pushNotificationId, int daysFromNow, string notificationText, int absenceNotificationHour)
    {
        // Adds whole days, then keeps only the date and replaces the time with the given hour.
        // Example: a call at 10:30 with daysFromNow 1 and hour 18 gives the next day at 18:00, so
        // the delay passed on is 31.5 hours.
        DateTime notificationTime = DateTime.Now.AddDays(daysFromNow);
        notificationTime = new DateTime(notificationTime.Year, notificationTime.Month, notificationTime.Day, absenceNotificationHour, 0, 0, 0, DateTimeKind.Local);
        PushNotificationsManager.Instance.ScheduleLocalNotification(pushNotificationId, notificationTime - DateTime.Now, "Zombie Blast Crew", notificationText);
    }
}
