/*
 * A collectable letter that CoinHandler places on a segment; only its Glow child spins. Touching
 * any collider, with no layer check, detaches and hides the letter and reports the collection.
 * Dispose hides it without telling the owner.
 */
using UnityEngine;

namespace Collectables
{
    public class Letter : MonoBehaviour
    {
        public CoinHandler.LetterTypes LetterType;
        public Transform Glow;

        [HideInInspector] public CoinHandler Owner;

        public float RotateSpeed = 2f;
        private Vector3 _rot = new Vector3(0, 90f, 270f);


        public void Rotate(float delta)
        {
            _rot.x += RotateSpeed * delta;
            Glow.localEulerAngles = _rot;
        }

        public void Init(Vector3 pos, Transform parent)
        {
            // Keeps the world position while reparenting, then sets the world position directly.
            transform.SetParent(parent,true);
            transform.position = pos;

            gameObject.SetActive(true);
        }

        public void Dispose()
        {
            transform.SetParent(null);
            gameObject.SetActive(false);
        }

        private void OnTriggerEnter(Collider other)
        {
            transform.SetParent(null);
            gameObject.SetActive(false);

            Owner.LetterCollected();
        }
    }
}
