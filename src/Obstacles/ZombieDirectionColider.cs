/*
 * Makes any zombie whose collider enters switch lanes, moving left when ShouldMoveLeft is set.
 */
using UnityEngine;
using Baddies;

namespace Obstacles
{
	public class ZombieDirectionColider : MonoBehaviour
	{
		public bool ShouldMoveLeft;

		void OnTriggerEnter(Collider other)
		{
			ZombieSkinnedMesh z = other.GetComponentInParent<ZombieSkinnedMesh>();
			if(z != null)
			{
				z.ChangeLanes(ShouldMoveLeft);
			}
		}

	}
}
