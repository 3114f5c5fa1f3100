/*
 * Shows the wave as "x/y" and the enemy count in two UI texts, and each update finishes any
 * running tween before punching that text's scale.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

    public class HordeWaveEnemiesIndicator : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Text WaveNumber;
        [SerializeField]
        private UnityEngine.UI.Text EnemiesNumber;
        
        public void SetWaveNumber(int waveNumber, int totalWaves)
        {
            WaveNumber.text = $"{waveNumber}/{totalWaves}";
            // Completing the previous tween first stops repeated punches from stacking on a partly
            // scaled transform.
            WaveNumber.transform.DOComplete();
            WaveNumber.transform.DOPunchScale(1.15f * Vector3.one, 0.15f);

        }

        public void SetEnemiesNumber(int enemiesNumber) {
            // Unity's bool conversion skips a missing or destroyed Text.
            if ((bool)EnemiesNumber) {
                EnemiesNumber.text = Convert.ToString(enemiesNumber);
                EnemiesNumber.transform.DOComplete();
                EnemiesNumber.transform.DOPunchScale(1.15f * Vector3.one, 0.15f);
            }
        }
    }
