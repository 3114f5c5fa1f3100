/*
 * Times a synchronous download of a fixed file and records a speed figure tagged with the hour of
 * now. Only the 20 most recent figures are kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;

public static class NetworkSpeedTest
{
    static List<KeyValuePair<int,double>> internetSpeed = new List<KeyValuePair<int,double>>();

    public static void MeasureNetworkSpeed(DateTime now)
    {
        var testFile = new WebClient();
        Uri uri = new Uri("http://dl.google.com/googletalk/googletalk-setup.exe");
        double startTime = Environment.TickCount;
        testFile.DownloadFile(uri, Application.persistentDataPath + @"\" + now.Ticks);

        var tt = Math.Floor(Environment.TickCount - startTime) / 1000d;
        // Elapsed milliseconds are floored and turned into seconds, so 2 s gives Math.Round(1024 /
        // 2) / 100 = 5.12.
        var internetSpeedValue = Math.Round(1024 / tt) / 100;
        internetSpeed.Add(new KeyValuePair<int, double>(now.Hour, internetSpeedValue));
        if (internetSpeed.Count > 20)
        {
            // Entries are appended, so the first one is the oldest.
            internetSpeed.Remove(internetSpeed.First());
        }
        testFile.Dispose();
        try
        {
            File.Delete(Application.persistentDataPath + @"\" + now.Ticks);
        }
        catch (Exception)
        {
            // ignored
        }
    }
}
