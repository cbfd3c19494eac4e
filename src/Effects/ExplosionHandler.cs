/*
 * Keeps a pool of four explosions cloned from a template. After a 20-second wait it spawns one at
 * a WorldHandler position every 4 to 11 seconds, and it scrolls live explosions toward the camera
 * until their lifetime runs out.
 */
using UnityEngine;

using LevelHandler;

namespace Effects
{
	public class ExplosionHandler : MonoBehaviour
	{
		private int _numberOfExplosions = 4;

		public Explosion ExplosionRef;

		public AudioClip[] SFX;
		private int _sfxOffset;

		private Explosion[] _pool;
		/// <summary>
		/// One entry per pool slot: -1 means that explosion is in use, and any other value means it
		/// is free.
		/// </summary>
		private int[] _poolOffsets;

		private float _explosionTriggerCountdown;

		private WorldHandler _worldHandler;

		[HideInInspector]
		public float RunSpeed;

		#region UnityLifeCycle
		void Awake()
		{
			_pool = new Explosion[_numberOfExplosions];
			_poolOffsets = new int[_numberOfExplosions];

			for (int i = 0; i != _numberOfExplosions; i++)
			{
				GameObject expGo = Instantiate(ExplosionRef.gameObject);
				expGo.hideFlags = HideFlags.HideInHierarchy;
				expGo.SetActive(false);

				Explosion exp = expGo.GetComponent<Explosion>();
				exp.id = i;
				_pool[i] = exp;
				_poolOffsets[i] = i;
			}

			// The template is destroyed once it has been cloned; only the hidden clones are used.
			Destroy(ExplosionRef.gameObject);
		}	
		#endregion UnityLifeCycle

		public void Init(WorldHandler worldHandler)
		{
			_worldHandler = worldHandler;

			_explosionTriggerCountdown = 20f;
			// Update stays off after Init until something enables this component.
			enabled = false;
		}

		public void RequestExplosion(Vector3 pos)
		{
			Explosion exp = getExplosionFromPool();
			// The pool returns null when all four explosions are busy, and the request is dropped.
			if(exp != null)
			{
				pos.y += .5f;
				exp.transform.position = pos;
				exp.SFX.clip = SFX[_sfxOffset];
				exp.Init();

				// Cycles through the clips: with three clips, successive explosions use clips 0,
				// 1, 2, 0 and so on.
				if (++_sfxOffset == SFX.Length)
				{
					_sfxOffset = 0;
				}
			}
		}

		public void ReturnToPool(int id)
		{
			_poolOffsets[id] = id;
		}

		void Update()
		{
			float dTime = Time.deltaTime;

			_explosionTriggerCountdown -= dTime;

			if(_explosionTriggerCountdown <= 0)
			{
				// This is the int overload, so the next delay is a whole number of seconds from 4
				// to 11.
				_explosionTriggerCountdown = Random.Range(4, 12);

				Vector3 pos = _worldHandler.GetExplosionPosition(); 
				// Zero means no segment is in range, so no explosion spawns this time.
				if(pos != Vector3.zero)
				{
					RequestExplosion(pos);
				}
			}
			

			for (int i = 0; i != _numberOfExplosions; i++)
			{
				if (_poolOffsets[i] == -1)
				{
					Explosion exp = _pool[i];
					Vector3 pos = exp.transform.position;
					pos.z -= RunSpeed;

					exp.LifeTime -= dTime;

					if(exp.LifeTime <= 0f)
					{
						exp.gameObject.SetActive(false);
						ReturnToPool(i);
					}
					else
					{
						exp.transform.position = pos;
					}
				}
			}
		}

		private Explosion getExplosionFromPool()
		{
			for (int i = 0; i != _numberOfExplosions; i++)
			{
				if (_poolOffsets[i] != -1)
				{
					_poolOffsets[i] = -1;
					return _pool[i];
				}
			}

			return null;
		}
	}
}
