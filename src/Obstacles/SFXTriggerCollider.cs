/*
 * Plays the sound for any collider on layer 9; for other colliders, only while their z lies
 * strictly between 5 and 15.
 */
using UnityEngine;

namespace Obstacles
{
	public class SFXTriggerCollider : MonoBehaviour
	{
		public AudioSource SFX;

		void OnTriggerEnter(Collider other)
		{
			if(other.gameObject.layer == 9)
			{
				SFX.Play();
			}
			else
			{
				float z = other.transform.position.z;
				if (z < 15f && z > 5f)
				{
					SFX.Play();
				}
			}
		}
	}
}
