/*
 * Gives one title-screen zombie its look and running pose. The handler calls Init, which reads the
 * head, hair and body renderers, applies the three property blocks it is given, sets the
 * Animator's Action parameter to 10 and activates the object. When SetSpecificFrame is on, the
 * animator speed is zeroed and the run clip is played at AnimOffset, so the zombie holds that one
 * frame. While the component is enabled, Update replays the same frame.
 */
using UnityEngine;

namespace Attract
{
    public class AttractZombie : MonoBehaviour
    {
        // References
        [HideInInspector] public int id;
        public GameObject Head;
        public GameObject Hair;
        public GameObject Body;
        private Renderer _bodyRenderer;
        private Renderer _headRenderer;
        private Renderer _hairRenderer;

        /// <summary>
        /// Normalized time into the run clip, from 0 to 1, where the held pose is taken. The
        /// default 0.1 is a tenth of the way through.
        /// </summary>
        [Range(0f, 1f)] public float AnimOffset = 0.1f;
        // Animation
        private Animator _animator;
        /// <summary>
        /// Hash of the Action parameter, computed once in Init so that SetInteger does not look the
        /// name up on each call.
        /// </summary>
        private int _hash_Action;
        public bool SetSpecificFrame;


        private void Start()
        {
            enabled = false;
        }

        public void Init(MaterialPropertyBlock hairColour, MaterialPropertyBlock face, MaterialPropertyBlock clothes)
        {
            _bodyRenderer = Body.GetComponent<Renderer>();
            _headRenderer = Head.GetComponent<Renderer>();
            _hairRenderer = Hair.GetComponent<Renderer>();
            _hairRenderer.SetPropertyBlock(hairColour);
            _headRenderer.SetPropertyBlock(face);
            _bodyRenderer.SetPropertyBlock(clothes);
            _animator = GetComponent<Animator>();
            _hash_Action = Animator.StringToHash("Action");
            _animator.SetInteger(_hash_Action, 10);
            gameObject.SetActive(true);
            if (SetSpecificFrame)
            {
                // At speed 0 the clip never advances, so Play leaves the zombie fixed on the
                // AnimOffset frame.
                _animator.speed = 0f;
                _animator.Play("zombie_run_inPlace_optimized", 0, AnimOffset);
                enabled = true;
            } else enabled = false;
        }


        private void Update()
        {
            _animator.Play("zombie_run_inPlace_optimized", 0, AnimOffset);
        }
    }
}
