/*
 * A layer 9 collider reports a slide-collider hit to GameController; any other collider stuns the
 * zombie in its parents, if it has one.
 */
using UnityEngine;
using Baddies;

namespace Obstacles
{
	public class SlideCollider : MonoBehaviour
	{
		void OnTriggerEnter(Collider other)
		{
			if (other.gameObject.layer == 9)
			{
				GameController.Instance.PlayerHitSlideCollider();
			}
			else
			{
				ZombieSkinnedMesh z = other.GetComponentInParent<ZombieSkinnedMesh>();
				if(z != null)
				{
					z.Stunned();
				}
			}
		}
	}
}
