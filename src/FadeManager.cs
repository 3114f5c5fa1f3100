/*
 * Keeps a single fade object that survives scene loads. Any later duplicate destroys itself in
 * Awake.
 */
using UnityEngine;

public class FadeManager : MonoBehaviour
{
	public GameObject Fade;

	public static FadeManager Instance { get; private set; }

	protected virtual void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			Object.DontDestroyOnLoad(base.gameObject);
		}
		else
		{
			Object.Destroy(base.gameObject);
		}
	}

	protected virtual void OnDestroy()
	{
		if (Instance == base.gameObject)
		{
			Instance = null;
		}
	}
}
