/*
 * A short-lived pickup effect that shows its sprite just below and ahead of where a coin was
 * collected and plays a sound at the pitch CoinHandler passes in. After 0.02 s the sprite is
 * hidden, but the object stays active until the sound finishes; it then deactivates and frees its
 * pool slot. PreInit must run before Init.
 */
using UnityEngine;

namespace Collectables
{
    public class CollectedCoin : MonoBehaviour
    {
        [HideInInspector] public int id;
        private SpriteRenderer _renderer;
        private AudioSource _sfx;

        private float _displayCnt;

        [HideInInspector] public CoinHandler Owner;

        public void PreInit()
        {
            _renderer = GetComponent<SpriteRenderer>();
            _sfx = GetComponent<AudioSource>();
        }

        public void Init(Vector3 pos, float pitch)
        {
            pos.y -= 1.2f;
            pos.z += 0.8f;
            transform.position = pos;
            _displayCnt = 0f;

            gameObject.SetActive(true);

            _renderer.enabled = true;

            _sfx.pitch = pitch;
            _sfx.Play();
        }

        private void Update()
        {
            _displayCnt += Time.deltaTime;
            if(_displayCnt > .02f)
            {
                if (_renderer.enabled)
                {
                    _renderer.enabled = false;
                }

                //once done
                if (!_sfx.isPlaying)
                {
                    gameObject.SetActive(false);
                    Owner.ReturnCollectedCoinToPool(id);
                }
            }

        }

    }
}
