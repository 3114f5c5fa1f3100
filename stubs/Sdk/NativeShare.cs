// Stand-in for the NativeShare plugin: Share logs what would be shared; nothing is sent.
using UnityEngine;

public class NativeShare
{
    public string Subject { get; private set; } = "";
    public string Text { get; private set; } = "";
    public string Title { get; private set; } = "";

    public NativeShare SetSubject(string subject) { Subject = subject ?? ""; return this; }
    public NativeShare SetText(string text) { Text = text ?? ""; return this; }
    public NativeShare SetTitle(string title) { Title = title ?? ""; return this; }

    public void Share()
    {
        Debug.Log("NativeShare: " + Title + " | " + Subject + " | " + Text);
    }
}
