using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class PlayerMovementAudioHandler : MonoBehaviour
{
    public AudioSourceAndClips FootstepsAudioSourceAndClips;        // Footsteps audio source
    private int _footstepAudioClipIndexToPlay = 0;                 // Footstep audio clip

    public AudioSourceAndClips FootstepsOnSnowAudioSourceAndClips;  // Footsteps on snow audio source
    private int _footstepOnSnowAudioClipIndexToPlay = 0;           // Footstep on snow audio clip
    

    /// <summary> Last footstep audio index memory </summary>
    private int _lastFootstepAudioClipIndex = -1;

    private int _lastFootstepOnSnowAudioClipIndex = -1;
    
    /// <summary> Animator play sounds </summary>
    private float lastFootsteptime = -1;
    /// <summary>
    /// Plays a footstep on the "FOOTSTEP" event, at most once every 0.1 s, so overlapping animation
    /// events do not double up.
    /// </summary>
    public void AnimationEvent( string param ) {
        if( param.Equals( "FOOTSTEP" ) && Time.time-lastFootsteptime >= 0.1f ) {
            // Snow footsteps play only when the remote flag is on and a live event session is
            // running.
            if( 
                    SWRVE.GetResourceAttribute<bool>("Features", "LiveEventSnowParticles", false) && 
                GameData.Instance.isLiveEventSession() ) {
            
                AudioSourceAndClips.PlaySound (FootstepsOnSnowAudioSourceAndClips, ref _footstepOnSnowAudioClipIndexToPlay, ref _lastFootstepOnSnowAudioClipIndex);
            
            } else {
                AudioSourceAndClips.PlaySound (FootstepsAudioSourceAndClips, ref _footstepAudioClipIndexToPlay, ref _lastFootstepAudioClipIndex);
            }
            lastFootsteptime = Time.time;
        }
    }
}
