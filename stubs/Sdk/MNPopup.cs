// Stand-in for Android Native's MNPopup: Show records the popup; nothing is shown and nobody taps, so no action or dismiss listener runs.
using System;
using System.Collections.Generic;

public class MNPopup
{
    public static readonly List<MNPopup> Shown = new List<MNPopup>();

    public string Title { get; }
    public string Message { get; }
    public List<KeyValuePair<string, Action>> Actions { get; } = new List<KeyValuePair<string, Action>>();
    public List<Action> DismissListeners { get; } = new List<Action>();

    public MNPopup(string title, string message)
    {
        Title = title;
        Message = message;
    }

    public void AddAction(string title, Action callback) => Actions.Add(new KeyValuePair<string, Action>(title, callback));

    public void AddDismissListener(Action callback) => DismissListeners.Add(callback);

    public void Show() => Shown.Add(this);
}
