using System;

/// <summary>
/// Model for a live event
/// </summary>
[Serializable]
public class LiveEvent
{
    /// <summary>
    /// The ID of the event.
    /// </summary>
    public int eventId;
    /// <summary>
    /// Start timestamp of the event in milliseconds.
    /// </summary>
    public long startTimestamp;
    /// <summary>
    /// End timestamp of the event in milliseconds.
    /// </summary>
    public long endTimestamp;

    /// <summary>
    /// Live event constructor
    /// </summary>
    /// <param name="eventId">The ID of the event.</param>
    /// <param name="startTimestamp">Millisecond epoch start date of the event.</param>
    /// <param name="endTimestamp">Millisecond epoch end date of the event.</param>
    public LiveEvent(int eventId, long startTimestamp, long endTimestamp)
    {
        this.eventId = eventId;
        this.startTimestamp = startTimestamp;
        this.endTimestamp = endTimestamp;
    }
}
