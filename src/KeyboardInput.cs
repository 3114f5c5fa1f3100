/*
 * Holds three aimed skill buttons and, in debug builds, checks each frame for release of the P
 * key.
 */
using UnityEngine;

public class KeyboardInput : MonoBehaviour
{
	public SkillSlotAimedButton FirstSkillAction;
	public SkillSlotAimedButton SecondSkillAction;
	public SkillSlotAimedButton ThirdSkillAction;

	private void Update()
	{
		if (Debug.isDebugBuild && Input.GetKeyUp(KeyCode.P))
		{
		}
	}
}
