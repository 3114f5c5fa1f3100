/// <summary>
/// Holds an element id and the end time of its timed effect.
/// </summary>
public class GodModeTimedElement 
{
    public string ElementId;
    public float EndTime;

    public GodModeTimedElement(string elementId, float endTime)
    {
        ElementId = elementId;
        EndTime = endTime;
    }
}
