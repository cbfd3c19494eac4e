/*
 * The first collider to enter sets the player's JumpTutorialTriggered, and this BoxCollider is
 * then disabled so the trigger fires only once.
 */
using UnityEngine;

namespace Obstacles
{
    public class JumpTutorialTrigger : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            GameController.Instance.Player.JumpTutorialTriggered = true;
            this.GetComponent<BoxCollider>().enabled = false;
        }
    }
}
