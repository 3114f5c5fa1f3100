// Stand-in for the NativeShare plugin: Share records and logs what would be shared; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    public static readonly List<NativeShare> Shared = new List<NativeShare>();

    public string Subject { get; private set; } = "";
    public string Text { get; private set; } = "";
    public string Title { get; private set; } = "";

    public NativeShare SetSubject(string subject) { Subject = subject ?? ""; return this; }
    public NativeShare SetText(string text) { Text = text ?? ""; return this; }
    public NativeShare SetTitle(string title) { Title = title ?? ""; return this; }

    public void Share()
    {
        Shared.Add(this);
        Debug.Log("NativeShare: " + Title + " | " + Subject + " | " + Text);
    }
}
