/*
 * On start, shows the app version and the revision from SVNRevision in the form "version
 * r.revision", for example "1.2 r.345".
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionUIHandler : MonoBehaviour
{
    void Start()
    {
        GetComponent<Text>().text = string.Format("{0} r.{1}", Application.version, SVNRevision.GetRevision());
    }
}
