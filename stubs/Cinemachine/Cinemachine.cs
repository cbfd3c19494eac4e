// Stand-in for the camera package (Cinemachine): plain holders of the values the game sets, written from how it calls them.
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float FarClipPlane;
        public float Dutch;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int Priority = 10;
        public LensSettings m_Lens = new LensSettings { FarClipPlane = 1000f };
    }

    public class CinemachineImpulseSource : MonoBehaviour
    {
        // The camera shake is renderer work: nothing to do here.
        public void GenerateImpulse()
        {
        }
    }
}
