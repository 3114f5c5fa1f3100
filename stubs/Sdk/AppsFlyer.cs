// Stand-in for the AppsFlyer SDK's user invites: the invite link is made here from the parameters (no link server) and handed to the callback object's method.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static void generateUserInviteLink(Dictionary<string, string> parameters, string callbackObject, string callbackMethod, string callbackFailedMethod)
    {
        string query = string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
        GameObject.Find(callbackObject).SendMessage(callbackMethod, "https://invite.link.example/" + Application.identifier + "?" + query);
    }
}
