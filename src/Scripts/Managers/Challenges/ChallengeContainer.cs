/*
 * Groups a challenge with its enemy spawner, active flag and display index.
 */
using UnityEngine;

namespace Scripts.Managers.Challenges
{
    class ChallengeContainer
    {
        public bool Active;
        public SingleChallenge Challenge;
        public ChallengeEnemySpawner ChallengeEnemySpawner;
        public int ChallengeDisplayIndex;
    }
}
