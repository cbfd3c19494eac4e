/*
 * Holds only an inspector flag, generateLightmapUV, and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class SimpleMeshCombineMaster : MonoBehaviour
{

    [Tooltip("If is not set, then meshes generates new UV!\n(This is needed for lightmapping)")]
    public bool generateLightmapUV = false;

}
