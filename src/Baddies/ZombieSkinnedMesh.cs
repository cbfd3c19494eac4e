/*
 * Drives one pooled zombie during the game. PreInit caches its components once. Each reuse then
 * goes through Init, which dresses the zombie, resets its state, copies the run speed and hit-area
 * setting from Owner and activates it. Dispose deactivates it, clears its physics and returns its
 * id to Owner's pool. Mainloop scales its motion by Time.deltaTime, so it expects one call per
 * frame; it moves the zombie along its forward axis and ends its life when the dying timer expires
 * or when it passes z -5. Hitting the player, Killed and Stunned each change the animation, the
 * speed and the hit area.
 */
using UnityEngine;

namespace Baddies
{
    public class ZombieSkinnedMesh : MonoBehaviour
    {
        // References
        [HideInInspector] public int id;
        public GameObject Body;
        public GameObject Head;
        public GameObject Hair;
        private Renderer _bodyRenderer;
        private Renderer _headRenderer;
        private Renderer _hairRenderer;
        private Collider _hitArea;
        private Rigidbody _body;
        public AudioSource SFXSource;
        // Variables
        [HideInInspector] public bool IsAlive;
        private bool _isDying;
        private float _dyingCnt;
        public float RunSpeed = 18f;
        private bool _hitPlayer;
        private float _attackWalkBackDistance;
        private Vector3 _targetMovePos;
        private bool _moveHorizontallyFlag;
        private bool _moveLeft;
        /// <summary>
        /// Upward impulse given in Killed, once the body is no longer kinematic.
        /// </summary>
        private Vector3 _force = new Vector3(0f, 0.7f, 0f);
        // Animation
        private Animator _animator;
        private int _hash_Action;
        [HideInInspector] public ZombieHandler Owner;


        public void PreInit()
        {
            _bodyRenderer = Body.GetComponent<Renderer>();
            _headRenderer = Head.GetComponent<Renderer>();
            _hairRenderer = Hair.GetComponent<Renderer>();
            _hitArea = GetComponent<Collider>();
            _body = GetComponent<Rigidbody>();

            _animator = GetComponent<Animator>();
            _hash_Action = Animator.StringToHash("Action");
        }


        public void Init(Vector3 pos, MaterialPropertyBlock hairColour, MaterialPropertyBlock face,
            MaterialPropertyBlock clothes)
        {
            _hairRenderer.SetPropertyBlock(hairColour);
            _headRenderer.SetPropertyBlock(face);
            _bodyRenderer.SetPropertyBlock(clothes);

            // Dispose hides pooled objects from the hierarchy; this line shows the object again.
            gameObject.hideFlags = HideFlags.None;
            _animator.SetInteger(_hash_Action, 0);
            _hitArea.enabled = Owner.HitAreaEnabled;
            _hitPlayer = false;
            IsAlive = true;
            _isDying = false;
            _moveHorizontallyFlag = false;
            RunSpeed = Owner.RunSpeed;
            // The body stays kinematic while the zombie runs, so physics does not move it. Only
            // Killed releases it.
            _body.isKinematic = true;
            transform.position = pos;
            gameObject.SetActive(true);
        }

        public void Dispose()
        {
            gameObject.SetActive(false);
            gameObject.hideFlags = HideFlags.HideInHierarchy;
            // Clears the velocity and rotation left over from a kill, so the next Init starts the
            // zombie upright and still.
            _body.velocity = Vector3.zero;
            _body.angularVelocity = Vector3.zero;
            _body.rotation = Quaternion.identity;
            Owner.ReturnToPool(id);
        }

        public void EnableHitArea(bool enabled = true)
        {
            _hitArea.enabled = enabled;
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only colliders on layer 9 count here. While the player is sliding this trigger does
            // nothing, and Killed, called from the slide collider, handles that case instead.
            if (other.gameObject.layer == 9) {
                if (Owner.GameController.Player.IsSliding) return;
                if (transform.position.z > 0.4f) return;
                _hitPlayer = true;

                Owner.PlayAttackSFX();
                // If the player is already dead, the zombie plays Action 4 and backs off to 2.2,
                // and returns without reporting a second kill. Otherwise there is a 30% chance of
                // a punch, which backs off to 1.2, and a 70% chance of a bite, which backs off to
                // 1, before PlayerKilledByZombie is called.
                if (!Owner.GameController.Player.IsAlive)
                {
                    _animator.SetInteger(_hash_Action, 4);
                    _attackWalkBackDistance = 2.2f;
                    return;
                } else
                {
                    if (Random.value < 0.3f)
                    {
                        _animator.SetInteger(_hash_Action, 1); // Punch
                        _attackWalkBackDistance = 1.2f;
                    }
                    else
                    {
                        _animator.SetInteger(_hash_Action, 2); // Bite
                        _attackWalkBackDistance = 1f;
                    }
                }

                GameController.Instance.PlayerKilledByZombie();
            }
        }

        public void OnPunchLanded()
        {
            Owner.PunchSFX.Play();
        }

        public void OnBiting()
        {
            Owner.PlayBittenSFX();
        }

        public void OnCollided()
        {
            Owner.ZombieCollided(transform.position);
        }

        public void Killed()
        {
            // Only has an effect while the player is sliding; otherwise nothing changes.
            if (!Owner.GameController.Player.IsSliding) return;
            _animator.SetInteger(_hash_Action, 5);
            IsAlive = false;
            _isDying = true;
            // The zombie spends 1.3 s dying before Mainloop reports ZombieKilled and disposes it.
            _dyingCnt = 1.3f;
            _hitArea.enabled = false;
            _body.isKinematic = false;
            _body.AddForce(_force, ForceMode.Impulse);
            // Mainloop adds forward times RunSpeed, so a negative value sends the body against its
            // forward direction at the game's speed.
            RunSpeed = -GameController.Instance.Speed;
            Owner.PunchSFX.Play();
            Owner.ZombieCollided(transform.position);
            SFXSource.clip = Owner.GetHurtSFX();
            SFXSource.Play();
        }

        /// <summary>
        /// If it is already dying, the stun is skipped; Mainloop reports the kill when its timer ends.
        /// A lane change in progress stops, so it cannot turn the hit area back on.
        /// </summary>
        public void Stunned()
        {
            if (_isDying) {
                return;
            }
            _animator.SetInteger(_hash_Action, 3);
            IsAlive = false;
            _hitArea.enabled = false;
            _moveHorizontallyFlag = false;
            // Unlike Killed, a stun keeps the positive game speed, with any negative value clamped
            // to 0.
            RunSpeed = GameController.Instance.Speed;
            if (RunSpeed < 0f) RunSpeed = 0f;
            SFXSource.clip = Owner.GetHurtSFX();
            SFXSource.Play();
        }

        /// <summary>
        /// Shifts the target x by one unit. A move left happens only when x is above 0, and a move
        /// right only when x is below 1. For example, at x 0 a left move does nothing, while a
        /// right move targets x 1. The hit area is switched off before either check is made.
        /// </summary>
        public void ChangeLanes(bool ShouldMoveLeft)
        {
            _moveLeft = ShouldMoveLeft;
            _hitArea.enabled = false;
            _targetMovePos = transform.position;
            if (_moveLeft)
            {
                if (_targetMovePos.x > 0)
                {
                    _targetMovePos.x -= 1;
                    _moveHorizontallyFlag = true;
                }
            } else
            {
                if (_targetMovePos.x < 1)
                {
                    _targetMovePos.x += 1;
                    _moveHorizontallyFlag = true;
                }
            }
        }

        public void Mainloop()
        {
            if (_hitPlayer)
            {
                // After a hit the zombie only steps against its forward direction while z is below
                // _attackWalkBackDistance, and then it stands still.
                if (transform.position.z < _attackWalkBackDistance) 
                    transform.position -= transform.forward*(RunSpeed*Time.deltaTime);
                return;
            }

            var deltaTime = Time.deltaTime;
            transform.position += transform.forward*(RunSpeed*deltaTime);

            if (_isDying)
            {
                _dyingCnt -= deltaTime;
                if (_dyingCnt <= 0f)
                {
                    Owner.ZombieKilled(transform.position);
                    Dispose();
                    return;
                }
            }

            // Past z -5 the zombie is removed and the player gains 500 points.
            if (transform.position.z < -5.0f)
            {
                Owner.GameController.IncScore(500);
                Dispose();
            } else
            {
                if (_moveHorizontallyFlag) moveHorizontally();
            }
        }

        public void moveHorizontally()
        {
            var speed = 4*Time.deltaTime;
            // Only x is targeted, because y and z follow the current position, so the forward run
            // continues during the sideways move.
            _targetMovePos.y = transform.position.y;
            _targetMovePos.z = transform.position.z;
            // The zombie moves sideways at 4 units per second, so a one-unit lane change takes
            // about 0.25 s.
            transform.position = Vector3.MoveTowards(transform.position, _targetMovePos, speed);
            // Within 0.01 of the target it snaps into place, ends the move and sets the hit area
            // back to Owner's setting.
            if (Vector3.Distance(transform.position, _targetMovePos) <= 0.01f)
            {
                transform.position = _targetMovePos;
                _moveHorizontallyFlag = false;
                _hitArea.enabled = Owner.HitAreaEnabled;
            }
        }
    }
}
