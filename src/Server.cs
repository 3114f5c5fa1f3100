/*
 * Subclass of ZalviToServer that exposes its Awake-time instance through the static inst.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class Server : ZalviToServer
{
    public static Server inst;
    public long time;
    bool isUpdatingTime;

    void Awake()
    {
        inst = this;
    }

}
