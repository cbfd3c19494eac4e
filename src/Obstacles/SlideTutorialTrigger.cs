/*
 * Shows the slide arrows and arms the trigger only on a first play.
 */
using UnityEngine;
using DG.Tweening;
using Data;

namespace Obstacles
{
	public class SlideTutorialTrigger : MonoBehaviour
	{
		public GameObject LeftArrow;
		public GameObject RightArrow;

		void Start()
		{
			bool flag = DataManager.Data.IsFirstPlay;
			LeftArrow.SetActive(flag);
			RightArrow.SetActive(flag);
			GetComponent<BoxCollider>().enabled = flag;
		}

		void OnTriggerEnter(Collider other)
		{
			GameController.Instance.Player.SlideTutorialTriggered = true;
			// Disabling the collider makes the trigger fire only once. The arrows hide a second
			// later, and the true argument makes that delay ignore time scale.
			GetComponent<BoxCollider>().enabled = false;

			DOVirtual.DelayedCall(1f, () =>
			{
				LeftArrow.SetActive(false);
				RightArrow.SetActive(false);
			}, true);
		}
	}
}
