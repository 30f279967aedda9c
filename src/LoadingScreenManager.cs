using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScreenManager : MonoBehaviour
{
    /// <summary>
    /// Keeps this object, and the GameManager on it, alive across scene loads, then loads the scene.
    /// </summary>
    public void StartupGame(string scene)
    {
        DontDestroyOnLoad(gameObject);
        LoadScene(scene);
    }

    public void LoadScene(string scene)
    {
        SceneManager.LoadScene(scene);
    }
}
