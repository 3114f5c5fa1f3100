/*
 * Groups inspector references to the skill, currency and chest 3D handlers and the shop object.
 */
using UnityEngine;

public class Groups3DObjects : MonoBehaviour
{
	public Skills3DPreviewManager Skills;

	public Currency3DHandler Currencies;

	public Chests3DHandler Chests;

	public GameObject Shop;
}
