/*
 * Any collider entering this trigger calls GameController's SlidingSpeedBoost.
 */
using UnityEngine;

namespace Obstacles
{
    public class GoFasterCollider : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            GameController.Instance.SlidingSpeedBoost();
        }
    }
}
