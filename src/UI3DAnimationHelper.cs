/*
 * Walks ObjectToMove at speed toward each point of targetList in turn, facing the point it walks
 * to. At the last point it waits IdleTime seconds with the idle animation, then walks back to the
 * first point, waits again, and repeats. The pos index and the moveBack flag hold the route state,
 * and Idle pauses movement while the IdleFor coroutine runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI3DAnimationHelper : MonoBehaviour
{
    public GameObject ObjectToMove;
    Transform target;
    public float speed;
    public List<GameObject> targetList;
    /// <summary>
    /// Starts at 1, so the first walk heads to the second point. targetList needs at least two
    /// entries.
    /// </summary>
    private int pos = 1;
    private bool moveBack;
    private bool Idle;
    public float IdleTime = 2;
    public string IdleAnim;
    public string walkAnim;


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Update does nothing while the coroutine holds Idle true.
        if (Idle == false)
        {
        target = targetList[pos].transform;
            float step = speed* Time.deltaTime;
            ObjectToMove.transform.position = Vector3.MoveTowards(ObjectToMove.transform.position, target.position, step);
            ObjectToMove.transform.LookAt(target.position);

            // MoveTowards lands exactly on the target, so this equality is met on arrival.
            if (ObjectToMove.transform.position == target.position)
            {
                if(moveBack == false)
                {
                    pos++;
                }
                // Going past the last index turns the route around and starts an idle. The
                // decrement below brings pos back to the last index, which the object is already
                // at, so the next step after the idle moves on to the one before it.
                if (pos == targetList.Count)
                {
                    pos = targetList.Count;
                    moveBack = true;
                    Idle = true;
                    StartCoroutine(IdleFor(IdleTime,false));

                }
                if (moveBack == true)
                {
                    pos--;
                }
                // Going below 0 turns the route forward again with an idle at the first point.
                if (pos < 0)
                {
                    pos = 0;
                    moveBack = false;
                    Idle = true;
                    StartCoroutine(IdleFor(IdleTime, false));
                }
                    
            }
            

        }

    }

    /// <summary>
    /// Plays the idle animation, waits in scaled time, sets Idle to the value passed in (false at
    /// every call here) and starts the walk animation again.
    /// </summary>
    IEnumerator IdleFor(float waitTime,bool move)
    {
        ObjectToMove.GetComponent<Animation>().Play(IdleAnim);
        yield return new WaitForSeconds(waitTime);
        Idle = move;
        ObjectToMove.GetComponent<Animation>().Play(walkAnim);
    }
}
