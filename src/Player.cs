/*
 * Runs the player's whole per-frame game loop, from input and lane moves to jumps, slides and
 * death. Update ticks the world and obstacle handlers, then reads one swipe or key per frame and
 * either acts on it at once or queues it in NextMove while a move is in progress. Animation events
 * from PlayerAnimationHandler (foot down, next move ready, jump or slide complete) feed back into
 * its state. The three kill methods clear IsAlive and pick an animation, after which Update only
 * eases GameController.Speed to zero and then disables itself. Init needs GameController assigned
 * first, and GameStarted turns Update on.
 */
using UnityEngine;
using DG.Tweening;

public class Player : MonoBehaviour
{
	// Initial state
   public const int STILL = 0;
	/// <summary>
	/// Waiting and Nop make Update return before anything runs; Nop is the paused state, and the
	/// Killed states run only the slowdown.
	/// </summary>
	public enum State { Waiting, Running, Moving, KilledFallingOver, KilledHitObstacle, KilledByZombie, Nop };
   	public State CurrentState;
	private State _pausedState;
   /// <summary>
   /// One buffered input, filled by testForNextInput and used at the end of Update on a frame where
   /// nothing else happened.
   /// </summary>
   public enum QueuedMovement { None, Left, Right, Up, Down };
   public QueuedMovement NextMove;
   /// <summary>
   /// Opened by the OnNextMoveReady animation event or when a lane move is within 0.4 units of its
   /// target, and closed whenever an input is acted on.
   /// </summary>
   public bool		_canTestForNextInput;
   public float	MoveSpeed = 8.0f;
   public float	JumpSpeed;

   public int		CurrentLane;
   public Vector3[]LanePositions;
   private float[]	_laneXpositions;
   private Vector3	_targetMovePos;
   [HideInInspector]
   public bool		IsAlive;

	[Header("Colliders")]
	public BoxCollider	RunningCollider;
	public BoxCollider	SlidingCollider;

	[Header("Dust Particle Properties")]
   	public ParticleSystem	RunningDustLeft;
   	public ParticleSystem	RunningDustRight;
	/// <summary>
	/// Reused for every single-particle Emit; only its position is changed each time.
	/// </summary>
	private ParticleSystem.EmitParams	_particleParms;
	/// <summary>
	/// Frames of extra dust left after a footstep; OnLeftFootDown sets 12 and Update
	/// pre-decrements, so 11 more frames emit after the first particle.
	/// </summary>
	private int	_leftFootDustCnt;
	private int	_rightFootDustCnt;
	/// <summary>
	/// Seconds before footsteps may raise dust again; set to 2 by Init, jump and slide.
	/// </summary>
	private float	_dustParticleDelay;
	private bool	_dustEnabled;

	[Header("Expression Properties")]
   	public SkinnedMeshRenderer	FaceDecal;
   	public Material				Worried;
   	public Material				Pain;
   	public Material				Melee;

	[Header("SFX")]
	public AudioSource	FallenAfterBeingEatenSFX;
	public AudioSource 	FacePlant;
	public AudioSource[]	PainSFX;
	private int				_painSFXOffset;
	public AudioSource Cough;

	[Header("Misc Effects")]
	public GameObject   BlobShadow;
	public Transform	Hank;
	private Vector3		_rotateAngle;
	private float		_blobShadowOnCnt;

	private bool	_isJumping;
	/// <summary>
	/// Setting this also arms a 0.1 s timer, so once a jump is cleared the shadow and zombie hit
	/// areas return shortly after, in Update.
	/// </summary>
	public bool		IsJumping
	{
		get
		{
			return _isJumping;
		}
		set
		{
			_isJumping = value;
			_blobShadowOnCnt = 0.1f;
		}
	}

   	private bool	_isSliding;
	/// <summary>
	/// The setter restores the running collider and notifies GameController whatever value is
	/// assigned.
	/// </summary>
	public bool		IsSliding
	{
		get
		{
			return _isSliding;
		}
		set
		{
			_isSliding = value;
			RunningCollider.enabled = true;
			SlidingCollider.enabled = false;

			GameController.PlayerStoppedSliding();
		}
	}

	/// <summary>
	/// Seconds left in a window opened by ShouldTriggerJumpHit or ShouldTriggerSlideHit, during
	/// which a non-matching swipe still forces the jump or slide.
	/// </summary>
	private float	_shouldJumpHelperCnt;
	private float	_shouldSlideHelperCnt;

	const float	RUNNING_ANIM_SPEED_MULTIPLIER = 1.2f;
	private float	_runningAnimSpeedMultiplier = RUNNING_ANIM_SPEED_MULTIPLIER;

	public bool JumpTutorialTriggered;
	public bool SlideTutorialTriggered;

	private float		_scoreIncCount;
	private float		_currentLerpTime;
	private Rigidbody	_body;
	
	
	private float	_lerpTime = 0.5f;
   	private float	_killedSpeed;

   	private LevelHandler.WorldHandler	_worldHandler;
   	private Obstacles.ObstacleHandler	_obstacleHandler;

   	private PlayerAnimationHandler 	_animationHandler;
   	private SwipeHandler 			_swipeHandler;

	[HideInInspector]
	public GameController	GameController;

   	/// <summary>
   	/// Disabling here keeps Update from running until GameStarted.
   	/// </summary>
   	private void Awake()
   	{
		_laneXpositions = new float[3];
		_laneXpositions[0] = LanePositions[0].x;
		_laneXpositions[1] = LanePositions[1].x;
		_laneXpositions[2] = LanePositions[2].x;

		_animationHandler = GetComponent<PlayerAnimationHandler>();
		_animationHandler.Owner = this;

		_swipeHandler = GetComponent<SwipeHandler>();

		_particleParms = new ParticleSystem.EmitParams();
		_body = GetComponent<Rigidbody>();

		enabled = false;
	}
	
   	/// <summary>
   	/// The handlers are fetched from GameController once and kept; everything else is reset each
   	/// time, so this also restarts the player after a game over.
   	/// </summary>
   	public void Init()
   	{
		if(_worldHandler == null)
		{
			_worldHandler = GameController.WorldHandler;
			_obstacleHandler = GameController.ObstacleHandler;
		}

		_runningAnimSpeedMultiplier = RUNNING_ANIM_SPEED_MULTIPLIER;

		_animationHandler.PreInit();

      	FaceDecal.sharedMaterial = Worried;
      	CurrentLane 			= 1;

      	_dustParticleDelay 	= 2;
		_leftFootDustCnt	= 0;
		_rightFootDustCnt	= 0;

		_scoreIncCount		= 0;

		RunningCollider.enabled		= true;
		SlidingCollider.enabled		= false;

      	transform.position 	= LanePositions[CurrentLane];
      	_targetMovePos			= LanePositions[CurrentLane];

		_isJumping = false;
		_isSliding = false;
		_shouldJumpHelperCnt = 0;
		_shouldSlideHelperCnt = 0;

		Hank.localEulerAngles = Vector3.zero;

		JumpTutorialTriggered = false;
		SlideTutorialTriggered = false;

		IsAlive = true;
		_dustEnabled = false;

      	NextMove = QueuedMovement.None;
		_canTestForNextInput = false;

		BlobShadow.SetActive(true);

      	CurrentState = State.Waiting;
   	}
   
   	public void GameStarted()
   	{
   		_animationHandler.GameStarted(_runningAnimSpeedMultiplier);
      	CurrentState = State.Running;
		enabled = true;
   	}
   
   	/// <summary>
   	/// Keeps the current state for Resume; Nop also stops the world and obstacle loops, since
   	/// Update returns before calling them.
   	/// </summary>
   	public void Paused()
   	{
		_pausedState = CurrentState;
		CurrentState = State.Nop;
		_swipeHandler.Paused();
   	}
   
   	public void Resume()
   	{
		CurrentState = _pausedState;
   	}

   	/// <summary>
   	/// The IsAlive guard makes only the first hit count, even if several colliders report in the
   	/// same frame.
   	/// </summary>
   	public void PlayerKilledByZombie()
   	{
		if(!IsAlive)
			return;

		IsAlive = false;

   		_animationHandler.PlayKilledByZombie();

		CurrentState = State.KilledByZombie;
      	FaceDecal.sharedMaterial = Pain;

		_leftFootDustCnt	= 0;
		_rightFootDustCnt	= 0;

		// Pain sounds play in turn, wrapping to the first after the last.
		PainSFX[_painSFXOffset++].Play();
		if(_painSFXOffset == PainSFX.Length)
			_painSFXOffset = 0;

		
		// Speed is set to -10 at once and reduceSpeed then eases it back to 0 over _lerpTime.
		_killedSpeed = -10;
		GameController.Speed = _killedSpeed;

		_currentLerpTime = 0;
		_lerpTime = 0.3f;
   	}

   	public void PlayerHitJumpCollider()
   	{
		if(!IsAlive)
			return;

		IsAlive = false;

   		_animationHandler.PlayKilledHittingTruck();

		CurrentState = State.KilledHitObstacle;
      	FaceDecal.sharedMaterial = Pain;

		_leftFootDustCnt	= 0;
		_rightFootDustCnt	= 0;

		PainSFX[_painSFXOffset++].Play();
		if(_painSFXOffset == PainSFX.Length)
			_painSFXOffset = 0;

		
		_killedSpeed = -10;
		GameController.Speed = _killedSpeed;

		_currentLerpTime = 0;
		_lerpTime = 0.5f;
   	}
   
   	public void PlayerHitSlideCollider()
   	{
		if(!IsAlive)
			return;

		IsAlive = false;

   		_animationHandler.PlayKilledForward();
      	CurrentState = State.KilledFallingOver;

      	FaceDecal.sharedMaterial = Pain;

		// Unlike the other two deaths, this keeps the current speed and lets the player slide
		// forward to a stop over 1.5 s while bounced upward.
		_killedSpeed	= GameController.Speed;

		BlobShadow.SetActive(false);

		_leftFootDustCnt	= 0;
		_rightFootDustCnt	= 0;

		PainSFX[_painSFXOffset++].Play();
		if(_painSFXOffset == PainSFX.Length)
			_painSFXOffset = 0;
		
		_body.velocity = Vector3.up * 3.0f;

		_currentLerpTime = 0;
		_lerpTime = 1.5f;
   	}

	/// <summary>
	/// Only arms the window while the player is on the ground and not sliding.
	/// </summary>
	public void ShouldTriggerJumpHit()
	{
		if(!_isJumping && !_isSliding)
		{
			_shouldJumpHelperCnt = 0.3f;
		}
	}

	public void ShouldTriggerSlideHit()
	{
		if(!_isJumping && !_isSliding)
		{
			_shouldSlideHelperCnt = 0.3f;
		}
	}

   	private void Update()
   	{
		if(CurrentState == State.Waiting || CurrentState == State.Nop)
			return;

		_worldHandler.Mainloop();
		_obstacleHandler.Mainloop();

		// Once dead, the world and obstacles still tick so the slowdown shows on screen.
		if(!IsAlive)
		{
			//reduce speed every frame until we stop
			reduceSpeed();
			return;
		}

		float dt = Time.deltaTime;

		GameController.IncSpeed();

		// Adds 10 points once more than a second has built up; the extra fraction is dropped on
		// reset.
		_scoreIncCount += dt;
		if(_scoreIncCount > 1)
		{
			_scoreIncCount = 0;
      		GameController.IncScore(10);
		}
	  
	   SwipeHandler.SwipeDirection swipeDirection = _swipeHandler.TestForSwipe();

		//make sure that incase we trigger jump hit and the player touch screen
		//middle of the jump then we wont start sliding :)
		//or vice versa
		_shouldJumpHelperCnt -= dt;
		// Up and None are excluded because an up swipe already jumps through the normal path
		// below; any other swipe in the window becomes a jump.
		if(_shouldJumpHelperCnt > 0 && swipeDirection != SwipeHandler.SwipeDirection.Up
		   && swipeDirection != SwipeHandler.SwipeDirection.None)
		{
			_shouldJumpHelperCnt = 0;
			_canTestForNextInput = false;
			NextMove = QueuedMovement.None;
			jump();
			return;
		}

		_shouldSlideHelperCnt -= dt;
		if(_shouldSlideHelperCnt > 0 && swipeDirection != SwipeHandler.SwipeDirection.Down
		   && swipeDirection != SwipeHandler.SwipeDirection.None)
		{
			_shouldSlideHelperCnt = 0;
			_canTestForNextInput = false;
			NextMove = QueuedMovement.None;
			slide();
			return;
		}


		// Runs before the move and jump checks so a swipe made mid-move is buffered rather than
		// lost.
		if(_canTestForNextInput)
      		testForNextInput(swipeDirection);

		bool movedHorizontal = false;
		bool jumpedOrSlid = false;

      	// While moving, horizontal input is not read directly; it can only reach NextMove through
      	// testForNextInput.
      	if(CurrentState == State.Moving)
      	{
			moveSprite();
      	}
      	else
      	{
			movedHorizontal =  testForHorizontalInput(swipeDirection);
      	}

		
		_dustParticleDelay -= Time.deltaTime;

		if(!_isJumping && !_isSliding)
		{
			jumpedOrSlid = testForJumpOrSlide(swipeDirection);
			// Pre-decrement: the counter runs down to 0 and stops emitting, and only goes up again
			// at the next footstep.
			if(--_leftFootDustCnt > 0)
			{
				_particleParms.position = RunningDustLeft.transform.position;
				RunningDustLeft.Emit(_particleParms, 1);
			}

			if(--_rightFootDustCnt > 0)
			{
				_particleParms.position = RunningDustRight.transform.position;
				RunningDustRight.Emit(_particleParms, 1);
			}

			// The shadow counter only runs while grounded, so the 5 s set by jump is replaced by
			// 0.1 s when IsJumping is cleared.
			if(!BlobShadow.activeSelf)
			{
				_blobShadowOnCnt -= Time.deltaTime;
				if(_blobShadowOnCnt < 0)
				{
					BlobShadow.SetActive(true);

					GameController.ZombieHandler.EnableHitAreas(true);
				}
			}
		}


		//test for next input is still marked as true
		//but we didnt do anything this frame
		//see what we can do with the queued inputs
		if(!movedHorizontal && !jumpedOrSlid)
		{
			if(NextMove != QueuedMovement.None)
			{
				if(CurrentState == State.Running)
				{
					if(NextMove == QueuedMovement.Left)
					{
						moveLeft();
						NextMove = QueuedMovement.None;
						_canTestForNextInput = false;
					}
					else if(NextMove == QueuedMovement.Right)
					{
						moveRight();
						NextMove = QueuedMovement.None;
						_canTestForNextInput = false;
					}
				}

				if(!_isJumping && !_isSliding)
				{
					if(NextMove == QueuedMovement.Up)
					{
						jump();
						NextMove = QueuedMovement.None;
						_canTestForNextInput = false;
					}
					else if(NextMove == QueuedMovement.Down)
					{
						slide();
						NextMove = QueuedMovement.None;
						_canTestForNextInput = false;
					}
				}
			}
		}
		else
		{
			//we did move, clear the next move
			NextMove = QueuedMovement.None;
		}
   	}

	/// <summary>
	/// Dust turns on only at an exact base speed of 14; the run animation speeds up by 0.1 each
	/// call, from 1.2 reset in Init.
	/// </summary>
	public void BaseSpeedIncreased(float baseSpeed)
	{
		if(baseSpeed == 14f)
		{
			_dustEnabled = true;
		}

		_runningAnimSpeedMultiplier += 0.1f;
		_animationHandler.IncRunningAnimationSpeed(_runningAnimSpeedMultiplier);
	}

	/// <summary>
	/// Emits one particle now and lets Update emit one per frame for 11 more frames.
	/// </summary>
	public void OnLeftFootDown()
	{
		if(_dustEnabled && _dustParticleDelay < 0)
		{
			_particleParms.position = RunningDustLeft.transform.position;
			RunningDustLeft.Emit(_particleParms, 1);

			_leftFootDustCnt = 12;
		}
	}

	public void OnRightFootDown()
	{
		if(_dustEnabled && _dustParticleDelay < 0)
		{
			_particleParms.position = RunningDustRight.transform.position;
			RunningDustRight.Emit(_particleParms, 1);

			_rightFootDustCnt = 12;
		}
	}

	public void OnKilled()
	{
		GameController.Instance.TriggerGameOver();
	}

   	public void OnNextMoveReady()
   	{
		_canTestForNextInput = true;
   	}

   	/// <summary>
   	/// Steps toward the target lane at MoveSpeed units per second; the target's y is replaced by
   	/// the current y so the move is horizontal only.
   	/// </summary>
   	private void moveSprite()
   	{
      	float fMoveSpeed = MoveSpeed * Time.deltaTime;

      	_targetMovePos.y = transform.position.y;

      	transform.position = Vector2.MoveTowards(transform.position, _targetMovePos, fMoveSpeed);
      

      	float distToTargetPos = Vector3.Distance(transform.position, _targetMovePos);

      	// Tilt fades as the target nears, e.g. 0.5 units away gives sin(π/4) ≈ 0.71, so about 71%
      	// of the lean remains; at 1 unit or more, the full lean.
      	float angularForwardAmt = Mathf.Sin(distToTargetPos * Mathf.PI * 0.5f);

      	Vector3 angularAmount = Vector3.Lerp(_rotateAngle, Vector3.zero, 1.0f - angularForwardAmt);
      	Hank.localEulerAngles = angularAmount;

      	// Below 0.4 units the next input may be queued; at 0.01 or less the position snaps, the
      	// lean clears and the state goes back to Running.
      	if(distToTargetPos < 0.4f)
      	{
         	_canTestForNextInput = true;

         	if(distToTargetPos <= 0.01f)
         	{
            	transform.position = _targetMovePos;
            	Hank.localEulerAngles = Vector3.zero;
            	CurrentState = State.Running;
         	}
      	}
   	}
   
   	/// <summary>
   	/// Swipes win over keys; left and right are queued only if a lane exists that way, up and down
   	/// always.
   	/// </summary>
   	private void testForNextInput(SwipeHandler.SwipeDirection swipeDirection)
   	{
		if(swipeDirection != SwipeHandler.SwipeDirection.None)
		{
			if(swipeDirection == SwipeHandler.SwipeDirection.Left)
			{
				if(CurrentLane > 0)
				{
					NextMove = QueuedMovement.Left;
				}
			}
			else if(swipeDirection == SwipeHandler.SwipeDirection.Right)
			{
				if(CurrentLane < 2)
				{
					NextMove = QueuedMovement.Right;
				}
			}
			else if(swipeDirection == SwipeHandler.SwipeDirection.Up)
			{
				NextMove = QueuedMovement.Up;
			}
			else if(swipeDirection == SwipeHandler.SwipeDirection.Down)
			{
				NextMove = QueuedMovement.Down;
			}

			return;
		}

		if(Input.GetKeyDown("left"))
      	{
			if(CurrentLane > 0)
			{
				NextMove = QueuedMovement.Left;
			}
		}
		else if(Input.GetKeyDown("right"))
		{
			if(CurrentLane < 2)
			{
				NextMove = QueuedMovement.Right;
			}
      	}
		else if(Input.GetKeyDown("up"))
		{
			NextMove = QueuedMovement.Up;
		}
		else if(Input.GetKeyDown("down"))
		{
			NextMove = QueuedMovement.Down;
		}
   	}
   
   	/// <summary>
   	/// Returns true even at an edge lane, so the swipe still counts as handled and clears any
   	/// queued move.
   	/// </summary>
   	private bool testForHorizontalInput(SwipeHandler.SwipeDirection swipeDirection)
	{
		if(swipeDirection == SwipeHandler.SwipeDirection.Left)
		{
			_canTestForNextInput = false;

			if(CurrentLane > 0)
			{
				moveLeft();
			}

			return true;
		}
		else if(swipeDirection == SwipeHandler.SwipeDirection.Right)
		{
			_canTestForNextInput = false;

			if(CurrentLane < 2)
			{
				moveRight();
			}

			return true;
		}

		if(Input.GetKeyDown("left"))
      	{
			_canTestForNextInput = false;

			if(CurrentLane != 0)
			{
				moveLeft();
			}

			return true;
		}
		else if(Input.GetKeyDown("right"))
		{
			_canTestForNextInput = false;

			if(CurrentLane != 2)
			{
				moveRight();
			}

			return true;
      	}
      
		return false;
   	}
   
   	/// <summary>
   	/// Index is clamped to 0, and the lean and target are set for moveSprite to play out.
   	/// </summary>
   	private void moveLeft()
   	{
      	CurrentState = State.Moving;

      	if(--CurrentLane < 0)
      	{
         	CurrentLane = 0;
      	}

      	_rotateAngle = new Vector3(0.0f, -25.0f, 5.0f);
      	Hank.localEulerAngles = _rotateAngle;

      	_targetMovePos = LanePositions[CurrentLane];
   	}

   	private void moveRight()
   	{
      	CurrentState = State.Moving;


      	if(++CurrentLane > 2)
      	{
         	CurrentLane = 2;
      	}

      	_rotateAngle = new Vector3(0.0f, 25.0f, -5.0f);
      	Hank.localEulerAngles = _rotateAngle;

      	_targetMovePos = LanePositions[CurrentLane];
   	}
   
   	private bool testForJumpOrSlide(SwipeHandler.SwipeDirection swipeDirection)
   	{
		if(swipeDirection == SwipeHandler.SwipeDirection.Up)
		{
			jump();
			return true;
		}
		else if(swipeDirection == SwipeHandler.SwipeDirection.Down)
		{
			slide();
			return true;
		}

		if(Input.GetKeyDown("up"))
		{
			jump();
			return true;
		}
		else if(Input.GetKeyDown("down"))
		{
			slide();
			return true;
		}   

      	return false;
   	}
   	
   	/// <summary>
   	/// The jump itself comes from Rigidbody velocity; the shadow and zombie hit areas stay off
   	/// until landing.
   	/// </summary>
   	private void jump()
   	{
		_isJumping = true;
		
      	_rightFootDustCnt = 0;
      	_leftFootDustCnt = 0;

      	_dustParticleDelay = 2;

      	_animationHandler.PlayJump();

      	_body.velocity = Vector3.up * JumpSpeed;

		_blobShadowOnCnt = 5.0f;
		BlobShadow.SetActive(false);

		GameController.ZombieHandler.EnableHitAreas(false);
   	}
   	
   	/// <summary>
   	/// Switches to the sliding collider and tells GameController the lane; the IsSliding setter
   	/// switches back at the end.
   	/// </summary>
   	private void slide()
   	{
		_isSliding = true;
		
      	_rightFootDustCnt = 0;
      	_leftFootDustCnt = 0;

      	_dustParticleDelay = 2;

		RunningCollider.enabled = false;
		SlidingCollider.enabled = true;

		GameController.PlayerSliding(CurrentLane);

      	_animationHandler.PlaySliding();
   	}

	/// <summary>
	/// Runs once per frame after death; _currentLerpTime is clamped to _lerpTime so k ends at
	/// exactly 1.
	/// </summary>
	private void reduceSpeed()
	{
		_currentLerpTime += Time.deltaTime;
		if (_currentLerpTime > _lerpTime) 
		{
			_currentLerpTime = _lerpTime;
		}

		// Ease-in curve: with T = 0.3 and t = 0.15, k = 1 − cos(π/4) ≈ 0.29, so a speed of −10
		// becomes about −7.1.
		float k = 1-Mathf.Cos(_currentLerpTime/_lerpTime *Mathf.PI*0.5f);

		GameController.Speed = Mathf.Lerp(_killedSpeed, STILL, k);

		if(k >= 1.0f)
		{
			enabled = false;
		}
	}
}
