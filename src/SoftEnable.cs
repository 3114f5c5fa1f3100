/*
 * Mirrors ReferenceCanvasGroup's alpha onto this object's CanvasGroup every frame while active.
 * The alpha is reset to 0 on enable and disable, so a freshly shown panel starts hidden until the
 * next Update copies the reference.
 */
using UnityEngine;

[RequireComponent( typeof( CanvasGroup ) )]
public class SoftEnable : MonoBehaviour
{
	private CanvasGroup canvasGroup;

	private void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	private void OnEnable()
	{
		canvasGroup.alpha = 0;
	}

	public float animTime = 0.2f;
	public CanvasGroup ReferenceCanvasGroup;

	private void Update()
	{
		if( gameObject.activeInHierarchy )
		{
			canvasGroup.alpha = ReferenceCanvasGroup.alpha;
		}
	}

	private void OnDisable()
	{
		canvasGroup.alpha = 0;
	}
}
