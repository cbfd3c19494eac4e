// Stand-in for the camera effect packages (PrismEffects, CameraFilterPack): behaviours holding the fields the game sets, no drawing.
using UnityEngine;

public class PrismEffects : MonoBehaviour
{
    public float secondaryLutLerpAmount;
}

public class CameraFilterPack_Drawing_Manga_FlashWhite : MonoBehaviour
{
    public float Intensity;
}

public class CameraFilterPack_Blur_Movie : MonoBehaviour
{
    public float Radius;
}
