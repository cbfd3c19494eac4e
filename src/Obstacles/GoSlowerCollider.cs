/*
 * Any collider entering this trigger calls GameController's SlidingSpeedBoostComplete, whatever
 * its layer.
 */
using UnityEngine;

namespace Obstacles
{
    public class GoSlowerCollider : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            GameController.Instance.SlidingSpeedBoostComplete();
        }
    }
}
