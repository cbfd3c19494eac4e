/*
 * Tells the player a jump trigger was hit when a layer 9 collider enters.
 */
using UnityEngine;

namespace Obstacles
{
	public class ShouldJumpTrigger : MonoBehaviour
	{
		void OnTriggerEnter(Collider other)
		{
			if(other.gameObject.layer == 9)
			{
				GameController.Instance.Player.ShouldTriggerJumpHit();
			}
		}
	}
}
