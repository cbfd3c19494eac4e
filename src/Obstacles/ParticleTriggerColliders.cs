/*
 * Plays the particle effect whenever any collider enters this trigger, whatever its layer.
 */
using UnityEngine;

namespace Obstacles
{
	public class ParticleTriggerColliders : MonoBehaviour
	{
		public ParticleSystem PFX;

		void OnTriggerEnter(Collider other)
		{
			PFX.Play();
		}
	}
}
