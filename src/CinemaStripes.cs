/*
 * Slides two letterbox stripes between open and closed over one second of unscaled time. Close and
 * Open only set the direction. Update moves the shared animation value toward that direction,
 * clamps it to 0..1 and places both stripes from it.
 */
using UnityEngine;

public class CinemaStripes : MonoBehaviour {
	public  RectTransform   TopStripe;
	public  RectTransform   BottonStripe;
	private float           animation;
	private bool            animTarget;



	// Update is called once per frame
	void Update () 
	{
		if(animTarget && animation<1f)//closing up
		{
			animation+=Time.unscaledDeltaTime;
		}
		else 
		if(!animTarget && animation>0f)//opening up
		{
			animation-=Time.unscaledDeltaTime;
		}

		animation=Mathf.Clamp01(animation);

		// At animation 0 the top stripe sits at y 45 and the bottom stripe at −45; at 1 they swap
		// to −45 and 45.
		TopStripe.anchoredPosition=new Vector2(0f,Utils.ScaleValue(animation,0f,1f, 45f,-45f) );
		BottonStripe.anchoredPosition=new Vector2(0f,Utils.ScaleValue(animation,0f,1f, -45f,45f) );
	}


	public  void    Close	()
	{
		animTarget=true;
	}

	public  void    Open  	()
	{
		animTarget=false;
	}

}
