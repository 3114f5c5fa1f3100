using System;
using UnityEngine.UI;

/// <summary>
/// The Text components a LightweightMaskTimer writes: one per time unit, and after each the literal
/// text that follows that unit in the mask. Any of them may be left unset.
/// </summary>
[Serializable]
public class TimerTextElements
{
    public Text DaysText;
    public Text AfterDaysText;
    public Text HoursText;
    public Text AfterHoursText;
    public Text MinutesText;
    public Text AfterMinutesText;
    public Text SecondsText;
    public Text AfterSecondsText;
    public Text MillisecondsText;
    public Text AfterMillisecondsText;
}
