/*
 * Plays the player's cough whenever any collider enters this trigger.
 */
using UnityEngine;

namespace Effects
{
	public class SmokeTrigger : MonoBehaviour
	{
		void OnTriggerEnter(Collider other)
		{
			GameController.Instance.Player.Cough.Play();
		}
	}
}
