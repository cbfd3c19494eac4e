/*
 * A pooled coin that CoinHandler places on a segment and animates, and whose triggers choose
 * between collection and a vertical bob. Entering a layer-9 collider hides the coin and passes its
 * id and world position to the owner, which frees the pool slot. Entering a layer-20 collider
 * starts a bob that CoinHandler.Update advances through IncVerticalOffset.
 */
using UnityEngine;

namespace Collectables
{
    public class Coin : MonoBehaviour
    {
        [HideInInspector] public int id;
        [HideInInspector] public CoinHandler Owner;

        public bool IsMovingVertically;
        public float VerticalOffset;
        public float DefaultYPos;
        private float _vertSpeed = 1.4f;

        public void Init(Vector3 pos, Transform parent)
        {
            transform.SetParent(parent);
            // Raises the coin 0.3 above the requested height and stores that height as the base
            // for bobbing.
            pos.y += 0.3f;
            DefaultYPos = pos.y;
            transform.localPosition = pos;
            transform.localEulerAngles = Vector3.zero;

            IsMovingVertically = false;
            VerticalOffset = 0;


            gameObject.SetActive(true);
        }

        public void Dispose()
        {
            transform.SetParent(null);
            gameObject.SetActive(false);

            Owner.ReturnToPool(id);
        }

        public void IncVerticalOffset(float delta)
        {
            // At 1.4 per second the offset passes 1 after about 0.72 s, which ends the bob and
            // resets it to the start of the curve.
            VerticalOffset += _vertSpeed * delta;
            if (VerticalOffset > 1f)
            {
                VerticalOffset = 0f;
                IsMovingVertically = false;
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == 9)
            {
                transform.SetParent(null);
                gameObject.SetActive(false);

                Owner.Collected(id, transform.position);
            }
            else if(other.gameObject.layer == 20)
            {
                // A second layer-20 contact during a bob does not restart it.
                if (!IsMovingVertically)
                {
                    VerticalOffset = 0f;
                }
                IsMovingVertically = true;
            }
        }
    }
}
