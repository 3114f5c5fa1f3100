/*
 * Fires a two-barrel turret one side at a time. SpawnLeftBullet and SpawnRightBullet each emit one
 * casing from the matching shell emitter and then try a shot. A shot uses either the turret's own
 * clip, starting a reload when it is empty, or the player ammo handler's magazine. Each shot plays
 * a random attack clip through the one-shot audio source. The inherited attack sound and delayed
 * attack are overridden to do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TurretShootingHandler : ShootingHandler {

    public AudioSource OneShotAudioSourceRef;
    public ParticleSystem[] ShellEmiters;
    private int lastAudioClipIndex = -1;


    protected override void playAttackSound(bool Attenuation = false, float AttenuationPercentage = 1f)
    {
    }

    public override IEnumerator delayedAttack()
    {
        yield break;
    }

    private void turretAttack() {
        if (!isPlayerAmmoSystemAvailable)
        {
            // A clip size of zero or less skips the ammo check, so the turret always fires. A
            // reload starts only if one isn't already running.
            if (_ammo <= 0 && _specs.clipSize > 0)
            {
                if (!_isReloading)
                {
                    startReload();
                }
            }
            else
            {
                setForwardTargetIfNull();
                PlayTurretShotSound();
                createBullet();
                if (!_isAttackStarted)
                {
                    attackStarted();
                }
            }
        }
        else
        {
            // With the player ammo system, an empty magazine means no shot and no reload.
            if (!AmmoHandler.IsMagEmpty)
            {
                setForwardTargetIfNull();
                PlayTurretShotSound();
                createBullet();
                if (!_isAttackStarted)
                {
                    attackStarted();
                }
            }
        }
    }

    private void PlayTurretShotSound()
    {
        if (OneShotAudioSourceRef != null)
        {
            PlayRandomAudioClip(OneShotAudioSourceRef, attackSound);
        }
    }

    public void SpawnLeftBullet()
    {
        SpawnShell(0);
        turretAttack();
    }

    public void SpawnRightBullet()
    {
        SpawnShell(1);
        turretAttack();
    }

    /// <summary>
    /// Index 0 is the left casing and 1 is the right; a missing emitter skips the casing but not
    /// the shot.
    /// </summary>
    private void SpawnShell(int index)
    {
        if (ShellEmiters.Length == 0)
        {
            return;
        }
        if (index < ShellEmiters.Length)
        {
            ShellEmiters[index].Emit(1);
        }
    }

    /// <summary>
    /// A value of -1 means "randomise": volume is picked between 0.7 and 1, and pitch is the spec's
    /// pitch times a random shift from its range.
    /// </summary>
    private void PlayRandomAudioClip(AudioSource audioSource, SoundIds id, float volume = -1, float pitch = -1)
    {
        var soundSpects = ListConfig<SoundSpecs, SoundIds>.getSpecs(id);

        audioSource.volume = volume;
        audioSource.pitch = pitch;
        audioSource.outputAudioMixerGroup = soundSpects.audioMixerGroup;
        if (volume == -1)
        {
            audioSource.volume = Random.Range(0.7f, 1f);
        }
        if (pitch == -1)
        {
            audioSource.pitch = soundSpects.Pitch * Random.Range(soundSpects.PitchShiftRangeFrom, soundSpects.PitchShiftRangeTo);
        }

        int randIndex = Random.Range(0, soundSpects.sounds.Length);
        // Re-rolls so the same clip doesn't play twice in a row, unless the spec has only one
        // clip. The last index is shared by all sound ids on this turret.
        while (randIndex == lastAudioClipIndex && soundSpects.sounds.Length > 1)
        {
            randIndex = Random.Range(0, soundSpects.sounds.Length);
        }
        lastAudioClipIndex = randIndex;

        audioSource.PlayOneShot(soundSpects.sounds[randIndex]);
    }

}
