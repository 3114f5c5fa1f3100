/*
 * Cycles an Animation component through idle, run and attack clips. State 0 waits 5 seconds and
 * then plays the run clip. State 1 waits 3 seconds and then plays the attack clip. State 2 waits
 * until playback stops, then plays the idle clip and starts over.
 */
using UnityEngine;

public class AnimationRotator : MonoBehaviour
{
    private Animation _animation;
    private AttackHandler _attackHandler;
    private AIHandler _aiHandler;
    private float _stamp;
    private int _animState = 0;

    void Start()
    {
        _animation = GetComponent<Animation>();
        _attackHandler = GetComponent<AttackHandler>();
        _aiHandler = GetComponent<AIHandler>();
        // Starts with the Animation's default clip, which the cycle treats as the first idle
        // phase.
        _animation.Play(_animation.clip.name);
        _stamp = Time.time;
        _animState = 0;
    }

    void Update()
    {
        switch (_animState)
        {
            // Each state measures its wait from _stamp, which is reset whenever a new clip starts.
            case 0:
            {
                if (_aiHandler.run == null)
                {
                    _animState = 1;
                }

                if (Time.time-_stamp > 5f)
                {
                    _stamp = Time.time;
                    _animation.Play(_aiHandler.run.name);
                    _animState = 1;
                }

                break;
            }
            case 1:
            {
                if (_attackHandler.attackAnimation == null)
                {
                    _animState = 2;
                }

                if (Time.time - _stamp > 3f)
                {
                    _stamp = Time.time;
                    _animation.Play(_attackHandler.attackAnimation.name);
                    _animState = 2;
                }

                break;
            }
            case 2:
            {
                if (_aiHandler.idle == null)
                {
                    _animState = 0;
                }
                
                // Waits for the attack clip to finish rather than for a fixed time, so this phase
                // lasts as long as the clip.
                if (!_animation.isPlaying)
                {
                    _stamp = Time.time;
                    _animation.Play(_aiHandler.idle.name);
                    _animState = 0;
                }

                break;
            }
        }
    }
}
