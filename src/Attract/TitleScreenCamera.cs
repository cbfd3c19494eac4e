/*
 * Switches the title camera between two quality levels. High quality enables both image effects
 * and hard shadows and sets the far clip to 300. Low quality disables the effects, turns shadows
 * off and clips at 100. Start applies the saved setting, and the options handler's change event
 * reapplies it while this component is enabled.
 */
using UnityEngine;
using Data;
namespace Attract
{
    public class TitleScreenCamera : MonoBehaviour
    {
        public Camera Camera;
        public Light Light;
        public PrismEffects Prisim;
        public CameraFilterPack_Blur_Movie Blur;

        private void Start()
        {
            SetGraphicsQuality(DataManager.Data.AreGraphicsHigh);
        }

        private void OnEnable()
        {
            Options.OptionsHandler.OnGraphicsQualityChanged += SetGraphicsQuality;
        }

        private void OnDisable()
        {
            Options.OptionsHandler.OnGraphicsQualityChanged -= SetGraphicsQuality;
        }

        public void SetGraphicsQuality(bool isHighQuality)
        {
            // The early return keeps the low-quality settings below from overriding the high ones.
            if (isHighQuality) {
                Prisim.enabled = true;
                Blur.enabled = true;
                Light.shadows = LightShadows.Hard;
                Camera.farClipPlane = 300f;
                return;
            }
            Prisim.enabled = false;
            Blur.enabled = false;
            Light.shadows = LightShadows.None;
            Camera.farClipPlane = 100f;
        }
    }
}
