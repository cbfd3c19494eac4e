/*
 * Keeps a fixed pool of sixteen zombie instances, spawns them on a countdown into one of three
 * lanes, and drives the Mainloop of every zombie that is in use from its own Update. Each zombie's
 * slot in _poolOffsets holds -1 while the zombie is out and its own index while it is free.
 * getZombieFromPool claims the lowest free slot and ReturnToPool frees it again. The handler also
 * owns four recycled kill-particle systems and rotating sound sources that zombies trigger through
 * the event methods. Awake leaves the component disabled, so Init must be called to reset timers
 * and speeds and to switch Update on; GameController must be set before that, because enabling the
 * component subscribes to its events.
 */
using UnityEngine;

namespace Baddies
{
    public class ZombieHandler : MonoBehaviour
    {
        /// <summary>
        /// Template zombies that Awake clones into the pool and then destroys; the array must hold
        /// at least one entry.
        /// </summary>
        public ZombieSkinnedMesh[] Zombies;
        private ZombieSkinnedMesh[] _zombiePool;
        /// <summary>
        /// Per-slot pool state: -1 means the zombie in that slot is active, and any other value
        /// (its own index) means the slot is free.
        /// </summary>
        private int[] _poolOffsets;
        private const int _maxZombies = 16;


        private MaterialPropertyBlock _clothesPropertyBlock;
        private MaterialPropertyBlock _facePropertyBlock;
        private MaterialPropertyBlock _hairPropertyBlock;
        private int _zombieFaceTextureOffset;
        private int _zombieClothesTextureOffset;

        public Gradient HairColour;

        /// <summary>
        /// Each read advances the counter before returning it, so successive reads give 1, 2, ...
        /// 15, then 0, cycling through sixteen face frames.
        /// </summary>
        public int ZombieFaceTextureOffset
        {
            get
            {
                if (++_zombieFaceTextureOffset == _maxZombies)
                {
                    _zombieFaceTextureOffset = 0;
                }
                return _zombieFaceTextureOffset;
            }
        }

        /// <summary>
        /// Each read counts down: from its initial 0 the first read wraps to 15, then gives 14, 13,
        /// ... 0, so clothes step through frames in the opposite direction to faces.
        /// </summary>
        public int ZombieClothesTextureOffset
        {
            get
            {
                if (--_zombieClothesTextureOffset < 0)
                {
                    _zombieClothesTextureOffset = 15;
                }
                return _zombieClothesTextureOffset;
            }
        }

        #region VFX
        [Header("VFX")]
        public ParticleSystem BloodParticles;
        public ParticleSystem KilledParticlesRef;
        private ParticleSystem[] _killedParticlesPool;
        private int _killedParticlesOffset; 
        #endregion

        #region SFX
        [Header("Attack SFX")]
        public AudioSource PunchSFX;
        public AudioSource[] AttackSFX;
        private int _attackSFXOffset;
        public AudioSource[] PlayerBittenSFX;
        private int _playerBittenSFXOffset;

        [Header("Hurt SFX")]
        public AudioClip[] HurtClips;
        private int _hurtClipsOffset;

        [Header("Killed SFX")]
        public AudioSource[] KilledSFX;
        private int _killedSFXOffset; 
        #endregion

        [HideInInspector] public GameController GameController;

        [HideInInspector] public int Lane;
        [HideInInspector] public bool ZombieSpawned;
        [HideInInspector] public bool HitAreaEnabled;
        [HideInInspector] public float RunSpeed = 18f;

        private float _spawnTime;
        private float _spawnTimeMaster;

        private bool _canSpawn;

        private void Awake()
        {
            int numOfZombies = Zombies.Length;

            //Zombies
            _zombiePool = new ZombieSkinnedMesh[_maxZombies];
            _poolOffsets = new int[_maxZombies];
            int j = 0;
            // Templates are used round-robin: with three templates, j runs 0,1,2,0,..., so
            // template 0 gets six copies and the other two get five each.
            for (int i = 0; i != _maxZombies; i++)
            {
                GameObject obj = Instantiate(Zombies[j].gameObject);
                obj.hideFlags = HideFlags.HideAndDontSave;
                obj.SetActive(false);
                var zombie = obj.GetComponent<ZombieSkinnedMesh>();
                zombie.id = i;
                zombie.Owner = this;
                zombie.PreInit();
                _zombiePool[i] = zombie;
                _poolOffsets[i] = i;

                if(++j == numOfZombies)
                {
                    j = 0;
                }
            }

            //set up property blocks for actual models
            foreach (var z in Zombies)
            {
                // The templates are only sources for cloning, so once the pool exists they are
                // removed and never appear in play.
                Destroy(z.gameObject);
            }
            _clothesPropertyBlock = new MaterialPropertyBlock();
            _facePropertyBlock = new MaterialPropertyBlock();
            _hairPropertyBlock = new MaterialPropertyBlock();


            //VFX
            _killedParticlesPool = new ParticleSystem[4];
            // Four kill-effect systems are created here, and ZombieKilled reuses them in turn.
            for (int i = 0; i != 4; i++)
            {
                GameObject obj = Instantiate(KilledParticlesRef.gameObject);
                obj.SetActive(false);
                _killedParticlesPool[i] = obj.GetComponent<ParticleSystem>();
            }
            Destroy(KilledParticlesRef.gameObject);

            //Audio
            jumbleAudio(AttackSFX);
            jumbleAudio(PlayerBittenSFX);
            jumbleAudio(KilledSFX);

            // The component stays idle until Init; before a run starts, Update neither spawns
            // zombies nor ticks them.
            this.enabled = false;
        }

        public void OnEnable()
        {
            GameController.OnDifficultyChanged += OnDifficultyChanged;
            GameController.OnPlayerKilled += OnPlayerKilled;
        }

        public void OnDisable()
        {
            GameController.OnDifficultyChanged -= OnDifficultyChanged;
            GameController.OnPlayerKilled -= OnPlayerKilled;
        }

        /// <summary>
        /// Each difficulty step shortens the spawn interval by half a second and restarts the
        /// countdown at the new value, so 2 s becomes 1.5 s. The difficulty argument is not read.
        /// </summary>
        private void OnDifficultyChanged(GameController.DifficultySettings difficulty)
        {
            _spawnTimeMaster -= .5f;
            _spawnTime = _spawnTimeMaster;
        }

        /// <summary>
        /// Stops spawning and sets each living zombie that is in use to the world speed minus 8. It
        /// reads the slot state, so free pool entries are skipped.
        /// </summary>
        public void OnPlayerKilled()
        {
            _canSpawn = false;
            RunSpeed = GameController.Speed - 8f;
            //set all current zombies to have same speed as world speed
            int i = -1;
            while (++i != _maxZombies)
            {
                if (_poolOffsets[i] == -1)
                {
                    var zombie = _zombiePool[i];
                    if (zombie.IsAlive)
                    {
                        zombie.RunSpeed = RunSpeed;
                    }
                }
            }
        }
        /// <summary>
        /// Unlike OnPlayerKilled, this walks every pool slot and relies on IsAlive alone to decide
        /// which zombies get the extra unit of speed.
        /// </summary>
        public void BaseSpeedIncreased()
        {
            RunSpeed++;

            //set all current zombies to have same speed as world speed
            for (int i = 0; i != _maxZombies; i++)
            {
                var zombie = _zombiePool[i];
                if (zombie.IsAlive)
                {
                    zombie.RunSpeed++;
                }
            }
        }

        public void EnableHitAreas(bool enabled = true)
        {
            HitAreaEnabled = enabled;

            for(int i = 0; i != _maxZombies; i++)
            {
                _zombiePool[i].EnableHitArea(enabled);
            }
        }

        /// <summary>
        /// The spawn interval starts at 2 s, but the first spawn waits 3 s. Every pooled zombie, in
        /// use or not, gets the base speed of 18 before Update is switched on.
        /// </summary>
        public void Init()
        {
            _spawnTimeMaster = 2;
            _spawnTime = 3; //let pass run for a bit
            _canSpawn = true;
            HitAreaEnabled = true;
            RunSpeed = 18;

            for(int i = 0; i != _maxZombies; i++)
            {
                _zombiePool[i].RunSpeed = RunSpeed;
            }

            this.enabled = true;
        }

        /// <summary>
        /// Calls Dispose on all sixteen pooled zombies, whether or not they are active.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i != _maxZombies; i++)
            {
                _zombiePool[i].Dispose();
            }
        }

        /// <summary>
        /// Restores the slot's free marker; id must be the index that Awake assigned.
        /// </summary>
        public void ReturnToPool(int id)
        {
            _poolOffsets[id] = id;
        }

        #region Baddie Events
        public void PlayerKilled()
        {
            _canSpawn = false;
        }

        public void ZombieKilled(Vector3 pos)
        {
            //particles
            var particles = _killedParticlesPool[_killedParticlesOffset];
            particles.transform.position = pos;
            particles.gameObject.SetActive(true);
            particles.Play(true);
            if(++_killedParticlesOffset == 4)
            {
                _killedParticlesOffset = 0;
            }

            PlayKilledSFX();

            //needs to happen after everything above happens
            GameController.ZombieKilled(pos);
        }

        public void ZombieCollided(Vector3 pos)
        {
            // There is a single blood system; each collision moves it and calls Play again.
            BloodParticles.transform.position = pos;
            BloodParticles.Play();
        }

        public void PlayAttackSFX()
        {
            // Sources play in the shuffled order. After the last one the index wraps and the list
            // is reshuffled, so every source plays once per pass. The array must not be empty.
            AttackSFX[_attackSFXOffset].Play();
            if (++_attackSFXOffset == AttackSFX.Length)
            {
                _attackSFXOffset = 0;
                jumbleAudio(AttackSFX);
            }
        }

        public void PlayBittenSFX()
        {
            PlayerBittenSFX[_playerBittenSFXOffset].Play();
            if (++_playerBittenSFXOffset == PlayerBittenSFX.Length)
            {
                _playerBittenSFXOffset = 0;
                jumbleAudio(PlayerBittenSFX);
            }
        }
        public void PlayKilledSFX()
        {
            KilledSFX[_killedSFXOffset].Play();
            if (++_killedSFXOffset == KilledSFX.Length)
            {
                _killedSFXOffset = 0;
                jumbleAudio(KilledSFX);
            }
        }
        /// <summary>
        /// Clips are handed out in a fixed cyclic order with no reshuffle; HurtClips must not be
        /// empty.
        /// </summary>
        public AudioClip GetHurtSFX()
        {
            var clip = HurtClips[_hurtClipsOffset];
            if (++_hurtClipsOffset == HurtClips.Length)
            {
                _hurtClipsOffset = 0;
            }
            return clip;
        } 
        #endregion

        /// <summary>
        /// Pushes the next spawn back to 3 s from now without changing the base interval.
        /// </summary>
        public void AllLanesBlocked()
        {
            _spawnTime = 3f;
        }

        private void Update()
        {
            if (_canSpawn)
            {
                // When the countdown goes negative it resets to the base interval, and the
                // overshoot is not carried over.
                _spawnTime -= Time.deltaTime;
                if (_spawnTime < 0)
                {
                    _spawnTime = _spawnTimeMaster;
                    spawnZombie();
                }
            }
            //main loop

            for (int i = 0; i != _maxZombies; i++)
            {
                if (_poolOffsets[i] == -1)
                {
                    _zombiePool[i].Mainloop();
                }
            }
        }

        private void spawnZombie()
        {
            // The result is null when all sixteen slots are in use. The countdown has already been
            // reset by then, so that spawn opportunity is simply skipped.
            var z = getZombieFromPool();
            if(z != null)
            {
                ZombieSpawned = true;
                // The same three property blocks are rewritten before every spawn and passed to
                // the new zombie's Init.
                setAppearance();
                float zPos = GameController.WorldHandler.LastSegment.position.z;
                float xPos = 0;
                Lane = 1;
                // One roll picks the lane: below 0.3 gives lane 0 at x -1, above 0.7 gives lane 2
                // at x 1, and the remaining 40% keep lane 1 at x 0. Lane records the lane of the
                // most recent spawn.
                float roll = Random.value;
                if (roll < .3f)
                {
                    xPos = -1;
                    Lane = 0;
                }
                else if (roll > .7f)
                {
                    xPos = 1;
                    Lane = 2;
                }
                Vector3 pos = new Vector3(xPos, -.047f,  zPos);
                z.Init(pos, _hairPropertyBlock, _facePropertyBlock, _clothesPropertyBlock);
            }
        }

        private void setAppearance()
        {
             // The hair colour is sampled at a random point along the gradient, while the face and
             // clothes frames come from the two cycling counters.
             _hairPropertyBlock.SetColor("_HairColour", HairColour.Evaluate(Random.value));
             _facePropertyBlock.SetFloat("_Frame", ZombieFaceTextureOffset);
             _clothesPropertyBlock.SetFloat("_Frame", ZombieClothesTextureOffset);
        }

        private ZombieSkinnedMesh getZombieFromPool()
        {
            for (int i = 0; i != _maxZombies; i++)
            {
                if (_poolOffsets[i] != -1)
                {
                    _poolOffsets[i] = -1;
                    return _zombiePool[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Swaps each position with an index chosen at random from the whole array (the int
        /// overload of Random.Range excludes its upper bound). An empty array is left as it is.
        /// </summary>
        private void jumbleAudio(AudioSource[] obj)
        {
            for (int i = 0, size = obj.Length; i < size; i++)
            {
                var temp = obj[i];
                int rand = Random.Range(0, size);
                obj[i] = obj[rand];
                obj[rand] = temp;
            }
        }
    }
}
