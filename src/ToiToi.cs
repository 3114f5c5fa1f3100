/*
 * Runs a bandage-collecting area objective: a fixed pool of inactive bandages is built at awake,
 * and once the objective starts a shake loop activates them one by one at a spawn point after
 * random runs of shakes. Each collected bandage raises the counter that sets progress.
 */
using UnityEngine;

public class ToiToi : AreaObjective
{
    // fields

    [SerializeField]
    private ToiToiSpecificData toiToiSpecificData;

    private byte collectCount;                              // current count of collected bandages
    private byte currentBandageIndex;                       // current index 
    private byte currentShakeIndex;
    private byte shakeMaxIndex;

    private GameObject[] bandageGameObjects;




    // methods

    protected override void objectiveAwake()
    {
        base.objectiveAwake();

        collectCount = 0;
        currentBandageIndex = 0;
        currentShakeIndex = 0;
        shakeMaxIndex = 0;

        prepareBandagesPool();

        // Shake is self-rescheduling: each shake queues the next via Invoke.
        this.ObjectiveStartedEvent += shake;
    }

    protected override float updateObjectiveProgress()
    {
        // With 5 bandages required and 2 collected this gives 0.4; the float cast avoids integer
        // division.
        return (float)collectCount / toiToiSpecificData.BandagesToPick;
    }

    private void prepareBandagesPool()
    {
        // The pool is sized once to BandagesToPick, so no more bandages than required are spawned;
        // each one's collect callback bumps collectCount.
        bandageGameObjects = new GameObject[toiToiSpecificData.BandagesToPick];
        for (int i = 0; i < toiToiSpecificData.BandagesToPick; i++)
        {
            bandageGameObjects[i] = Instantiate(toiToiSpecificData.BandagePrefab);
            bandageGameObjects[i].SetActive(false);
            bandageGameObjects[i].transform.parent = this.transform;
            CollectHandler collectHandler = bandageGameObjects[i].GetComponent<CollectHandler>();
            if (collectHandler)
            {
                collectHandler.AddOnCollectCallback(() => { collectCount++; });
            }
        }
    }

    private void shake()
    {
        if (IsObjectiveFailed || IsObjectiveCompleted)
            return;

        // Reaching the max starts a new cycle of 3 to 7 shakes and spawns one bandage; otherwise
        // the index advances and the next shake is queued.
        if (currentShakeIndex == shakeMaxIndex)
        {
            currentShakeIndex = 0;
            // With a max of 4, the next four shakes only advance the index and the fifth spawns a
            // bandage, each 0.5 to 2 s after the previous one. Both indices start at 0, so the
            // first shake spawns at once.
            shakeMaxIndex = (byte)Random.Range(3, 8);     // max shake count
            Invoke("shake", Random.Range(0.5f, 2.0f));
            spawnBandage();
        }
        else
        {
            currentShakeIndex++;
            Invoke("shake", Random.Range(0.5f, 2.0f));
        }
    }

    private void spawnBandage()
    {
        // Stops once the pool is used up or the next pooled object has been destroyed, and spawns
        // nothing unless the objective is active and not completed.
        if (currentBandageIndex == toiToiSpecificData.BandagesToPick || !bandageGameObjects[currentBandageIndex])
            return;

        if (!IsObjectiveActive || IsObjectiveCompleted)
            return;

        bandageGameObjects[currentBandageIndex].transform.position = toiToiSpecificData.SpawnTransform.position;
        bandageGameObjects[currentBandageIndex].SetActive(true);
        currentBandageIndex++;
    }
}
