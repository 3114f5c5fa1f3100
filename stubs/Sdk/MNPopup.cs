// Stand-in for Android Native's MNPopup: nothing is shown and nobody taps, so no action or dismiss listener runs.
using System;

public class MNPopup
{
    public MNPopup(string title, string message) { }

    public void AddAction(string title, Action callback) { }

    public void AddDismissListener(Action callback) { }

    public void Show() { }
}
