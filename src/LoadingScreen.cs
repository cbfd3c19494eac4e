using Data;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Bridge scene: loads the scene named by DataManager.Data.SceneToLoad.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    private void Start()
    {
        SceneManager.LoadScene(DataManager.Data.SceneToLoad);
    }
}
