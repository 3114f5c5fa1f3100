/*
 * Watches touches each frame and recognises a swipe: a touch that ends less than a quarter second
 * after it began, having moved more than 50 screen pixels. When a touch begins, its start time and
 * position are recorded. A cancel clears the swipe flag. On release, the movement is reduced to a
 * unit vector along its dominant axis, giving one of four directions.
 */
using UnityEngine;

public class SwipeScript : MonoBehaviour
  {
  /// <summary>
  /// All touches share these start fields, so with several fingers down, the most recent Began
  /// overwrites the others' start.
  /// </summary>
  Vector2 fingerStartPos = Vector2.zero;
  float minSwipeDist      = 50f;
  float maxSwipeTime      = 0.25f;

  private float fingerStartTime;
  /// <summary>
  /// Set when a touch begins and cleared on cancel; an ended touch only counts as a swipe while
  /// this is still true.
  /// </summary>
  private bool isSwipe; 


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
      if (Input.touchCount > 0)
      {
        foreach (Touch touch in Input.touches)
        {
          switch (touch.phase)
          {
            case TouchPhase.Began :
                {
                  isSwipe = true;
                  fingerStartTime = Time.time;
                  fingerStartPos = touch.position;                          
              break;
            }
            case TouchPhase.Canceled :
                {
                 isSwipe = false;
                    break;
                }
            case TouchPhase.Ended :
                {

                    float gestureTime = Time.time - fingerStartTime;
                 float gestureDist = (touch.position - fingerStartPos).magnitude;
                                    
                    // All three tests must pass. A 0.3 second gesture, or one that moved exactly
                    // 50 pixels, is rejected.
                    if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist){
                      Vector2 direction = touch.position - fingerStartPos;
                      Vector2 swipeType = Vector2.zero;
                      
                      // A tie goes vertical. For example, (-80, 20) gives (-1, 0), while (40, 40)
                      // gives (0, 1).
                      if(Mathf.Abs(direction.x) > Mathf.Abs(direction.y)){
                                        // the swipe is horizontal:
                       swipeType =  Vector2.right * Mathf.Sign(direction.x);                      
                      }else{
                        // the swipe is vertical:
                       swipeType =  Vector2.up * Mathf.Sign(direction.y);
                      }
                      if(swipeType.x != 0.0f){
                      if(swipeType.x > 0.0f){
                      }else{
                      }                      
                      }            
                      if(swipeType.y != 0.0f){                        
                        if(swipeType.y > 0.0f){                         
                        }else{
                        }                        
                      }                                 
                    }
                    break;
                }
          }
        }
      }

    }
}
