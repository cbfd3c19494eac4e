/*
 * Handles what enters a jump trigger. Objects on layer 9 report to GameController through
 * PlayerHitJumpCollider, and any other collider that has a ZombieSkinnedMesh on itself or a parent
 * stuns that zombie.
 */
using UnityEngine;

namespace Obstacles
{
    public class JumpCollider : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == 9)
            {
                GameController.Instance.PlayerHitJumpCollider();
            }
            else
            {
               // GetComponentInParent checks this object and then its ancestors, so a collider on
               // a zombie's child object still finds it.
               Baddies.ZombieSkinnedMesh zombie = other.GetComponentInParent<Baddies.ZombieSkinnedMesh>();
               if (zombie != null)
               {
                   zombie.Stunned();   
               }
            }
        }
    }
}
