/*
 * Turns the first touch into one swipe direction on the frame it ends. Position is divided by
 * screen width on both axes, so distances are in screen widths: on a 1080-pixel screen a 200-pixel
 * drag gives 0.185, above the 0.12 minimum. Touches held longer than 0.5 s, or shorter than that
 * distance, give None. The larger axis picks horizontal or vertical.
 */
using UnityEngine;

public class SwipeHandler : MonoBehaviour
{
	public const float MAX_SWIPE_TIME = 0.5f;
	public const float MIN_SWIPE_DISTANCE = 0.12f;

	public enum SwipeDirection
	{
		None, Up, Down, Left, Right
	}

	private float _width;
	private Vector2 startPos;
	private float startTime;

	void Start()
	{
		// Read once at start, so later resolution changes are not picked up.
		_width = Screen.width;
	}

   	public SwipeDirection TestForSwipe()
   	{
		SwipeDirection swipeDirection = SwipeDirection.None;

		if (Input.touches.Length > 0)
		{
			Touch touch = Input.GetTouch(0);

		  	if (touch.phase == TouchPhase.Began)
		  	{
				startPos = new Vector2(touch.position.x/_width, touch.position.y/_width);
		   		startTime = Time.time;
		  	}

			if (touch.phase == TouchPhase.Ended)
			{
				if(Time.time - startTime > MAX_SWIPE_TIME) // press too long
					return swipeDirection;  // Nope, not a swipe

				Vector2 endPos = new Vector2(touch.position.x/_width, touch.position.y/_width);

				Vector2 swipe = new Vector2(endPos.x - startPos.x,
					endPos.y - startPos.y);

				if(swipe.magnitude < MIN_SWIPE_DISTANCE) // too short swipe
					return swipeDirection;  // Nope, not a swipe

				if((Mathf.Abs(swipe.x) > Mathf.Abs(swipe.y)))
				{
					//horizontal swipe
					if(swipe.x > 0)
					{
						swipeDirection = SwipeDirection.Right;
					}
					else
					{
						swipeDirection = SwipeDirection.Left;
					}
				}
				else
				{
					//vertical swipe
					if(swipe.y > 0)
					{
						swipeDirection = SwipeDirection.Up;
					}
					else
					{
						swipeDirection = SwipeDirection.Down;
					}
				}
			}
		}

		return swipeDirection;
	}
	
	public void Paused()
	{
	}
}
