// Stand-in for the ad network's SDK: an ad unit asked for is loaded while the device is online (Application.internetReachability) and lost while it is offline; a shown ad is blank and plays to its end at once.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdNetwork
{
    static Loader loader;

    // Loads the unit's ads from now on: onLoaded(true) when an ad is loaded (at once while online), onLoaded(false) when the network goes.
    public static void Load(string adUnitId, Action<bool> onLoaded)
    {
        if (loader == null)
        {
            loader = new GameObject("AdNetwork").AddComponent<Loader>();
            UnityEngine.Object.DontDestroyOnLoad(loader.gameObject);
        }
        loader.requests.Add(onLoaded);
        if (loader.online) onLoaded(true);
    }

    // Plays a blank ad of the unit to its end; the network has the next one loaded.
    public static void Show(string adUnitId, Action onFinished)
    {
        Debug.Log("AdNetwork: a blank ad of " + adUnitId + " played to its end");
        onFinished();
    }

    // The SDK's hidden object: each frame it tells the units asked for when the device comes online or goes offline.
    sealed class Loader : MonoBehaviour
    {
        internal readonly List<Action<bool>> requests = new List<Action<bool>>();
        internal bool online = Online();

        static bool Online() => Application.internetReachability != NetworkReachability.NotReachable;

        void Update()
        {
            if (online == Online()) return;
            online = !online;
            foreach (Action<bool> onLoaded in requests.ToArray()) onLoaded(online);
        }
    }
}
