/*
 * Turns player actions into Animator parameters and sends animation events back to the Player. A
 * single integer "Action" chooses the clip, and "SpeedMultiplier" scales the run; both parameter
 * hashes are cached in Awake. Events come from PlayerAnimationCallBack on a child object and end
 * up in Player or in its sound sources.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class PlayerAnimationHandler : MonoBehaviour
{	
	public Animator	Animator;
	public float	SpeedMultiplier = 1.2f;

	/// <summary>
	/// The integer values of these members are what the Animator's Action parameter is compared
	/// against, so their order must match.
	/// </summary>
	private enum Actions
	{
		Idle,
		Running,
		Jumping,
		Sliding,
		KilledForward,
		KilledHittingTruck,
		EatenByZombie
	};

	private int	_hash_SpeedMultiplier;
	private int	_hash_Action;
	
	[HideInInspector]
	public Player	Owner;

	private PlayerAnimationCallBack	_animationCallBack;

	private void Awake()
	{
		_hash_SpeedMultiplier = Animator.StringToHash("SpeedMultiplier");
		_hash_Action = Animator.StringToHash("Action");

		_animationCallBack = GetComponentInChildren<PlayerAnimationCallBack>();
		_animationCallBack.Owner = this;
	}
	
	public void PreInit()
	{
		Animator.SetInteger(_hash_Action, (int)Actions.Idle);
		// A multiplier of 0 holds the idle pose still until GameStarted.
		Animator.SetFloat(_hash_SpeedMultiplier, 0);
	}

	public void GameStarted(float amount)
	{
		Animator.SetInteger(_hash_Action, (int)Actions.Running);
		Animator.SetFloat(_hash_SpeedMultiplier, amount);
	}
	
	public void IncRunningAnimationSpeed(float amount)
	{
		Animator.SetFloat(_hash_SpeedMultiplier, amount);
	}

	public void PlayJump()
	{
		Animator.SetInteger(_hash_Action, (int)Actions.Jumping);
	}

	public void PlaySliding()
	{
		Animator.SetInteger(_hash_Action, (int)Actions.Sliding);
	}

	public void PlayKilledForward()
	{
		Animator.SetInteger(_hash_Action, (int)Actions.KilledForward);
	}

	public void PlayKilledHittingTruck()
	{
		Animator.SetInteger(_hash_Action, (int)Actions.KilledHittingTruck);
	}

	public void PlayKilledByZombie()
	{
		Animator.SetInteger(_hash_Action, (int)Actions.EatenByZombie);
	}

	public void OnJumpComplete()
	{
		Animator.SetInteger(_hash_Action, (int)Actions.Running);

		// Jumping stays set for 0.2 s after the animation ends, through a DOTween delayed call.
		DOVirtual.DelayedCall(0.2f, clearPlayerJumping);
	}

	private void clearPlayerJumping()
	{
		Owner.IsJumping = false;
	}

	public void OnSlideComplete()
	{
		// When dead, the killed animation is left running and only GameController hears that the
		// slide ended.
		if(Owner.IsAlive)
		{
			Animator.SetInteger(_hash_Action, (int)Actions.Running);

			Owner.IsSliding = false;
		}
		else
		{
			Owner.GameController.PlayerStoppedSliding();
		}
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
		Owner.FallenAfterBeingEatenSFX.Play();
	}

	public void OnFacePlant()
	{
		Owner.FacePlant.Play();
	}
	
	public void OnNextMoveReady()
	{
		Owner.OnNextMoveReady();
	}

}
