/*
 * Shows an on-screen memory report and estimates leaks by measuring managed allocation after
 * forced garbage collections. Spawn creates the object, and Start runs two coroutines that share
 * totalLeaked. One adds each one-second change in post-collection allocation to totalLeaked, and
 * the other turns its ten-second growth into a per-second rate. Update refreshes the current
 * allocation every frame, and OnGUI draws all of these values over a dimmed screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Profiling;

public class MemoryChecker : MonoBehaviour
{
    long memBefore;
    long prevMem;
    long leak;
    TimeSpan leakSpan;
    long memory;
    long lowestMemoryPoint = 100000000000L;
    long minMem = 100000000000L;
    float lerpedAmount;
    double leakPerS;
    bool measured = false;

    long totalLeaked;
    int leakChecks;

    long maxMem;

    /// <summary>
    /// Creates a standalone object for the checker; Start on the added component then begins
    /// measuring.
    /// </summary>
    public static void Spawn()
    {
        var go = new GameObject("MEMORY CHECKER");
        go.AddComponent<MemoryChecker>();
    }

    void Start()
    {
        StartCoroutine(ForcedGCMeasuring());
        StartCoroutine(LeakSpeedMeasure());

        // Keeps the checker, both coroutines and the running totals alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    IEnumerator LeakSpeedMeasure()
    {
        float interval = 10f;
        var WFSR = new WaitForSecondsRealtime(interval);
        while (true)
        {
            var prev = totalLeaked;
            yield return WFSR;
            // The leak rate is the growth of totalLeaked over one window divided by the window
            // length. A rise of 20480 bytes in 10 s gives leakPerS 2048, shown as 2.00 kB/s, and a
            // drop gives a negative rate that OnGUI treats as no leak.
            var diff = totalLeaked - prev;

            leakPerS = (diff) / interval;
        }
    }

    bool rising;
    bool prevRising;
    long prevd;
    long fPrevLevelAfter;

    // NOT SO RELIABLE. VERY INTENSIVE WHEN IN USE.
    IEnumerator ForcedGCMeasuring()
    {
        float interval = 1f;
        var WFSR = new WaitForSecondsRealtime(interval);

        while (true)
        {
            //Pause for n seconds
            yield return WFSR;

            //Collect to get stable measures.
            GC.Collect();

            var now = Profiler.GetTotalAllocatedMemory();

            // fPrevLevelAfter starts at 0, so the first sample only sets the baseline. Each later
            // sample adds its difference, which may be negative, to totalLeaked and counts as one
            // check.
            if (fPrevLevelAfter > 0)
            {
                var diff = (long)now - (long)fPrevLevelAfter;
                measured = true;
                totalLeaked += diff;
                leakChecks++;
            }

            fPrevLevelAfter = (long)now;
        }
    }

    IEnumerator MemoryLogging()
    {
        string memorystateTxt = "memorystate.txt";
        FileStream file = File.Create(memorystateTxt);
        file.Close();
        while (true)
        {
            yield return CoroutineUtils.Realtime.WaitFor1000Ms;
            File.AppendAllText(memorystateTxt, (Profiler.GetTotalAllocatedMemory() / (1024d * 1024)).ToString("0.00") + "\r\n");
        }
    }

    void Update()
    {
        memory = Profiler.GetTotalAllocatedMemory();
    }

    void DrawString(int x, int y, string str)
    {
        // Draws the text in black offset one unit down-right and one unit up-left, then once in
        // the caller's colour on top, so it stays readable over any background.
        Color prevCol = GUI.color;
        GUI.color = Color.black;
        GUI.Label(new Rect(x + 1, y + 1, Screen.width, Screen.height), str);
        GUI.Label(new Rect(x - 1, y - 1, Screen.width, Screen.height), str);
        GUI.color = prevCol;
        GUI.Label(new Rect(x, y, Screen.width, Screen.height), str);
    }

    void OnGUI()
    {
        // Tinting the white texture translucent black dims everything behind the report.
        GUI.color = new Color(0, 0, 0, 0.4f);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);


        // Doubles all following GUI coordinates, so a label at (3, 20) lands at (6, 40) in screen
        // pixels.
        GUI.matrix = Matrix4x4.Scale(Vector3.one * 2);
        GUI.color = Color.white;

        DrawString(3, 3, "===== MEMORY CHECK ====");
        DrawString(3, 20, "Allocated: " + (memory / 1024d).ToString("0.00") + " kB");
        if (leakPerS > 0)
        {
            GUI.color = Color.red;
            DrawString(3, 40, "LEAKS: " + ((float)leakPerS / 1024d).ToString("0.00") + " kB/s");
        }
        else
        {
            GUI.color = measured ? Color.green : Color.yellow;
            DrawString(3, 40, "LEAKS: Not detected - O.K " + (measured ? "" : "Checking / In Progress ..."));
        }

        GUI.color = Color.white;
        DrawString(3, 60, "TOTAL LEAKAGE: " + (totalLeaked / 1024d).ToString("0.00") + " kB");
        DrawString(3, 80, "Checked: " + leakChecks + " times");
    }
}
