/*
 * A pooled explosion: Init restarts a five-second lifetime, shows it, plays its sound and fires a
 * camera impulse.
 */
using UnityEngine;
using Cinemachine;


namespace Effects
{
	public class Explosion : MonoBehaviour
	{
		[HideInInspector]
		public int id;

		public float LifeTime;

		public AudioSource SFX;

		public CinemachineImpulseSource Impulse;

		public void Init()
		{
			LifeTime = 5f;
			gameObject.SetActive(true);
			SFX.Play();
			Impulse.GenerateImpulse();
		}
	}
}
