/*
 * Opens the gate when the mission objective at objectiveIndex completes, and stores that index as
 * a single byte.
 */
using UnityEngine;

public class GateEntity : GateOpeningHandler, IEntity
{
    public int objectiveIndex = -1;

    void Start()
    {
        Mission m = GameData.Instance.GetCurrentMission();

        if (objectiveIndex >= 0 && objectiveIndex < m.ObjectivesData.Count)
        {
            m.ObjectivesData[objectiveIndex].Objective.ObjectiveCompletedEvent += OpenTheGate;
        }
    }

    public byte[] SerializeEntityObject()
    {
        // The int is cut to one byte, so the default -1 is stored as 255 and reads back as 255.
        return new byte[] { (byte)objectiveIndex };
    }

    public void DeserializeEntityObject(byte[] serializedData)
    {
        objectiveIndex = serializedData[0];
    }
}
