/*
 * Plays random Animator states on a countdown timer. OnEnable picks the start mode, Update counts
 * currentTime down by frame time and switches state at zero, and ChangeAnimation plays a state and
 * resets the timer. In live event mode, one random state plays on enable and the timer never runs.
 */
using UnityEngine;

public class RandomAnimInAnimator : MonoBehaviour
{
    public string forcedStartAnimation = "";
    public float minTime = 3.0f;
    public float maxTime = 10.0f;
    public bool randomAnimOnStart = true;
    public float startAnimTime;
    public string[] randomAnimList;

    public bool liveEventScene;

    Animator _animator;
    private float currentTime;

    void OnEnable()
    {
        if (_animator == null)
            _animator = GetComponent<Animator>();

        if (liveEventScene)
        {
            ChangeAnimation();
            return;
        }

        if(randomAnimOnStart)
        {
            // Overwritten by ChangeAnimation(true). It sets the first wait to startAnimTime when
            // that is positive, otherwise to a random value between minTime and maxTime.
            currentTime = -1f;
            ChangeAnimation(true);
        }
        else
        {
            currentTime = Random.Range(minTime, maxTime);
        }
    }

    void Update()
    {
        if (liveEventScene)
            return;

        currentTime -= Time.deltaTime;
        if (currentTime <= 0.0f)
        {
            ChangeAnimation();
        }
    }

    void ChangeAnimation(bool isStartAnimation = false)
    {
        if(isStartAnimation)
        {
            if (forcedStartAnimation != "")
            {
                _animator.Play(forcedStartAnimation);
            }
            else
            {
                _animator.Play(randomAnimList[Random.Range(0, randomAnimList.Length)]);
            }

            if(startAnimTime > 0.0f)
                currentTime = startAnimTime;
            else
                currentTime = Random.Range(minTime, maxTime);
        }
        else
        {
            // With an empty list the state stays the same, but the timer is still reset.
            if (randomAnimList.Length > 0)
            {
                _animator.Play(randomAnimList[Random.Range(0, randomAnimList.Length)]);
            }

            currentTime = Random.Range(minTime, maxTime);
        }
    }
}
