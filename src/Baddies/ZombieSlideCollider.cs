/*
 * Calls Killed on the parent zombie when a layer 9 collider enters this trigger; the parent is
 * looked up on first use and then cached.
 */
using UnityEngine;

namespace Baddies
{
    public class ZombieSlideCollider : MonoBehaviour
    {
        private ZombieSkinnedMesh _baddie;
    
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == 9) {
                if(_baddie == null) _baddie = GetComponentInParent<ZombieSkinnedMesh>();
                if(_baddie != null) _baddie.Killed();
            }
        }
    }
}
