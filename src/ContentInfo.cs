/*
 * Tags a GameObject with a LocalizedFromId string. AddOrGet returns the component already on the
 * object or adds one, so repeated calls reuse a single component.
 */
using UnityEngine;

public class ContentInfo: MonoBehaviour
{
    public  string                                  LocalizedFromId;



    public static ContentInfo AddOrGet(GameObject obj)
    {
        var ret = obj.GetComponent<ContentInfo>();
        if (ret == null)
        {
            ret = obj.AddComponent<ContentInfo>();
        }
        return ret;
    }
}
