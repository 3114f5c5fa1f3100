/*
 * Alerts nearby enemies to a sound. It gathers objects within the given distance of this object's
 * own position and gives each one that has an AIController and a ListenAIAction a sound position
 * shifted at random by up to 2 units on x and z.
 */
using System.Collections.Generic;
using UnityEngine;

public class AISoundSource : MonoBehaviour
{
    public float soundDistance = 5f;

    /// <summary>
    /// Shared by all instances and passed to every area query.
    /// </summary>
    private static List<ObjectInfo> _enemiesInRangeList = new List<ObjectInfo>(20);

    public void GenerateAISoundSource(Vector3 soundSourcePosition, float soundSourceDistance)
    {
        // A zero or negative distance alerts no one.
        if (soundSourceDistance <= 0f)
            return;

        LevelInfo.Instance.getObjectsInArea(transform.position, soundSourceDistance, _enemiesInRangeList);

        for (int i = 0; i < _enemiesInRangeList.Count; ++i)
        {
            if (_enemiesInRangeList[i].aiController)
            {
                ListenAIAction listenAction = _enemiesInRangeList[i].obj.GetComponent<ListenAIAction>();

                if (listenAction)
                {
                    Vector3 randomSoundSourceOffset = new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f));

                    listenAction.SetSoundSourcePosition(soundSourcePosition + randomSoundSourceOffset);
                }
            }
        }
    }

    public void GenerateAISoundSource(Vector3 soundSourcePosition)
    {
        GenerateAISoundSource(soundSourcePosition, soundDistance);
    }
}
