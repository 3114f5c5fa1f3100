/*
 * Shows an invite-a-friend button only when the remote "InviteFriend" feature flag is on.
 * Otherwise it narrows the scroll content by 900 units and hides itself. On click it asks
 * AppsFlyer for an invite link, giving this GameObject's name and the callback method names. A
 * successful callback opens the native share sheet with a fixed message followed by the link.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class InviteFriendButton : MonoBehaviour
{
	public RectTransform ScrollContentRect;
	public DisableWhenInvisibleOnScroll DisableWhenInvisibleOnScroll;

	void Awake()
	{
		if(!SWRVE.GetResourceAttribute("Features", "InviteFriend", false))
		{
			ScrollContentRect.sizeDelta = new Vector2(ScrollContentRect.sizeDelta.x - 900, ScrollContentRect.sizeDelta.y);
			gameObject.SetActive(false);
			return;
		}
		
		// The button is registered with the scroll culler only when it stays visible.
		DisableWhenInvisibleOnScroll.ElementsToDisable.Add(GetComponent<RectTransform>());
	}

	public void InviteAFriend()
    {
		Dictionary<string, string> parameters = new Dictionary<string, string>
		{
			{"channel", "OptionsPanel"}
		};
		// The callbacks are resolved by method name on the object named here, so renaming
		// inviteSuccess or inviteFail breaks the link.
		AppsFlyer.generateUserInviteLink(parameters, gameObject.name, "inviteSuccess", "inviteFail");
    }

	public static void ShareInvitationLink(string link)
	{
		NativeShare share = new NativeShare();
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("Join my crew in Zombie Blast Crew Game!");
		sb.Append(link);

		share.SetText(sb.ToString());
		share.SetSubject("Zombie Blast Crew - Invitation link");
		share.SetTitle("Invite a friend to your crew!");
		share.Share();
	}

	void inviteSuccess(string link)
	{
		ShareInvitationLink(link);
	}

	void inviteFail(string failPayload)
	{
		
	}
}
