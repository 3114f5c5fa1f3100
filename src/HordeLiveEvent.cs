/*
 * Runs a timed horde live event. It shows the wave counter, best score, time and kills through
 * ModeInfo, and chains waves by handling the spawner's clear callback. Each clear increments
 * currentWave and shows a completion text. When that text's tween finishes, it starts the next
 * wave and its label unless the last wave has been cleared. A death callback on each spawned enemy
 * counts kills while the objective is active. Score is the elapsed time times 100, but only when
 * all waves are cleared.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class HordeLiveEvent : LiveEventMode
{
    [SerializeField]
    private GameObject topIndicator;

    [SerializeField]
    private HordeEnemySpawner hordeEnemySpawner;
    [SerializeField]
    private GameObject leftWaveEnemiesIndicator;
    
    [SerializeField]
    private GameObject goalGameObject;

    private ObscuredInt killedEnemies;

    private GameObject topIndicatorGameObject;

    private HordeWaveEnemiesIndicator hordeWaveEnemiesIndicator;

    private ObscuredInt currentWave;

    protected override void objectiveAwake()
    {
        base.objectiveAwake();

        ModeInfo.inst.ToggleWave(true);
        ModeInfo.inst.ToggleKilled(false);
        // The first wave label shows 1 highlighted over the total wave count.
        ModeInfo.inst.SetWave("<color=#00d062ff>1</color>/" + hordeEnemySpawner.GetWavesCount());
        int myTournamentId = GameData.Instance.getSessionTournament().tournamentId;
        int best = GameData.Instance.getTournamentHighScore(myTournamentId);
        ModeInfo.inst.SetBest(LiveEventModeController.GetProgressRepresentation(GameData.Instance.getSessionTournament().gameMode, best, true));
        ObjectiveActivatedEvent += () => {
            // currentWave is 0 at activation, so the text reads wave 1 of the total.
            LiveEventModeController.Instance.ShowCenterText(string.Format(Localizer.Instance.getLocalizedText("WAVE_X_SLASH_Y"), (int)currentWave + 1, hordeEnemySpawner.GetWavesCount()));
            AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_SHOW);
        };
        hordeEnemySpawner.WaveClearedCallback += delegate
        {
            currentWave++;
            // With 3 waves, the third clear sets currentWave to 3. The completion text is still
            // shown, but no new wave spawns and the label update is skipped; any later clear
            // returns here.
            if (currentWave > hordeEnemySpawner.GetWavesCount()) { return; }
            string text = string.Format(Localizer.Instance.getLocalizedText("WAVE_X_COMPLETED"), currentWave, hordeEnemySpawner.GetWavesCount());
            LiveEventModeController.Instance.ShowCenterText(text).OnComplete(delegate {
            // This runs after the completion text finishes, so the next wave never spawns while
            // that text is still on screen.
            if (currentWave != hordeEnemySpawner.GetWavesCount())
                {
                    hordeEnemySpawner.SpawnNewWave();
                }
                if (currentWave >= hordeEnemySpawner.GetWavesCount()) { return; }
                ModeInfo.inst.ToggleWave(true);
                ModeInfo.inst.ToggleKilled(false);
                // After an increment, currentWave counts cleared waves, so currentWave + 1 is the
                // number of the wave that is starting.
                ModeInfo.inst.SetWave("<color=#00d062ff>" + ((int)currentWave + 1) + "</color>/" + hordeEnemySpawner.GetWavesCount());
                AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_SHOW);
                LiveEventModeController.Instance.ShowCenterText(string.Format(Localizer.Instance.getLocalizedText("WAVE_X_SLASH_Y"), (int)currentWave + 1, hordeEnemySpawner.GetWavesCount()));
            });
            AudioManager.Instance.playSound(SoundIds.SOUND_OBJECTIVE_COMPLETED);
        };

        if (tournament.isSpecialTournament)
        {
            addGoalGameObject(goalGameObject, TournamentGameMode.HORDE);
        }

        killedEnemies = 0;

        SpawnerUtils.EnemySpawned += onEnemySpawned;
    }

    private void onEnemySpawned(GameObject enemy)
    {
        // A handler left over from a destroyed mode removes itself and does nothing more.
        if (this == null)
        {
            SpawnerUtils.EnemySpawned -= onEnemySpawned;
            return;
        }

        HealthHandler healthHandler = enemy.GetComponent<HealthHandler>();

        EliteEnemyHandler eliteHandler = enemy.GetComponent<EliteEnemyHandler>();

        NavMeshAgent navMeshAgent = enemy.GetComponent<NavMeshAgent>();

        // Agents are turned off only when the global game mode is Horde, and enemies without an
        // agent are left as they are.
        if (ObvaTixGameConfigs.mode == GameMode.Horde && navMeshAgent != null) {
            navMeshAgent.enabled = false;
        }

        healthHandler.addOnDeathCallback(delegate (GameObject go)
        {
            // Deaths before activation or after completion are not counted.
            if (IsObjectiveActive)
            {
                killedEnemies++;
                ModeInfo.inst.SetKill(killedEnemies);
            }
        });
    }

    public override int GetScore()
    {
        // A run that clears every wave in 83.45 seconds scores 8345, since the cast truncates; an
        // unfinished run scores 0.
        if (currentWave == hordeEnemySpawner.GetWavesCount())
        {
            return (int)(getActualTime() * 100);
        }
        else
        {
            return 0;
        }
    }

    public override int GetKilled()
    {
        return killedEnemies;
    }

    public override int GetWaveKilled()
    {
        // This is the number of waves cleared so far.
        return currentWave;
    }

    public override string GetNextRewardConditionDescription()
    {
        return Localizer.Instance.getLocalizedText("INDICATOR_UNDER") + " " + LiveEventTimer.getTimeString(getPreviousThresholdSum());
    }

    public override string GetStartDescription()
    {
        return Localizer.Instance.getLocalizedText("HORDE_START_DESCRIPTION").Replace("\\n", "\n");
    }

    public override string GetSpecialEventStartDescription()
    {
        return Localizer.Instance.getLocalizedText("LIVE_EVENT_HORDE_GOAL") + " " + LiveEventModeController.GetProgressRepresentation(TournamentGameMode.HORDE, GameData.Instance.GetCurrentStageGoal());
    }

    protected override void updateRewardsIndicator()
    {
    }

    protected override float getRewardProgress()
    {
        int currentRewardThreshold = getCurrentThresholdSum();
        int previousRewardThreshold = getPreviousThresholdSum();
        // Algebraically this is (current − time) / (current − previous), the share of the current
        // threshold window still left; with previous 60, current 120 and time 90, it gives 0.5.
        return (currentRewardThreshold - previousRewardThreshold - (getActualTime() - previousRewardThreshold)) / (getCurrentThresholdSum() - getPreviousThresholdSum());
    }

    protected override float updateObjectiveProgress()
    {
        // Fraction of waves cleared, for example 2 of 4 gives 0.5.
        return Mathf.Clamp((float)currentWave / hordeEnemySpawner.GetWavesCount(), 0, 1);
    }

    protected override void updateRewardIndicatorDescription()
    {
    }

    protected override int getRewardIndex()
    {
        // This reverses the set index: with 4 rewards, set 0 maps to 3 and set 3 maps to 0,
        // clamped to the valid range.
        return Mathf.Clamp(getCustomRewardsLength() - 1 - getRewardSetIndex(), 0, getCustomRewardsLength() - 1);
    }

    protected override void objectiveUpdate()
    {
        base.objectiveUpdate();

        // The timer only runs between activation and completion.
        if (!IsObjectiveActive || IsObjectiveCompleted)
        {
            return;
        }

        increaseTimer(Time.deltaTime);
        ModeInfo.inst.SetTime(getActualTime());

        // Special tournaments never change the reward set.
        if (tournament.isSpecialTournament)
        {
            return;
        }

        if (!isThereNextRewardsSet())
        {
            return;
        }

        // Once the elapsed time reaches the current threshold sum, the run moves to the next
        // reward set, so slower runs end on later sets.
        if (getActualTime() < getCurrentThresholdSum())
        {
            return;
        }

        changeRewardSet();
    }

    public int GetCurrentWave()
    {
        return currentWave;
    }

	public override int GetWavesCount() {
		return hordeEnemySpawner.GetWavesCount();
	}
}
