/*
 * Quits the application or loads a scene, either by name or by the build index that follows the
 * active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SolleLor
{
public class LevelManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    
    }
    
    public void Quit()
    {
        Debug.Log("Quit!");
        Application.Quit();
    }

    public void LoadNextScene()
    {
        // Depends on build settings order: the scene listed right after the active one is loaded.
        SceneManager.LoadScene (SceneManager.GetActiveScene ().buildIndex + 1);
    }

    public void LoadScene(string name) 
    {
        SceneManager.LoadScene(name);
    }
}

}
