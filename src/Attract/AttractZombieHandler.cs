/*
 * Dresses every title-screen zombie in Awake. One hair block, one face block and one clothes block
 * are created once. For each zombie in turn, setAppearance rewrites all three blocks with a random
 * hair colour and the next face and clothes frame numbers, and the blocks are then passed to that
 * zombie's Init. The two offset properties change their counters on every read, so each read gives
 * the next frame.
 */
using UnityEngine;

namespace Attract
{
    public class AttractZombieHandler : MonoBehaviour
    {
        // Game References
        public AttractZombie[] Zombies;

        /// <summary>
        /// The counter goes up by 2 before it is returned and wraps at 16. Starting from 0 the
        /// reads give 2, 4, 6 … 14, then 0, so faces cycle through eight even frames and the first
        /// zombie gets frame 2.
        /// </summary>
        public int ZombieFaceTextureOffset
        {
            get
            {
                _zombieFaceTextureOffset += 2;
                if (_zombieFaceTextureOffset >= 16) _zombieFaceTextureOffset = 0;
                return _zombieFaceTextureOffset;
            }
        }

        /// <summary>
        /// The counter goes down before it is returned. From 0 it wraps straight to 15, then counts
        /// 14 down to 0, so clothes cycle through all sixteen frames.
        /// </summary>
        public int ZombieClothesTextureOffset
        {
            get
            {
                if (--_zombieClothesTextureOffset < 0) _zombieClothesTextureOffset = 15;
                return _zombieClothesTextureOffset;
            }
        }

        private MaterialPropertyBlock _clothesPropertyBlock;
        private MaterialPropertyBlock _facePropertyBlock;
        private MaterialPropertyBlock _hairPropertyBlock;
        private int _zombieFaceTextureOffset;
        private int _zombieClothesTextureOffset;
        public Gradient HairColour;
        private float _spawnTime;


        private void Awake()
        {
            _clothesPropertyBlock = new MaterialPropertyBlock();
            _facePropertyBlock = new MaterialPropertyBlock();
            _hairPropertyBlock = new MaterialPropertyBlock();
            foreach (var zombie in Zombies)
            {
                setAppearance();
                zombie.Init(_hairPropertyBlock, _facePropertyBlock, _clothesPropertyBlock);
            }
        }

        private void setAppearance()
        {
            // Random.value lies between 0 and 1, which covers the full time range of the gradient.
            _hairPropertyBlock.SetColor("_HairColour", HairColour.Evaluate(Random.value));
            _facePropertyBlock.SetFloat("_Frame", ZombieFaceTextureOffset);
            _clothesPropertyBlock.SetFloat("_Frame", ZombieClothesTextureOffset);
        }
    }
}
