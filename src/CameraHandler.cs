using Cinemachine;
using Data;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A handler for the cameras/camera effects
/// </summary>
public class CameraHandler : MonoBehaviour
{
    public CinemachineVirtualCamera vcam_default;   // The default virutal camera
    public CinemachineVirtualCamera vcam_sliding;   // The sliding virtual camera
    public CinemachineVirtualCamera vcam_sliding_under; // The sliding under virtual camera
    public CinemachineVirtualCamera vcam_killed; // The player killed virtual camera

    public Light Light;

    [Space(10)]
    public GameObject BlobShadow;

    [Space(10)]
    public PrismEffects _prisim;    // The prisim script that adds a black and white look to the camera
    public CameraFilterPack_Drawing_Manga_FlashWhite MangaFlash;     // The flash effect object on death
    public CameraFilterPack_Blur_Movie Blur;    // The blur object on death

    private Tween _dutchTween;    // The running tween of the dutch angle back to 0

    /// <summary>
    /// Initialises variables
    /// </summary>
    private void Start()
    {
        // Disables the manga flash and movie blur effects
        MangaFlash.enabled = false;
        Blur.enabled = false;

        _prisim.secondaryLutLerpAmount = 0f;
        _prisim.enabled = DataManager.Data.AreGraphicsHigh;
    }

    /// <summary>
    /// Called upon being enabled
    /// Subscribes the SetGraphicsQuality method to the OptionsHandler.OnGraphicsQualityChanged event
    /// </summary>
    private void OnEnable()
    {
        Options.OptionsHandler.OnGraphicsQualityChanged += SetGraphicsQuality;
    }

    /// <summary>
    /// Called upon being disabled
    /// Unsubscribes the SetGraphicsQuality method to the OptionsHandler.OnGraphicsQualityChanged event
    /// </summary>
    private void OnDisable()
    {
        Options.OptionsHandler.OnGraphicsQualityChanged -= SetGraphicsQuality;
    }

    /// <summary>
    /// Checks whether the player wants higher or lower graphics
    /// </summary>
    /// <param name="isHighQuality"></param>
    public void SetGraphicsQuality(bool isHighQuality)
    {
        // Checks whether the prisim reference has been deleted
        if (_prisim == null)
        {
            // Unity's null check is also true for a destroyed component. The other references are
            // not checked.
            return;
        }

        // High quality
        if (isHighQuality)
        {
            // Enables the prisim script, blur script, turns shadows on, sets the far clip plane to 200, and disables the blob shadow
            _prisim.enabled = true;
            Blur.enabled = true;
            Light.shadows = LightShadows.Soft;
            vcam_default.m_Lens.FarClipPlane = 200f;
            BlobShadow.SetActive(false);
        }

        // Low quality
        else
        {
            // Disables the prisim and blur scripts, turns shadows off, sets the far clip plane to 100, and enables the blob shadow
            _prisim.enabled = false;
            Blur.enabled = false; 
            Light.shadows = LightShadows.None;
            vcam_default.m_Lens.FarClipPlane = 100f;
            BlobShadow.SetActive(true);
        }


        // Sets all virtual cameras so that they share the same far clip plane
        float fcp = vcam_default.m_Lens.FarClipPlane;
        // Copying the far clip plane keeps the draw distance the same when the blend moves to
        // another camera.
        vcam_sliding.m_Lens.FarClipPlane = fcp;
        vcam_killed.m_Lens.FarClipPlane = fcp;
        vcam_sliding_under.m_Lens.FarClipPlane = fcp;
    }



    /// <summary>
    /// Resets the camera handler to its initial state
    /// </summary>
    public void PreInit()
    {
        // Resets all virtual cameras to their default priority
        vcam_default.Priority = 10;
        vcam_sliding.Priority = 0;
        vcam_sliding_under.Priority = 0;
        vcam_killed.Priority = 0;
        _dutchTween?.Kill();
        vcam_sliding.m_Lens.Dutch = 0f;

        // Sets the secondary LUT to 0 -> the lerp between black and white to normal colours to 0
        _prisim.secondaryLutLerpAmount = 0f;

        // When graphics are high, this call enables Blur. The lines below must run after it so the
        // death and pause blur stays off until it is needed.
        SetGraphicsQuality(DataManager.Data.AreGraphicsHigh);


        // Disables the blur and manga flash effects
        Blur.Radius = 0f;
        Blur.enabled = false;
        MangaFlash.enabled = false;
    }



    /// <summary>
    /// Handles what happens to the virtual cameras upon the player beginning to slide
    /// </summary>
    public void StartSliding()
    {
        // Only switches to the sliding camera while the sliding under camera isn't active
        if (vcam_sliding_under.Priority != 10)
        {
            // Sets the priority of all virtual cameras so that the audio listener can pick up on the sliding camera
            vcam_default.Priority = 0;
            // A priority of 10 is what StartSliding reads as "active". If the value used by
            // StartSlidingUnder changes, this check no longer blocks the switch.
            vcam_sliding.Priority = 10;
        }
    }

    /// <summary>
    /// Handles what happens to the virtual cameras upon the player beginning to slide under something
    /// </summary>
    public void StartSlidingUnder()
    {
        vcam_default.Priority = 0;
        vcam_sliding.Priority = 0;
        // Sliding under wins over sliding. StartSliding will not take over again until EndSliding
        // or PreInit lowers this back to 0.
        vcam_sliding_under.Priority = 10;
    }


    /// <summary>
    /// Sets up the dutch angle, the angle of the camera left and right
    /// </summary>
    /// <param name="value"></param>
    public void SetUpDutchAngle(float value = 0f)
    {
        // Checks whether the value is valid, and whether the vcam already has a dutch angle being applied
        if (value != 0f && vcam_sliding.m_Lens.Dutch == 0f)
        {
            // The tilt is applied at once, then tweened back to 0 over 1.5 s. While Dutch is
            // non-zero, later calls are ignored, so a new tilt only takes effect once it reaches
            // 0.
            vcam_sliding.m_Lens.Dutch = value;

            // Applies a completely unnecessary DG.Tween because it looks nice :))))))
            _dutchTween = DOVirtual.Float(value, 0f, 1.5f, setDutch);
        }
    }

    /// <summary>
    /// Sets the vcam.m_Lens.Dutch value. This is done so the SetUpDutchAngle method uses a delegate, rather than a lambda method
    /// </summary>
    /// <param name="value"></param>
    private void setDutch(float value)
    {
        vcam_sliding.m_Lens.Dutch = value;
    }

    /// <summary>
    /// Handles what happens to the virtual cameras upon the player finishing and/or cancelling sliding
    /// </summary>
    public void EndSliding()
    {
        vcam_default.Priority = 10;
        vcam_sliding.Priority = 0;
        _dutchTween?.Kill();
        vcam_sliding.m_Lens.Dutch = 0f;
        vcam_sliding_under.Priority = 0;
    }


    /// <summary>
    /// Handles what happens to the virtual cameras upon the player being killed
    /// </summary>
    public void Killed()
    {
        // Sets the priority above that of all other virtual cameras
        vcam_killed.Priority = 20;

        // PLays manga flash effect(s)
        if (DataManager.Data.AreGraphicsHigh)
        {
            MangaFlash.Intensity = 0.46f;
            MangaFlash.enabled = true;
            // The flash fades from 0.46 to 0 in 0.3 s. The filter is then disabled so it does not
            // keep running at zero intensity.
            DOVirtual.Float(0.46f, 0f, 0.3f, updateMangaFlash).OnComplete(() => MangaFlash.enabled = false);

            DOVirtual.Float(0f, 0.7f, 2f, fadeToGrey).SetDelay(1.5f);
            DOVirtual.DelayedCall(1.5f, () =>
            {
                // The radius is reset before enabling, so a radius left over from a pause (150)
                // does not show for a frame.
                Blur.Radius = 0f;
                Blur.enabled = true;
                DOVirtual.Float(0f, 150f, 2f, setBlur);

            }, true);
        }
    }

    /// <summary>
    /// Handles what happens to the virtual cameras upon the player being tripped
    /// </summary>
    public void KilledByTripping()
    {
        // Sets the priority above that of all other virtual cameras
        vcam_killed.Priority = 20;


        // PLays manga flash effect(s)
        if (DataManager.Data.AreGraphicsHigh)
        {
            MangaFlash.Intensity = 0.46f;
            MangaFlash.enabled = true;
            DOVirtual.Float(0.46f, 0f, 0.3f, updateMangaFlash).OnComplete(() => MangaFlash.enabled = false);

            DOVirtual.Float(0f, 0.7f, 2f, fadeToGrey).SetDelay(2.5f);
            // This delay passes true, so it runs on unscaled time and fires even if Time.timeScale
            // is changed or zero. The grey fade above uses SetDelay on a default tween, which
            // follows scaled time. Here the blur starts at 1.5 s and the grey fade at 2.5 s.
            DOVirtual.DelayedCall(1.5f, () =>
            {
                Blur.Radius = 0f;
                Blur.enabled = true;
                DOVirtual.Float(0f, 150f, 2f, setBlur);

            }, true);
        }        
    }



    /// <summary>
    /// Handles what happens to the virtual cameras upon the player pausing the game
    /// </summary>
    public void Paused()
    {
        // Stops any blur from being applied (for performance)
        if (!DataManager.Data.AreGraphicsHigh)
        {
            // On low quality, SetGraphicsQuality keeps Blur disabled. Resume uses the same check
            // so the two stay paired.
            return;
        }


        Blur.Radius = 0f;
        Blur.enabled = true;
        DOVirtual.Float(0f, 150f, .3f, setBlur);
    }

    /// <summary>
    /// Handles what happens to the virtual cameras upon the player resuming the game (unpausing)
    /// </summary>
    public void Resume()
    {
        if (!DataManager.Data.AreGraphicsHigh)
        {
            return;
        }

        // Blur is only disabled once the radius is back at 0, after 0.2 s.
        DOVirtual.Float(150f, 0f, .2f, setBlur).OnComplete(() => Blur.enabled = false);
    }

    /// <summary>
    /// Sets the intensity (brightness) of the manga flash effect
    /// </summary>
    /// <param name="value"></param>
    private void updateMangaFlash(float value)
    {
        MangaFlash.Intensity = value;
    }

    /// <summary>
    /// Lerps to the LUT which fades everything to black and white
    /// </summary>
    /// <param name="value"></param>
    private void fadeToGrey(float value)
    {
        _prisim.secondaryLutLerpAmount = value;
    }

    /// <summary>
    /// Sets the radius of the blur effect
    /// </summary>
    /// <param name="value"></param>
    private void setBlur(float value)
    {
        Blur.Radius = value;
    }
}
