/*
 * Receives Animator events on the child object and passes each to the PlayerAnimationHandler that
 * sets Owner in its Awake.
 */
using UnityEngine;

public class PlayerAnimationCallBack : MonoBehaviour
{
	[HideInInspector]
	public PlayerAnimationHandler	Owner;

	public void OnJumpComplete()
	{
		Owner.OnJumpComplete();
	}

	public void OnSlideComplete()
	{
		Owner.OnSlideComplete();
	}

	public void OnLeftFootDown()
	{
		Owner.OnLeftFootDown();
	}

	public void OnRightFootDown()
	{
		Owner.OnRightFootDown();
	}

	public void OnKilled()
	{
		Owner.OnKilled();
	}

	public void OnFallenBackEaten()
	{
		Owner.OnFallenBackEaten();
	}

	public void OnFacePlant()
	{
		Owner.OnFacePlant();
	}
	
	public void OnNextMoveReady()
	{
		Owner.OnNextMoveReady();
	}
}
